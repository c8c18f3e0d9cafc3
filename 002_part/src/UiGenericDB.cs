/*
 * Yes/No/OK/Close dialog that reports button clicks to another object by message. The base class
 * handles the click first, then the clicked item's name picks one of four configurable message
 * names, sent to _MessageObject with DontRequireReceiver so no error arises if nothing handles it;
 * nothing is sent when _MessageObject is unset.
 */
using UnityEngine;

public class UiGenericDB : UiInterface {
	
	public GameObject	_MessageObject;
	
	public string		_YesMessage = "";
	public string		_NoMessage = "";
	public string		_OKMessage = "";
	public string		_CloseMessage = "";
	
	public override void ProcessClicked (UiItem item)
	{
		base.ProcessClicked (item);
		
		// If we're going to send messages through here, we should have something to send the message to...
		if ( item.GetName() == "YesBtn" ) {
			if ( _MessageObject != null ) {
				_MessageObject.SendMessage(_YesMessage, 	null, 	SendMessageOptions.DontRequireReceiver);
			}
		}
		else if ( item.GetName() == "NoBtn" )
		{
			if ( _MessageObject != null ) {
				_MessageObject.SendMessage(_NoMessage, 		null, 	SendMessageOptions.DontRequireReceiver);
			}
		}
		else if ( item.GetName() == "OKBtn" )
		{
			if ( _MessageObject != null ) {
				_MessageObject.SendMessage(_OKMessage, 		null, 	SendMessageOptions.DontRequireReceiver);
			}
		}
		else if ( item.GetName() == "CloseBtn" )
		{
			if ( _MessageObject != null ) {
				_MessageObject.SendMessage(_CloseMessage, 	null, 		SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	/// <summary>
	/// Each of the four buttons is looked up by name and shown or hidden, so the dialog can offer
	/// any mix of them.
	/// </summary>
	public void SetButtonVisibility ( bool inYesBtn, bool inNoBtn, bool inOKBtn, bool inCloseBtn)
	{
		UiItem temp = FindItem("YesBtn");
		temp.SetVisibility ( inYesBtn );
		temp = FindItem("NoBtn");
		temp.SetVisibility ( inNoBtn );
		
		temp = FindItem("OKBtn");
		temp.SetVisibility ( inOKBtn );
		temp = FindItem("CloseBtn");
		temp.SetVisibility ( inCloseBtn );
	}
	
	public void SetText ( string inText )
	{
		UiText t = (UiText)FindItem("TxtDialog");
		t.SetText ( inText );
	}
	
}
