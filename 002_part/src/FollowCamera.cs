/*
 * Keeps the camera Distance units behind the target and eases its height toward the target's y
 * plus Height at DampingHeight per second. It aims at a point 0.5 above the target.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {
	public Transform m_Target;
	
	public float Distance = 12.0f;
	public float Height = 4.0f;
	public float DampingHeight = 1.0f;
	
	void LateUpdate() {
		if (!m_Target) return;
		
		float newY = m_Target.position.y + Height;
		
		float curY = transform.position.y;
		curY = Mathf.Lerp ( curY, newY, DampingHeight * Time.deltaTime );
			
			
		// Cross(up, forward) gives the target's right. Crossing the camera's up with that gives
		// the backward direction.
		Vector3 dir = Vector3.Cross(m_Target.up, m_Target.forward);
		dir = Vector3.Cross(transform.up, dir);
		
		transform.position = m_Target.position;
		transform.position += dir * Distance;	
		
		transform.position = new Vector3( transform.position.x, curY, transform.position.z );
					
		transform.LookAt(m_Target.position + new Vector3( 0, .5f, 0 ) );
	}
}
