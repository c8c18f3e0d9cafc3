/*
 * Shows the pet hat choices in the grooming screen. Initialize links the menu to its UiPetGroom
 * parent. MenuUpdate waits until the parent's mHBundleLoader has a master table, then fills the
 * menu once. MenuOnGUI then asks that loader to load the visible page on the first draw and after
 * each negative scroll. Choosing an item passes its PetHatItemData to the parent's SetHat.
 */
using UnityEngine;

public class MenuPetHat : UiMenu
{
	private UiPetGroom 		mMainUI;

    public override void Initialize( UiInterface parentInt )
	{
		mItemInitialzied = false;
		mMainUI = (UiPetGroom)parentInt;
		mMainUI.mHatMenu = this;
		base.Initialize(parentInt);
	}

	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
		mMainUI.SetHat((PetHatItemData)item.GetUserData());
    }

	public override void SetVisibility(bool t)
	{
		base.SetVisibility(t);
		mMainUI.mPullChainClick._Active = !t;
		if(t)
		{
			TutorialManager.StartTutorial(mMainUI._TutorialTextAsset, "tnClickHats", true, 12);
			mMainUI.ClearToolSelection();
		}
	}

	public override void OnScrolled(float dir)
	{
		if(dir < 0.0f)
		{
			mNeedPageCheck = true;
		}
		base.OnScrolled(dir);
	}

    public override void MenuOnGUI() 
    {
		if(!_Visible) 
			return;
		if(!mItemInitialzied) 
			return;

		// On the frame the page range is sent, the base draw is skipped; while the loader is busy
		// the flag stays set and the base draw runs instead.
		if(mNeedPageCheck && (!mMainUI.mHBundleLoader.IsLoading()))
		{
			mNeedPageCheck = false;
			mMainUI.mHBundleLoader.SetVisibleRange(this,GetTopItemIdx(), GetNumItemsPerPage());
		}
		else
		{
			base.MenuOnGUI();
		}
	}

    public override void MenuUpdate() 
    {
		if(!_Visible) 
			return;

		if (!mItemInitialzied && mMainUI.mHBundleLoader._MasterTbl != null) 
		{
			mItemInitialzied = true;
			mMainUI.mHBundleLoader.InitializeMenuItems(this, _BlankTexture);
		}
		else if(!mItemInitialzied)
		{
			return;
		}
		else 
		{
			base.MenuUpdate();
		}
	}	

    public Texture _BlankTexture;

	private bool mNeedPageCheck = true;
	private bool mItemInitialzied = false;
}
