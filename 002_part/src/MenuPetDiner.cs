/*
 * Runs the diner screen's food menu with lazy loading. Items are built by the screen's bundle
 * loader once its master table exists, and the visible range is sent to the loader whenever a page
 * check is pending and the loader is idle. A chosen item's user data becomes the screen's food.
 */
using UnityEngine;

public class MenuPetDiner : UiMenu
{
	private UiPetDiner mMainUI;
	
	public override void Initialize(UiInterface parentInt)
	{
		this.mItemInitialzied = false;
		this.mMainUI = (UiPetDiner)parentInt;
		
		this.mMainUI.mDinerMenu = this;
		
		base.Initialize(parentInt);
	}
	
	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
		
		this.mMainUI.SetFood((PetDinerItemData)item.GetUserData());
	}

	private bool mItemInitialzied = false;

	public Texture _BlankTexture;
	
	bool mNeedPageCheck = true;
	
	public override void OnScrolled(float dir)
	{
		if (dir < 0)
			mNeedPageCheck = true;
			
		base.OnScrolled(dir);
	}
	
	public override void MenuOnGUI()
	{
		if (!this._Visible)
			return;
		
		if (!this.mItemInitialzied)
			return;
			
		// The GUI pass that sends the visible range skips base drawing; drawing resumes on the
		// next pass.
		if (mNeedPageCheck && !mMainUI.mBundleLoader.IsLoading())
		{
			mNeedPageCheck = false;

			this.mMainUI.mBundleLoader.SetVisibleRange(this, this.GetTopItemIdx(), this.GetNumItemsPerPage());
		}
		else
		{
			base.MenuOnGUI();
		}
	}
	
	public override void MenuUpdate()
	{
		if (!this._Visible)
			return;
		
		if (!this.mItemInitialzied && this.mMainUI.mBundleLoader._MasterTbl != null)
		{
			this.mItemInitialzied = true;
			
			this.mMainUI.mBundleLoader.InitializeMenuItems(this, this._BlankTexture);
		}
		else if (!this.mItemInitialzied)
		{
			return;
		}
		else
		{
			base.MenuUpdate();
		}
	}
}
