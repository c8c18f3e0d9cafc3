/*
 * Base for avatar menus whose item icons load lazily. On each GUI pass, when flagged, it checks
 * only the items on the visible page. It starts loads for items not loaded yet and sets the icon,
 * making the item interactive, once the item is ready. mAssetsPending records that another pass is
 * needed, and scrolling sets it so newly visible items get checked.
 */
using UnityEngine;

public class UiAVMenu : UiMenu
{
    public string _LoadingItemName;
    public Vector2 _IconSize;

    /// <summary>
    /// Starts false, so nothing is checked until a scroll or a subclass sets it.
    /// </summary>
    protected bool mAssetsPending = false;

    public void OnUpdateItemsInView()
    {
        if (mAssetsPending == false)
            return;
        
        // Cleared before the scan; any visible item still loading sets it back to true.
        mAssetsPending = false;

        int firstItem = GetTopItemIdx();
        // Clamped at the last item. With 10 items, top index 8 and 4 per page, the scan covers
        // indices 8 and 9.
        int endItem = Mathf.Min(GetNumItems(), firstItem + GetNumItemsPerPage());

        for (int i = firstItem; i < endItem; ++i)
        {
            UiItem item = FindItemAt(i);

            // User data must be a UiIAVItem or null, or the cast throws.
            UiIAVItem aviAsset = (UiIAVItem)item.GetUserData();
            
            if (aviAsset != null && aviAsset.pAssetsPending == true)
            {
                Debug.Log("^^^^^^^^^^^^^^^ ASSETS PENDING: " + aviAsset.pName + ", STATE: " + aviAsset.pState);

                switch (aviAsset.pState)
                {
                    case AvPart.State.READY:
                    {
                        item.SetTexture(aviAsset.pIcon);
                        item.SetInteractive(true);
                        item.ClearChildItems();
                        aviAsset.pAssetsPending = false;
                        Debug.Log("ITEM READY: " + aviAsset.pName);
                        break;
                    }

                    case AvPart.State.LOADING:
                    {
                        mAssetsPending = true;
                        break;
                    }

                    case AvPart.State.NOT_LOADED:
                    {
                        mAssetsPending = true;

                        // Starts the load; the item is picked up as READY on a later pass.
                        aviAsset.Load();
                        break;
                    }
                }
            }
        }
    }

    public override void OnScrolled(float dir)
    {
        mAssetsPending = true;
    }

    public override void MenuOnGUI()
    {
        // Runs before the base draw, so textures updated here show on this pass.
        OnUpdateItemsInView();

        base.MenuOnGUI();
    }

    public override void ProcessSelected(UiItem item, int idx)
    {
        base.ProcessSelected(item, idx);

        if (mParentInterface != null)
        {
            // The parent interface is assumed to be a UiAVCreator.
            UiAVCreator avCreator = (UiAVCreator)mParentInterface;
            avCreator.ProcessPositiveFeedback();
        }
    }
}
