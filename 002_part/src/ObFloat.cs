/*
 * Moves the object back and forth around the position it had at Start, separately on each axis
 * whose speed and distance are both nonzero.
 */
using UnityEngine;

public class ObFloat : MonoBehaviour 
{
	public Vector3 _Speed;
	public Vector3 _Distance;
	
	private Vector3 mStartPosition;
	
	void Start()
	{
		mStartPosition = transform.position;
	}
	
	void Update()
	{
		Vector3 pos = mStartPosition;
		
		float timeSinceStart = Time.timeSinceLevelLoad;

		// Speed counts cycles per second: _Speed.x 0.5 swings x from -_Distance.x through
		// +_Distance.x and back every 2 seconds.
		float t = timeSinceStart * Mathf.PI * 2.0f;
		
		if (_Speed.x != 0.0f && _Distance.x != 0.0f)
		{
			float xOffset = -Mathf.Cos(t * _Speed.x) * _Distance.x;
			pos.x = mStartPosition.x + xOffset;
		}
		if (_Speed.y != 0.0f && _Distance.y != 0.0f)
		{
			float yOffset = -Mathf.Cos(t * _Speed.y) * _Distance.y;
			pos.y = mStartPosition.y + yOffset;
		}		
		if (_Speed.z != 0.0f && _Distance.z != 0.0f)
		{
			float zOffset = -Mathf.Cos(t * _Speed.z) * _Distance.z;
			pos.z = mStartPosition.z + zOffset;
		}
		
		transform.position = pos;
	}
}
