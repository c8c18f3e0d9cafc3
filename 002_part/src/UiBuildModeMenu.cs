using UnityEngine;

public class UiBuildModeMenu : UiMenu {
	private UiBuildMode mUiBuildMode;
	
	[System.NonSerialized]
	public bool mNeedPageCheck = true;
	
	public override void Initialize(UiInterface parentInt) {
		base.Initialize(parentInt);
		mUiBuildMode = (UiBuildMode)mParentInterface;
	}
	
	public override void OnScrolled(float dir) {
		mNeedPageCheck = true;
		base.OnScrolled(dir);
		mUiBuildMode.Scrolled();
	}//end onscrolled
	
	public override void MenuOnGUI()
	{
		if (!_Visible) 
		{
			return;
		}	
		
		if(mNeedPageCheck)
		{
			// The flag is cleared before the range check, and this frame draws nothing, so the
			// menu is drawn from the next frame on.
			mNeedPageCheck = false;
			SetVisibleRange(this, GetTopItemIdx(), GetNumItemsPerPage());
			return;
		}//end if mNeedPagecheck
		
		base.MenuOnGUI();
	}//end MenuOnGUI()
	
	public override void ProcessSelected(UiItem item, int index)
	{
		base.ProcessSelected(item, index);
		mUiBuildMode.Selected(item, index);
	}

	public void SetVisibleRange(UiMenu menu, int sIdx, int numItems)
	{
		// For a top index 3 and 4 items per page this gives 6, cut to the last item when fewer
		// exist.
		int endIdx = sIdx + numItems - 1;
		
		//make sure we don't try to show more than what's contained in this menu
		if(endIdx >= menu.GetNumItems())
		{
			endIdx = menu.GetNumItems() - 1;
		}//end if 
	}

}//end class UiBuildModeMenu
