/*
 * Manages the cart grid: after initialization every slot is cleared and interactive, and selecting
 * a slot asks the store to place the current food, which on success paints that slot with the
 * food's texture and locks it. The locked slots then serve as the record of what has been placed.
 */
using UnityEngine;

public class UiCartMenu : UiMenu
{
	// our controller class
	private UiGroceryStore mMainUI;

	private int mNumItems;


	public UiCartMenu() {
	}
	
	// Puts ourself in the parent's lists.
	public override void Initialize(UiInterface parentInt)
	{
		mMainUI = (UiGroceryStore)parentInt;

		base.Initialize(parentInt);

		mMainUI.mCartMenu = this;

		mNumItems = base.GetNumItems();

        this.SetInteractive(false);

        ClearCart();
	}

    public int GetNumPlaced(Texture t)
    {
        int count = 0;
        foreach (UiItem item in mItems)
        {
           // A slot counts as filled only when it is non-interactive, which ProcessSelected sets
           // after a successful placement.
           if (!item.IsInteractive() && item.GetTexture() == t)
            { count++; }
        }

        return count;
    }

    public void ClearCart()
    {
        for (int i = 0; i < mNumItems; ++i)
        {
            UiItem item = FindItemAt(i);
            item.SetBlendColor(new Color(0, 0, 0, 0));
            item.SetInteractive(true);
        }
    }

	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
        
        if (mMainUI.mSelected.mIndex < 0)
        {
            return;
        }

        if (mMainUI.PlaceFood())
        {
            item.SetTexture(mMainUI.mSelected.mTexture);
            item.SetBlendColor(Color.white);

            item.SetInteractive(false);
        }
	}
}
