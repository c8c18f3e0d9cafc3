/*
 * Button panel that passes click and hover events on to another interface after handling them
 * itself. Initialize resolves the component named by _MessageForwardUI on _MessageForwardObject.
 * If found, events go to it by direct call; otherwise they are sent to the object as same-named
 * messages that need no receiver.
 */
using UnityEngine;

public class UiXsAppButtons : UiInterface {
	
	public GameObject	_MessageForwardObject;
	
	private UiInterface	mMsgFwdUI;
	
	public string		_MessageForwardUI = "";
	
	public override void Initialize()
	{
		base.Initialize ();
		if ( _MessageForwardObject != null ) {
			// Runs only in Initialize, so changing either field later has no effect on which path
			// is used.
			mMsgFwdUI = (UiInterface)_MessageForwardObject.GetComponent(_MessageForwardUI);
		}
	}
	
	public override void ProcessClicked (UiItem item)
	{
		base.ProcessClicked (item);
		if ( mMsgFwdUI != null ) {
			mMsgFwdUI.ProcessClicked(item);
		}
		else if ( _MessageForwardObject != null ) {
			_MessageForwardObject.SendMessage("ProcessClicked", item, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override void ProcessHoverExit (UiItem item)
	{
		base.ProcessHoverExit (item);
		if ( mMsgFwdUI != null ) {
			mMsgFwdUI.ProcessHoverExit(item);
		}
		else if ( _MessageForwardObject != null ) {
			_MessageForwardObject.SendMessage("ProcessHoverExit", item, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override void ProcessHoverEnter (UiItem item)
	{
		base.ProcessHoverEnter (item);
		if ( mMsgFwdUI != null ) {
			mMsgFwdUI.ProcessHoverEnter(item);
		}
		else if ( _MessageForwardObject != null ) {
			_MessageForwardObject.SendMessage("ProcessHoverEnter", item, SendMessageOptions.DontRequireReceiver);
		}
	}
}
