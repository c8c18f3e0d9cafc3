/*
 * Lists the pet's tricks on the stage screen, using the same lazy fill and paging as the hat menu
 * but through the UiPetStage parent's mBundleLoader. Selecting an item logs its animation and help
 * movie names and asks the parent to play that movie.
 */
using UnityEngine;

public class MenuPetTricks : UiMenu
{
	UiPetStage 		mMainUI;

    public override void Initialize( UiInterface parentInt )
	{
		mItemInitialzied = false;
		mMainUI = (UiPetStage)parentInt;
		mMainUI.mTrickMenu = this;
		base.Initialize(parentInt);
	}

	public override void ProcessSelected(UiItem item, int idx)
	{
		PetStageItemData bItem = (PetStageItemData)item.GetUserData();
		Debug.Log("item _AnimName: "+bItem._AnimName);
		Debug.Log("item _TrickHelpMovieName: "+bItem._TrickHelpMovieName);
		mMainUI.PlayGestureHelpMovie(bItem._TrickHelpMovieName);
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

		if(mNeedPageCheck && (!mMainUI.mBundleLoader.IsLoading()))
		{
			mNeedPageCheck = false;
			mMainUI.mBundleLoader.SetVisibleRange(this,GetTopItemIdx(), GetNumItemsPerPage());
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

		// The first visible update after the master table exists adds every item, passing
		// _BlankTexture to the loader; before that, updates return early.
		if (!mItemInitialzied && mMainUI.mBundleLoader._MasterTbl != null) 
		{
			mItemInitialzied = true;
			mMainUI.mBundleLoader.InitializeMenuItems(this, _BlankTexture);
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
