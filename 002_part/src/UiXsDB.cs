/*
 * Popup that forwards clicks to the parent interface given to Initialize and, each time it is
 * shown, plays one randomly chosen clip from _VOs on the VO_Pool channel.
 */
using UnityEngine;

public class UiXsDB : UiPopup {
	
	private UiInterface	mMsgFwdUI;
	public AudioClip[] _VOs;
	
	public override void Initialize( UiInterface parentInt)
	{
		base.Initialize (parentInt);
		mMsgFwdUI = parentInt;
	}
	
	public override void ProcessClicked (UiItem item)
	{
		base.ProcessClicked (item);
		if ( mMsgFwdUI != null ) {
			mMsgFwdUI.ProcessClicked(item);
		}
	}
	
	public override void Show( bool t)
	{
		base.Show (t);
		if(t)
		{
			int index = Random.Range(0, _VOs.Length);
			
			SnChannel.Play(_VOs[index], "VO_Pool", true);
		}
	}
		
}
