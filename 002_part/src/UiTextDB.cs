/*
 * Text dialog that forwards clicks on OKBtn, CloseBtn or the text area to _MessageObject as
 * configurable message names, after the base class has handled them, and with DontRequireReceiver
 * so unhandled messages raise no error.
 */
using UnityEngine;

public class UiTextDB : UiInterface {
	
	public GameObject	_MessageObject;
	
	public string		_OKMessage = "";
	public string		_CloseMessage = "";
	public string		_TextMessage = "";
	
	public override void ProcessClicked (UiItem item)
	{
		base.ProcessClicked (item);
		
		// If we're going to send messages through here, we should have something to send the message to...
		if ( item.GetName() == "OKBtn" )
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
		else if ( item.GetName() == "TxtArea" )
		{
			if ( _MessageObject != null ) {
				_MessageObject.SendMessage(_TextMessage, 	null, 		SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	public void SetButtonVisibility ( bool inOKBtn, bool inCloseBtn)
	{
		UiItem temp = FindItem("OKBtn");
		temp.SetVisibility ( inOKBtn );
		temp = FindItem("CloseBtn");
		temp.SetVisibility ( inCloseBtn );
	}
	
	/// <summary>
	/// Besides setting the text, toggles whether TxtArea is interactive; a click on that area is
	/// what sends _TextMessage.
	/// </summary>
	public void SetText ( string inText, bool interactive )
	{
		UiText t = (UiText)FindItem("TxtArea");
		t.SetText ( inText );
		t.SetInteractive(interactive);
	}
	
}
