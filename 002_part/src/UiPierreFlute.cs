using UnityEngine;

/// <summary>
/// Manages the UI for the flute game.
/// </summary>
public class UiPierreFlute : UiInterface 
{
	// Public data:
	[System.NonSerialized] public PierreFluteManager mGameManager = null;
	
	// Class overrides:
	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);
		
		string itemName = item.GetName();
		
		if (itemName == "BackBtn")
		{
			// The click is marked handled so other per-frame handlers that check the processed
			// frame ignore it.
			UiInterface.MarkInputProcessed();
			Input.ResetInputAxes(); // make sure that player doesn't walk away by accident
			mGameManager.StopGame();
		}
		else if (itemName == "HelpBtn")
		{
			mGameManager.mIdleMgr.ResetIdles(); // interacting with helpBtn counts as an interaction
			mGameManager.PlayHelpVO();
		}
	}
	/// <summary>
	/// Rotation is sent on press instead of click; -1 turns left and 1 turns right.
	/// </summary>
	public override void ProcessMouseDown (UiItem item)
	{	
		string itemName = item.GetName();
		
		if( itemName == "TurnLtBtn" )
		{
			AvAvatar.pObject.SendMessage("OnRotate", -1.0, SendMessageOptions.DontRequireReceiver);
		}
		else if( itemName == "TurnRtBtn" )
		{
			AvAvatar.pObject.SendMessage("OnRotate", 1.0, SendMessageOptions.DontRequireReceiver);
		}
		
		// Unlike ProcessClicked, the base call comes after the item is handled here.
		base.ProcessMouseDown(item);
	}
}
