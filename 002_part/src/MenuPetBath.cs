/*
 * Drives the grooming screen's item menu, whose items are built by the screen's bundle loader
 * rather than added here. MenuUpdate populates them once the loader's master table exists.
 * MenuOnGUI sends the visible item range to the loader whenever a page check is pending and the
 * loader is idle. A selection is routed to the screen's shampoo or brush setter.
 */
using UnityEngine;

public class MenuPetBath : UiMenu
{
	private UiPetGroom mMainUI;
	
	public override void Initialize(UiInterface parentInt)
	{
		this.mItemInitialzied = false;
		this.mMainUI = (UiPetGroom)parentInt;
		
		this.mMainUI.mBathMenu = this;
		
		base.Initialize(parentInt);
		
		this.mMainUI.SelectMenu(this);
	}
	
	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
		
		Debug.Log("!!!!Item " + idx.ToString());

		CoBundleItemData bd = (CoBundleItemData)item.GetUserData();
		
		// User data with _Index 1 is treated as shampoo; every other value is cast as a brush.
		if (bd._Index == 1)
		{
			this.mMainUI.SetShampoo((PetShampooItemData)bd);
		}
		else
		{
			this.mMainUI.SetBrush((PetBrushItemData)bd);
		}
	}

	private bool mItemInitialzied = false;

	public Texture _BlankTexture;

	bool mNeedPageCheck = true;
	
	public override void OnScrolled(float dir)
	{
		// Only a negative scroll direction re-arms the page check.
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
			
		if (mNeedPageCheck && !mMainUI.mBBundleLoader.IsLoading())
		{
			mNeedPageCheck = false;

			this.mMainUI.mBBundleLoader.SetVisibleRange(this, this.GetTopItemIdx(), this.GetNumItemsPerPage());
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
		
		if (!this.mItemInitialzied && this.mMainUI.mBBundleLoader._MasterTbl != null)
		{
			this.mItemInitialzied = true;
			
			this.mMainUI.mBBundleLoader.InitializeMenuItems(this, this._BlankTexture);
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
