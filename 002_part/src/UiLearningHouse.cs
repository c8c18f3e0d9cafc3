/*
 * Routes learning house button clicks by item name to the lesson menu through SendMessage. The
 * inventory button instead passes input to the backpack interface. Clicks are dropped while help
 * is active; otherwise the base handler runs after the dispatch.
 */
using UnityEngine;

public class UiLearningHouse : UiInterface
{
	private LhLessonMenu mLessonMenu;
	
	public override void Initialize ()
	{
		base.Initialize ();
		
		mLessonMenu = (LhLessonMenu)GameObject.Find("PfLearningHouse").GetComponent("LhLessonMenu");
	}
	
	public override void ProcessClicked (UiItem item)
	{
		if( WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.HELP_ACTIVE )
		{
			return;
		}
		
		if( item.GetName() == "BackBtn")
		{
			mLessonMenu.SendMessage("HandleExit");

		} else if( item.GetName() == "InventoryBtn")
		{
			// Disabling this interface lets only the backpack take input.
			enabled = false;
			UiInterface ui = (UiInterface)GetComponent("UiBackpack");
			ui.enabled = true;
			
		}else if(item.GetName() == "HatScrollLt")
		{
			mLessonMenu.SendMessage("ScrollLeft");
			
		}else if(item.GetName() == "HatScrollRt")
		{
			mLessonMenu.SendMessage("ScrollRight");
			
		}else if(item.GetName() == "CardScrollLt")
		{
			mLessonMenu.SendMessage("ScrollCardLeft");
			
		}else if(item.GetName() == "CardScrollRt")
		{
			mLessonMenu.SendMessage("ScrollCardRight");
	
		}else if(item.GetName() == "HelpBtn")
		{
			mLessonMenu.SendMessage("PlayHelp");
		}
		
		base.ProcessClicked(item);
	}
	
}//end class
