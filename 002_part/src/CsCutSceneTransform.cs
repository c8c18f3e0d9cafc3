/*
 * Applies a cut-scene transform key to an actor, handling position, rotation and scale
 * independently. For each enabled part, snap writes the value at once and sets the actor's current
 * and next index to -1. Otherwise the current index becomes this key's index and the next one
 * becomes -2.
 */
using UnityEngine;

[System.Serializable]
public class CsCutSceneTransform
{
	public bool _Snap = false;
	public bool _UsePosition = false;
	public bool _UseRotation = false;
	public bool _UseScale = false;
	public Vector3 _Position = Vector3.zero;
	public Vector3 _Rotation = Vector3.zero;
	public Vector3 _Scale = Vector3.one;
		
	public void CopyTo(CsCutSceneTransform dst)
	{
		dst._Snap = _Snap;
		dst._UsePosition = _UsePosition;
		dst._Position = _Position;
		dst._UseRotation = _UseRotation;
		dst._Rotation = _Rotation;
		dst._UseScale = _UseScale;
		dst._Scale = _Scale;
	}
	
	public void Execute(CsCutSceneActor actor, int idx)
	{
		Debug.Log("xform executed index = "+idx);
		
		if (_UsePosition == true)
		{
			if (_Snap == true)
			{
				actor.mPosTransformIdx = -1;
				actor.mNextPosTransformIdx = -1;
				actor._Actor.transform.position = _Position;
			}
			else
			{
				actor.mPosTransformIdx = idx;
				actor.mNextPosTransformIdx = -2;	// go by idx, looked up in time list
			}
		}
		
		if (_UseRotation == true)
		{
			if (_Snap == true)
			{
				actor.mRotTransformIdx = -1;
				actor.mNextRotTransformIdx = -1;
				// The stored rotation is in Euler angles and is turned into a quaternion before
				// being assigned.
				Quaternion rotation = Quaternion.identity;
				rotation.eulerAngles = _Rotation;
				actor._Actor.transform.rotation = rotation;
			}
			else
			{
				actor.mRotTransformIdx = idx;
				actor.mNextRotTransformIdx = -2;	// go by idx, looked up in time list
			}
		}
		
		if (_UseScale == true)
		{
			if (_Snap == true)
			{
				actor.mSclTransformIdx = -1;
				actor.mNextSclTransformIdx = -1;
				// Scale is written as local scale, while position above is set in world space.
				actor._Actor.transform.localScale = _Scale;
			}
			else
			{
				actor.mSclTransformIdx = idx;
				actor.mNextSclTransformIdx = -2;	// go by idx, looked up in time list
			}
		}
	}	
}
