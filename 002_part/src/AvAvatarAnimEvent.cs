using UnityEngine;


// animation event may or may not be tied to animation "clip"
[System.Serializable]
public class AvAvatarAnimEvent
{
	/// <summary>
	/// May be null when the event is not tied to a clip.
	/// </summary>
	public AnimationClip	_Animation;			// animation clip this belongs to
	/// <summary>
	/// One event fires per listed time.
	/// </summary>
	public float[] 			_Times;				// time(s) relative to clip time to trigger event
	public string			_Name;				// name of event receiver
	public string			_Data;				// data to pass to receiver
}
