/*
 * Each LateUpdate, casts a ray straight down from 5 units above the object onto the Water layer;
 * on a hit within 100 units, it sets the object on the water surface and tilts it to match.
 */
using UnityEngine;

/// <summary>
/// Collision detection of Canoe to water surface
/// </summary>
public class CanoeCollision : MonoBehaviour
{
	private Ray mRay = new Ray();
	private RaycastHit mRayHit = new RaycastHit();	
	
	void Start ()
	{
		mRay = new Ray();
		mRayHit = new RaycastHit();
	}
	
	void LateUpdate ()
	{
		mRay.origin = new Vector3(transform.position.x, (transform.position.y + 5.0f), transform.position.z);
		mRay.direction = new Vector3(0,-1,0);
		
		if(Physics.Raycast(mRay.origin, mRay.direction, out mRayHit, 100.0f, 1 << LayerMask.NameToLayer("Water")))
		{
		
			transform.position = mRayHit.point;
			
			Vector3 newright;
			// The double cross product gives the current forward direction flattened onto the
			// surface plane, so LookAt keeps the heading while the surface normal becomes up.
			newright = Vector3.Cross(mRayHit.normal, transform.forward);
			newright = Vector3.Cross(newright, mRayHit.normal);
			
			// adjust a bit	
			transform.LookAt(transform.position+ newright, mRayHit.normal);
		}
	}	
}
