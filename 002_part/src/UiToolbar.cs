/*
 * In-game toolbar with map, help and turn buttons. Initialize stores its object on AvAvatar and
 * starts it disabled. Clicking the map swaps this toolbar for the UiMap on the same object and
 * pauses the avatar, the help button plays a task offer while a task runs, and the turn buttons
 * rotate the avatar on mouse down.
 */
using UnityEngine;

public class UiToolbar : UiInterface
{
	#region Fields
	
	private UiItem mMapBtn;
	private UiItem mHelpBtn;
	private UiItem mLeftBtn;
	private UiItem mRightBtn;
	
	#endregion
	
	#region UiInterface
	
	public override void Initialize()
	{
		base.Initialize();
		AvAvatar.pToolbar = this.gameObject;
		
		enabled = false;
		
		mMapBtn = FindItem("MapBtn");
		mHelpBtn = FindItem("HelpBtn");
		mLeftBtn = FindItem("TurnLtBtn");
		mRightBtn = FindItem("TurnRtBtn");
	}

	/// <summary>
	/// Playball mode hides the map and help buttons; the turn buttons stay as they are.
	/// </summary>
	public void SetPlayballMode (bool t)
    {
        mMapBtn.SetVisibility(!t);
        mHelpBtn.SetVisibility(!t);
	}
	
	public override void ProcessClicked (UiItem item)
	{
		if (item == mMapBtn)
		{
			enabled = false;

			UiInterface ui = (UiInterface)gameObject.GetComponent("UiMap");
			ui.enabled=true;

			AvAvatar.pState = AvAvatarState.PAUSED;
			ObClickable.pGlobalActive = false;
		}
		else if ((item == mHelpBtn) && (TaskManager.pState == TaskManager.State.RUNNING))
		{
			TaskManager.pInstance.PlayOffer();
		}
		
		base.ProcessClicked(item);
	}	 
	
	public override void ProcessMouseDown( UiItem item )
	{	
		if (item == mLeftBtn)
		{
				// OnRotate receives -1.0 for left and 1.0 for right, as a double.
				AvAvatar.pObject.SendMessage("OnRotate", -1.0, SendMessageOptions.DontRequireReceiver);
			}
		else if (item == mRightBtn)
			{		
				AvAvatar.pObject.SendMessage("OnRotate", 1.0, SendMessageOptions.DontRequireReceiver);
			}
	
		base.ProcessMouseDown (item);	
	}
	

	public override void Update()
	{
		if (_Visible)
		{
			UiCursorManager.SetAutoHide(true);
		}		
		
		base.Update();
	}	
	#endregion

	#region MonoBehaviour
	
	/// <summary>
	/// Enabling and disabling the toolbar shows and hides its PfUiNonActive child, if present;
	/// disabling also closes any open message and turns cursor auto-hide off again.
	/// </summary>
	private void OnEnable()
	{
		Transform t = transform.Find("PfUiNonActive");
		
		if (t != null)
		{
			UiInterface ui = (UiInterface)t.GetComponent("UiNonActive");
			
			if (ui != null)
			{
				ui.SetVisibility(true);
			}
		}
	}
	
	private void OnDisable()
	{
		Transform t = transform.Find("PfUiNonActive");
		
		if (t != null)
		{
			UiInterface ui = (UiInterface)t.GetComponent("UiNonActive");
			
			if (ui != null)
			{
				ui.SetVisibility(false);
			}
		}
		
		CoMessageSystem.CloseMessage();
		UiCursorManager.SetAutoHide(false);
	}
	
	#endregion
}
