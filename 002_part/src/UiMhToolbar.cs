/*
 * Toolbar for the house scene. It registers itself as the avatar's toolbar and starts disabled.
 * Exit returns to the neighborhood at the house exit marker, Help plays an idle, and pressing a
 * turn button sends OnRotate with -1 or +1 to the avatar. While the toolbar is visible, cursor
 * auto-hide is switched on every frame; disabling the component switches it off.
 */
using UnityEngine;

public class UiMhToolbar : UiInterface
{
	private UiItem mExitBtn;
	private UiItem mHelpBtn;

	private UiItem mLeftBtn;
	private UiItem mRightBtn;
	
	private CoIdleManager mIdleMgr;

    public override void Initialize()
    {
        base.Initialize();
        AvAvatar.pToolbar = gameObject;
        // Unity does not call Update on a disabled component, so nothing runs per frame until it
        // is enabled again.
        enabled = false;

        mExitBtn = FindItem("ExitBtn");
        mHelpBtn = FindItem("HelpBtn");

        mLeftBtn = FindItem("TurnLtBtn");
        mRightBtn = FindItem("TurnRtBtn");
        mIdleMgr = (CoIdleManager)gameObject.GetComponent("CoIdleManager");
    }

	public override void ProcessClicked(UiItem item)
	{
		if ( item == mExitBtn )
		{
			// Return to the neighborhood
			enabled = false;
			ObClickable.pGlobalActive = false ;
			AvAvatar.pStartLocation = "PfMarker_MyHouseExit";
			RsResourceManager.LoadLevel( "Neighborhood" );
		} 
		else if ( item == mHelpBtn )
		{
			// Help
			mIdleMgr.OnIdlePlay();
		}
		
		base.ProcessClicked( item );
	}
	
	public override void ProcessMouseDown( UiItem item )
	{
		if ( item == mLeftBtn )
		{
			// Sent on mouse down. DontRequireReceiver keeps it silent if the avatar has no
			// OnRotate handler.
			AvAvatar.pObject.SendMessage( "OnRotate", -1.0, SendMessageOptions.DontRequireReceiver );
		}
		else if ( item == mRightBtn )
		{
			AvAvatar.pObject.SendMessage( "OnRotate", 1.0, SendMessageOptions.DontRequireReceiver );
		}
		base.ProcessMouseDown( item );
	}
	
	public override void Update()
	{
        // Set again every frame while visible. OnDisable is the only place it is turned off.
        if (_Visible)
            UiCursorManager.SetAutoHide( true );
        
        base.Update();
    }
	
	private void OnDisable()
	{
		UiCursorManager.SetAutoHide( false );
	}
}
