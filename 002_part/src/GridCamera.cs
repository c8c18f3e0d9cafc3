/*
 * Keeps a camera at an offset from a target transform and, after movement each frame, aims it at a
 * point _FocusHeight above that target. SetCameraOffset sets the offset at once, while
 * SetMoveToPosition sets a new offset and a duration in seconds that LateUpdate eases toward
 * through MoveCamera.
 */
using UnityEngine;

public class GridCamera: MonoBehaviour 
{
	public Transform _Avatar;
	
	public Vector3 _currentOffset ;
	public Vector3 _finalOffset ;
	public Vector3 _workingOffset ;

	public float _FocusHeight;
	
	public float _endTime;
	
	private float mStartTime;
	
	void Start () 
	{
	}
	
	public void SetTarget(Transform tm)
	{
		_Avatar = tm;
	}
	
	public void SetCameraOffset(Vector3 pos)
	{
		Vector3 offset = pos;
		_finalOffset = offset;
		_currentOffset = offset;
	}
	
	public void SetMoveToPosition(Vector3 pos, float ctime)
	{
		_finalOffset = pos;
		ctime *= 1000; // convert to msec
		mStartTime = Time.time * 1000;
		_endTime = mStartTime + ctime;
		Debug.Log ("Set Camera _endTime = " + _endTime.ToString());
	}
	
	/// <summary>
	/// Ease step: moves the offset by the fraction of elapsed time over the move duration, both in milliseconds.
	/// </summary>
	private void MoveCamera()
	{
		float duration = _endTime - mStartTime;
		// With a duration of 1000 ms and 500 ms elapsed, track is 0.5, so half the remaining gap
		// is covered that frame. Past 0.95, or with no duration, the offset snaps.
		float track = duration > 0 ? ((float)(Time.time * 1000) - mStartTime) / duration : 1f;
		_workingOffset = _finalOffset - _currentOffset;
		if(track > 0.95f)
		{
			_currentOffset = _finalOffset;
			_endTime = 0;
		}
		else
			_currentOffset = _currentOffset + (_workingOffset * track);
	}
	
	void LateUpdate()
	{
		if(_Avatar != null)
		{
			if(_currentOffset != _finalOffset)
				MoveCamera();
			transform.position = _Avatar.position + _currentOffset;
			
			Vector3 midPoint = _Avatar.position;
			Vector3 extraHeight = new Vector3(0, _FocusHeight, 0);
			
			Vector3 moveTo = midPoint + extraHeight;
			
			transform.LookAt(moveTo);
		}
	}
}
