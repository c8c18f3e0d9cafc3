/*
 * Spins the object each frame by _Speed degrees per second per axis.
 */
using UnityEngine;

public class ObRotate : MonoBehaviour 
{
	public Vector3 _Speed;
	
	void Update()
	{
		transform.Rotate(_Speed.x * Time.deltaTime, _Speed.y * Time.deltaTime, _Speed.z * Time.deltaTime);
	}
}
