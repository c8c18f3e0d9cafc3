using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AvAvatarStateAnims
{
	public AvAvatarSubState _State;
	public string 			_Idle;
	public string			_Walk;
	public string			_Run;
	public string			_FaceIn;
	public string			_FaceIdle;
	public string[]			_Fidgets;

	/// <summary>
	/// Filled at runtime from detected animations plus the serialized fidget list.
	/// </summary>
	public List<string>		mFidgets;					// combination of detected animations plus the fidget list
}
