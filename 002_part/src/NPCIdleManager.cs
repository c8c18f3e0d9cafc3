/*
 * Plays the idle voice clips in round-robin order, wrapping to the first after the last.
 */
using UnityEngine;

public class NPCIdleManager : CoIdleManager {

	public override void OnIdlePlay()
	{
		if (_VOs.Length == 0)
			return;
		SnChannel.Play(_VOs[mNextPlayIdx], _Pool, _Priority, false, null);
		
		ResetIdles();
			
		mNextPlayIdx++;
			
		if (mNextPlayIdx == _VOs.Length)
			mNextPlayIdx = 0;
	}
}
