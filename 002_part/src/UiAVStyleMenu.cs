/*
 * Base menu for a part's styles. OnSelect first finds the current variation's geometry instances
 * on the avatar, then asks the subclass for a style container, lists its styles and subscribes to
 * its events. While styles are still loading, a non-interactive placeholder stays at the end of
 * the list. Each style that arrives later fills that placeholder, and a new one is appended while
 * more styles are pending.
 */
using UnityEngine;

public class UiAVStyleMenu: UiAVMenu
{    
    protected AvPart.StyleContainer mStyleContainer;
	protected Transform[] mGeometryInstanceList;

    public UiAVStyleMenu() { }
    public virtual AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu) { return null; }
    public virtual bool InitializeGeometryInstanceList(UiAVPartMenu inPartMenu)
    {
		// Entries follow the geometry order. An instance missing from the avatar leaves a null
		// entry, which still counts toward a true result.
		mGeometryInstanceList = null;

		AvPart.Variation variation = inPartMenu.GetCurrentVariation();
		if (variation != null)
		{
			if (AvAvatarCreator.mInstance != null)
			{
                AvPart.Variation currentVar = inPartMenu.GetCurrentVariation();

				AvPart.Geometry[] geoList = currentVar.pGeometry;
				if (geoList != null)
				{
					mGeometryInstanceList = new Transform[geoList.Length];
					for (int i = 0; i < geoList.Length; i++)
					{
						AvPart.Geometry geo = geoList[i];
                        var bone = (geo._ParentBone != "")
                            ? geo._ParentBone + "/" + geo._InstanceName : geo._InstanceName;

                        Transform prevInstance = AvAvatarCreator.mInstance.transform.Find(bone);

						if (prevInstance != null)
						{
							mGeometryInstanceList[i] = prevInstance;
						}
						else
						{
							mGeometryInstanceList[i] = null;
						}
					}
				}
			}
		}
		// Returns false when there is no variation, no avatar, no geometry list, or an empty list.
		if (mGeometryInstanceList != null && mGeometryInstanceList.Length > 0)
		{
			return true;
		}
		return false;
    }
	public UiItem AddNewLoadingItem()
	{		
        UiItem menuItem = null;
        if (_LoadingItemName != "")
        {
            menuItem = UiCursorManager.pCursorManager.DuplicateItem(_LoadingItemName);
            menuItem.SetVisibility(true);
            menuItem.SetPosition(_ItemRect.x, _ItemRect.y);
            menuItem.SetPriority(_Priority);
        }
        else
        {
            menuItem = new UiButton(null, _ItemRect.x, _ItemRect.y, _Priority);
        }
        menuItem.SetScaleInPixels(_IconSize.x, _IconSize.y);
        AddItem(menuItem);

        // Placeholder items carry no user data, which is how AddStyleMenuItem recognises them.
        menuItem.SetInteractive(false);
        return menuItem;
	}
	public void AddStyleMenuItem(AvPart.Style inStyle)
	{
		if (inStyle.pLocked)
		{
			return;
		}
        if (inStyle._Name != null)
        {
            if (!inStyle._Name.Equals(""))
            {
                Debug.Log("ADD NEW STYLE ITEM: " + inStyle._Name);
                bool fillList = true;

                // With [A, placeholder] and styles still pending, the placeholder takes the new
                // style and a fresh placeholder is appended, giving [A, B, placeholder]; with
                // nothing pending the result is [A, B]. If the last item already holds a style, or
                // the list is empty, a new item is added and used.
                UiItem menuItem = FindLastItem();
                if (menuItem != null)
                {
                    if (menuItem.GetUserData() == null)
                    {
                        if (mStyleContainer == null)
                        {
                            fillList = false;
                        }
                        else if (mStyleContainer.pHasPendingStyles == false)
                        {
                            fillList = false;
                        }
                    }
                    else
                    {
                        menuItem = null;
                    }
                }
                if (fillList == true)
                {
                    UiItem newItem;
                    newItem = AddNewLoadingItem();
                    if (menuItem == null)
                    {
                        menuItem = newItem;
                    }
                }

                OnAddStyleItem(menuItem, inStyle);
            }
            else
            {
                Debug.Log("ERROR: STYLE DATA HAS NO NAME!");
            }
        }
        else
        {
            Debug.Log("ERROR: STYLE NAME IS NULL!");
        }
	}
	public virtual void OnAddStyleItem(UiItem inItem, AvPart.Style inStyle)
	{
		UiAVStyleItem styleItem = new UiAVStyleItem(inStyle);
		inItem.SetUserData(styleItem);
        inItem.SetCenterReg(true);

        // Pending styles stay non-interactive; ready ones show their icon.
        if (styleItem.pAssetsPending)
        {
            mAssetsPending = true;
            inItem.SetInteractive(false);
        }
        else
        {
            inItem.SetTexture(inStyle.pIcon);
            inItem.ClearChildItems();
            inItem.SetInteractive(true);
        }
	}
	/// <summary>
	/// Styles that finish loading arrive as STYLE_ADDED events and are added to the list.
	/// </summary>
	public void OnPartEvent(AvPart.EventType inType, string inName, System.Object inData)
	{
        switch (inType)
        {
            case AvPart.EventType.VARIATION_ADDED:
                Debug.Log("STYLE MENU VARIATION UPDATE EVENT: " + inName);
                break;
            case AvPart.EventType.STYLE_ADDED:
                AddStyleMenuItem((AvPart.Style)inData);
                break;
        }
	}
    public void OnSelect(UiAVPartMenu inPartMenu)
	{
		// The geometry lookup comes first, so mGeometryInstanceList is filled before any style can
		// be picked.
		if (InitializeGeometryInstanceList(inPartMenu))
		{
			mStyleContainer = InitializeStyles(inPartMenu);
			if (mStyleContainer != null)
			{
				ClearItems();
				mStyleContainer.mEventDelegate.Add(new AvPart.EventHandler(OnPartEvent));
				if (mStyleContainer._Styles != null)
				{
					foreach (AvPart.Style style in mStyleContainer._Styles)
					{
						AddStyleMenuItem(style);
					}
				}
				// SetupStyles runs after the existing styles are listed; if styles are still
				// pending afterwards, one placeholder is appended for them.
				mStyleContainer.SetupStyles();
                if (mStyleContainer.pHasPendingStyles)
                {
                    AddNewLoadingItem();
                }
            }
			else
			{
				Debug.Log("WARNING: NO STYLE DATA FOR MENU OR STYLE WAS PREVIOUSLY INITIALIZED!");
			}
		}
		else
		{
			Debug.Log("ERROR: NO PART DATA FOR MENU!");
		}
	}
}
