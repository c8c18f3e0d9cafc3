/*
 * Plays _SplashSound on the SFX pool on each frame that the avatar is DRIVING within _Distance of
 * this object.
 */
using UnityEngine;

public class PlaySplash : MonoBehaviour
{
	public float _Distance;
	public AudioClip _SplashSound;
	
	void Update ()
	{
		if(_SplashSound != null && AvAvatar.pState == AvAvatarState.DRIVING)
		{
			if((AvAvatar.pObject.transform.position - transform.position).magnitude <= _Distance)
			{
				SnChannel.Play(_SplashSound, "SFX_Pool", 0, false);
	
			}
		}
	}
}
