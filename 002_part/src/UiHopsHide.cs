using UnityEngine;

/// <summary>
/// Controls Hidden and Go Seek Toolbar in Camelot
/// </summary>
public class UiHopsHide : UiInterface
{
	public GameObject _MessageForwardObject;
	
	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);
		
		// Throw clicked to object
		if (_MessageForwardObject != null)
			_MessageForwardObject.SendMessage("ProcessClicked", item, SendMessageOptions.DontRequireReceiver);	
	}
	
	public override void ProcessMouseDown(UiItem item)
	{
		base.ProcessMouseDown(item);
		
		// Throw clicked to object
		if (_MessageForwardObject != null)
			_MessageForwardObject.SendMessage("ProcessMouseDown", item, SendMessageOptions.DontRequireReceiver);	
	}	
}
