/*
 * Base menu for one avatar part: it lists the part's variations and puts the chosen one on the
 * avatar. On first selection it loads the part data for GetPartType, subscribes to part events so
 * variations that finish loading later are added, and fills the list. Choosing a variation stores
 * it as current, swaps or replaces the geometry under the avatar's bones, and applies the first
 * style as the default. It then records geometry and style in AvatarData and enables or disables
 * the style button. The style menu reads the current variation and style through the getters here.
 */
using UnityEngine;

public class UiAVPartMenu : UiAVMenu
{
    /// <summary>
    /// Skin given to the BtnAmStyle button when this menu syncs it; null leaves the button's skin
    /// unchanged.
    /// </summary>
    public GUISkin _StyleButtonSkin;
    
	protected bool mInitialized;
	protected AvPart mPartData;
	protected AvPart.Variation mCurrentVariation;
	/// <summary>
	/// Name of the style shown on the avatar; empty when the variation has no styles.
	/// </summary>
	protected string mCurrentStyle = "";

	public UiAVPartMenu() { }
	public AvPart.Variation GetCurrentVariation() { return mCurrentVariation; }
    public AvPart GetPartData() { return mPartData; }
    /// <summary>
    /// Empty here; subclasses return their part name, which OnSelect uses to look up part data.
    /// </summary>
    public virtual string GetPartType() { return ""; }
    public string GetCurrentStyle() { return mCurrentStyle; }
    public void SetCurrentStyle(string inStyleName) { mCurrentStyle = inStyleName; }
    public void AddVariationMenuItem(AvPart.Variation inVariation)
	{
		// Locked variations get no item at all.
		if (inVariation.pLocked)
		{
			return;
		}
		UiItem menuItem = null;
        // Items are copied from the template named _LoadingItemName when one is set; otherwise a
        // plain button is made.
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

        UiAVVariationItem varItem = new UiAVVariationItem(inVariation);
        menuItem.SetUserData(varItem);
        menuItem.SetCenterReg(true);

        // A variation whose assets are not READY shows as a non-interactive item and flags the
        // menu as pending. Otherwise the item gets its icon and becomes clickable.
        if (varItem.pAssetsPending)
        {
            Debug.Log("^^^^^^^^^^^^^^^^^^^^^^ Asset Pending");
            mAssetsPending = true;
            menuItem.SetInteractive(false);
        }
        else
        {
            menuItem.SetTexture(inVariation.pIcon);
            menuItem.ClearChildItems();
            menuItem.SetInteractive(true);
        }
	}
	public void OnSelect()
	{
		// Part data, the event subscription and the list are set up once; later calls only resync
		// the style button. If no part data is found, mInitialized is still set, so the lookup is
		// not retried.
		if (!mInitialized)
		{
			mInitialized = true;
			mPartData = AvPartAssets.GetPartData(GetPartType());
			if (mPartData != null)
			{
				ClearItems();
				mPartData.mEventDelegate.Add(new AvPart.EventHandler(OnPartEvent));
				if (mPartData.VariationCount() > 0)
				{
					foreach (AvPart.Variation var in mPartData._Variations)
					{
						AddVariationMenuItem(var);
					}
				}
			}
			else
			{
				Debug.Log("ERROR: NO PART DATA FOR MENU!");
			}
		}
        OnSyncDependentMenuTabs();
	}
	public void OnPartEvent(AvPart.EventType inType, string inName, System.Object inData)
	{
        switch (inType)
        {
            case AvPart.EventType.VARIATION_ADDED:
                AddVariationMenuItem((AvPart.Variation)inData);
                break;
            case AvPart.EventType.STYLE_ADDED:
                Debug.Log("MENU PART STYLE UPDATE EVENT: " + inName);
                break;
        }
	}
    public virtual void OnSyncDependentMenuTabs()
    {
        OnSyncStyleButton();
    }
   public virtual void OnSyncStyleButton()
    {
        // The button is disabled unless the current variation has styles: either a non-empty
        // _Styles array or, only when _Styles is null, a style list record table with records. An
        // empty _Styles array therefore disables the button even if a record exists.
        UiItem styleButton = mParentInterface.FindItem("BtnAmStyle");
        if (styleButton != null)
        {
            if (_StyleButtonSkin != null && styleButton.GetType() == UiItemType.BUTTON)
            {
                UiButton uiButton = (UiButton)styleButton;
                uiButton.SetSkin(_StyleButtonSkin);
            }

            bool b = true;
            if (mCurrentVariation != null)
            {
                if (mCurrentVariation._Styles != null)
                {
                    if (mCurrentVariation._Styles.Length > 0)
                    {
                        b = false;
                    }
                }
                else if (mCurrentVariation.pStyleListRec != null)
                {
                    if (mCurrentVariation.pStyleListRec.pTable.GetRecordCount() > 0)
                    {
                        b = false;
                    }
                }
            }
            styleButton.SetDisabled(b);
        }
    }
    public virtual void OnSelectItem(UiItem inItem)
	{
		// The variation must be stored before OnSetGeometry and before the style button sync,
		// because the sync reads it.
		UiAVVariationItem varItem = (UiAVVariationItem)inItem.GetUserData();
		AvPart.Variation newVariation = varItem.mVariation;
		mCurrentVariation = newVariation;
		OnSetGeometry(newVariation);
		OnSyncDependentMenuTabs();
	}
	public virtual void OnSetGeometry(AvPart.Variation variation)
	{
		if (AvAvatarCreator.mInstance != null)
		{
			// The first style is the default; a variation with no styles leaves the current style
			// name empty.
			AvPart.Style defaultStyle = (variation._Styles != null) 
                                      ? (variation._Styles.Length > 0) 
                                      ? variation._Styles[0] : null : null;
			
            Debug.Log("------------------------ DEFAULT STYLE: " + ((defaultStyle == null) ? "NULL" : defaultStyle._Name));
            SetCurrentStyle((defaultStyle == null) ? "" : defaultStyle._Name);

			AvPart.Geometry[] geoList = variation.pGeometry;
			if (geoList != null)
			{
				for (var i = 0; i < geoList.Length; i++)
				{
					AvPart.Geometry geo = geoList[i];
					// Instances live at ParentBone/InstanceName below the avatar, or directly
					// under it when the bone name is empty.
					var bone = (geo._ParentBone != "") 
                        ? geo._ParentBone + "/" + geo._InstanceName : geo._InstanceName;

					Transform prevInstance = AvAvatarCreator.mInstance.transform.Find(bone);

					Transform parentBone = AvAvatarCreator.mInstance.transform;
					if (geo._ParentBone != "")
					{
						parentBone = AvAvatarCreator.mInstance.transform.Find(geo._ParentBone);
					}
					if (parentBone != null)
					{
						var partType = GetPartType();
						bool meshesAreCompatible = false;

						// When there is a prefab, an existing instance is first offered a mesh
						// swap. If the swap succeeds, the instance is kept and restyled. Otherwise
						// a new instance is placed at the bone with zero local position and
						// rotation and unit scale.
						if (geo._Prefab != null)
						{
							if (prevInstance != null)
							{
								meshesAreCompatible = OnMeshSwap(prevInstance, geo);
							}
							if (meshesAreCompatible)
							{
								if (defaultStyle != null)
								{
                                    Debug.Log("_____________________ APPLY DEFAULT STYLE!!");
                                    Texture[] t = defaultStyle.pTextures;
									AvatarData.ApplyAvatarStyle(
										AvAvatarCreator.mInstance, partType, 
                                        t, defaultStyle.pOffsets, prevInstance);
								}
							}
							else
							{
                                Debug.Log("NO MESH SWAP, CREATE NEW INSTANCE!!!");
                                Transform newInstance = geo.Instantiate();
                                if (newInstance != null)
								{
                                    newInstance.name = geo._InstanceName;
									newInstance.parent = parentBone;
									newInstance.localPosition = Vector3.zero;
									newInstance.localEulerAngles = Vector3.zero;
									newInstance.localScale = Vector3.one;

									if (defaultStyle != null)
									{
										AvatarData.ApplyAvatarStyle(
                                            AvAvatarCreator.mInstance, partType, 
                                            defaultStyle.pTextures, defaultStyle.pOffsets, newInstance);
									}
								}
								else
								{
                                    Debug.LogError("VARIATION CREATE FAILED!!!");
                                }
							}
						}
						// The old instance is destroyed whenever it was not reused, including when
						// the geometry has no prefab.
						if (prevInstance != null)
						{
							if (!meshesAreCompatible)
							{
								Destroy(prevInstance.gameObject);
							}
						}

						int idx = -1;
						// With a record, geometry i is recorded from element i of the tfGeo array,
						// and nothing is written if that field or element is missing. Without a
						// record, the variation name is used.
						if (variation.pVariationRecord != null)
						{
							idx = variation.pVariationRecord.pTable.GetFieldIndex("tfGeo");
							if (idx != -1)
							{
								if (i < variation.pVariationRecord.GetArraySize(idx))
								{
									var tfName = variation.pVariationRecord.GetArrayElementValue<string>(idx, i);
									AvatarData.SetGeometry(partType, tfName, i);
								}
							}
						}
						else
						{
							AvatarData.SetGeometry(partType, variation._Name, i);
						}

                        if (defaultStyle != null)
                        {
                            // The default style's texture and offset names go to AvatarData as in
                            // the style menu: from tfTexture and tfOffset, or else under the style
                            // name for each slot.
                            if (defaultStyle.pStyleRecord != null)
                            {
                                idx = defaultStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
                                if (idx != -1)
                                {
                                    for (int j = 0; j < defaultStyle.pStyleRecord.GetArraySize(idx); j++)
                                    {
                                        var tfName = defaultStyle.pStyleRecord.GetArrayElementValue<string>(idx, j);
                                        AvatarData.SetStyleTexture(partType, tfName, j);
                                    }
                                }

                                idx = defaultStyle.pStyleRecord.pTable.GetFieldIndex("tfOffset");
                                if (idx != -1)
                                {
                                    for (int j = 0; j < defaultStyle.pStyleRecord.GetArraySize(idx); j++)
                                    {
                                        var tfOfs = defaultStyle.pStyleRecord.GetArrayElementValue<Vector3>(idx, j);
                                        AvatarData.SetStyleOffset(partType, tfOfs, j);
                                    }
                                }
                            }
                            else
                            {
                                Texture[] t = defaultStyle.pTextures;
                                UtDebug.Assert(t != null, "DEFAULT STYLE HAS NO TEXTURES!");
                                int texIdx; 
                                for (texIdx = 0; texIdx < t.Length; texIdx++)
                                {
                                    AvatarData.SetStyleTexture(partType, defaultStyle._Name, texIdx);
                                }

                                Vector3[] o = defaultStyle.pOffsets;
                                UtDebug.Assert(o != null, "DEFAULT STYLE HAS NO OFFSETS!");
                                for (int idx2 = 0; idx2 < o.Length; idx2++)
                                {
                                    AvatarData.SetStyleOffset(partType, o[idx2], idx2);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing parent bone skips this geometry entirely, including its
                        // AvatarData entries.
                        Debug.Log("GET PARENT BONE FAILED!!");
                    }
				}
			}
			else
			{
				Debug.Log("NO GEOMETRY LIST FOUND!!");
			}
		}
		else
		{
			Debug.LogError("NO AVATAR INSTANCE!!");
		}
	}
	public virtual bool OnMeshSwap(Transform inPartInstance, AvPart.Geometry inGeometry)
	{
		return mPartData.SwapMesh(inPartInstance, inGeometry);
	}
	public override void ProcessSelected(UiItem item, int idx)
	{
		// Runs the base selection handling, then applies the chosen variation.
		base.ProcessSelected(item, idx);
		OnSelectItem(item);
	}
}
