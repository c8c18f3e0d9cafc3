/*
 * Handles the grocery store's frame buttons. Back stops tutorials, hides both grocery interfaces
 * and loads the town at the store's exit marker. Help calls the idle manager's OnIdlePlay. Items
 * that finish a move are hidden.
 */
using UnityEngine;

public class UiGroceryMain : UiInterface
{
    public UiGroceryStore mGroceryUI;

	
	public UiGroceryMain() {
	}

	public override void EndMoveTo(UiItem item)
	{
		item.SetVisibility(false);
	}
	
	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);
		
		if (item.GetName() == "BtnGsBack")
		{
            TutorialManager.StopTutorials();
            mGroceryUI.SetVisibility(false);
            SetVisibility(false);

			AvAvatar.pStartLocation = "PfMarker_GeneralStoreExit";
			RsResourceManager.LoadLevel("Town");
        }
        else if (item.GetName() == "BtnGsHelp")
        {
            mGroceryUI.mIdleMgr.OnIdlePlay();
        }
	}
}
