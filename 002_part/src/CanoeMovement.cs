/*
 * Moves the canoe along its spline as the base SplineControl does. When it is moving with
 * SmoothMovement on, it adds a sideways x offset steered by the mouse and pushes the canoe back
 * from Water-layer colliders within 1.1 units on either side. The offset persists in mOffsetX
 * across frames, so the canoe keeps its lateral place as the spline advances. At Speed 0 the base
 * class handles placement.
 */
using UnityEngine;

public class CanoeMovement : SplineControl 
{
	public float _TurnRate = 0.2f;	

	private Ray mRayLeft;
	private Ray mRayRight;
	private RaycastHit mRayHitLeft;
	private RaycastHit mRayHitRight;
	private float mOffsetX = 0.0f;

	void Start ()
	{
		mRayLeft = new Ray();
		mRayHitLeft = new RaycastHit();
		
		mRayRight = new Ray();
		mRayHitRight = new RaycastHit();		
	}
	
	public override void SetPosOnSpline( float p )
	{
		Vector3 mScreenWorldPos = new Vector3(0.0f, 0.0f, 0.0f);	// Camera Screen position
		int mObjLeftOrRight = 0;									// If Object collided Right or Left
		float mOffsetDistance = 0.0f;								// Distance offseted x
		
		if ( Speed != 0 )
		{
			CurrentPos = p;
			if ( mSpline != null )
			{
				CurrentPos = mSpline.GetPosQuatByDist( CurrentPos, out mPosition, out mRotation );

				if ( SmoothMovement )
				{
					// Slerp weight: a CurrentPos of 0 gives 1.0 and keeps the current rotation,
					// while 1 gives 0.2 and mostly takes the spline rotation.
					float mLerp = ( 1 - (float)CurrentPos ) * 0.8f + 0.2f;
					Vector3 offsetpos = mPosition;
					offsetpos.x += mOffsetX;
					
					mScreenWorldPos = Camera.main.WorldToScreenPoint( offsetpos );
					
                    // There is a 10-pixel dead zone around the mouse x. Outside it the offset
                    // shifts by _TurnRate units per second, which at the default 0.2 is about
                    // 0.0033 per frame at 60 fps.
                    if ( Mathf.Abs( Input.mousePosition.x - mScreenWorldPos.x ) > 10.0f )
					{
						if ( mScreenWorldPos.x > Input.mousePosition.x )
						{	
							mOffsetX = mOffsetX + _TurnRate * Time.deltaTime;
							offsetpos.x = offsetpos.x + _TurnRate * Time.deltaTime;
						}
						else if ( mScreenWorldPos.x < Input.mousePosition.x )
						{
						   mOffsetX = mOffsetX - _TurnRate * Time.deltaTime;
						   offsetpos.x = offsetpos.x - _TurnRate * Time.deltaTime;
						}
					}
			
            		transform.position = new Vector3(offsetpos.x, mPosition.y, mPosition.z);
					transform.rotation = Quaternion.Slerp(mRotation, transform.rotation, mLerp);
					
					// Check if boat is hit from left or right
					GetRockLayerCollision( out mObjLeftOrRight , out mOffsetDistance );
					// A hit along +x (code 1) pushes toward -x, and code 2 pushes the other way,
					// each by the overlap. The push is kept in mOffsetX.
					if ( mObjLeftOrRight == 1 )
					{
						mOffsetX = mOffsetX - mOffsetDistance;
						transform.position = new Vector3(offsetpos.x - mOffsetDistance, mPosition.y, mPosition.z);
					}
					else if ( mObjLeftOrRight == 2 )
					{
					    mOffsetX = mOffsetX + mOffsetDistance;
						transform.position = new Vector3(offsetpos.x + mOffsetDistance, mPosition.y, mPosition.z);					
					}
				}
				else
				{
					transform.position = mPosition;
					if (mSpline.mHasQ || mSpline.mAlignTangent)
					{
						transform.rotation = mRotation;

					}
				}
			}
		}
		else
		{
			base.SetPosOnSpline( p );
		}
	}
	
	/// <summary>
	/// Casts rays 0.6 above the canoe along +x and -x, up to 100 units, against the Water layer. A
	/// hit within 1.1 reports the overlap, so a hit at 0.8 gives 0.3. The -x ray is tested second,
	/// so its result wins when both sides are close.
	/// </summary>
	public void GetRockLayerCollision(out int rightOrLeft, out float xOffsetDistance)
	{
		float mRayLeftDistance		= 0.0f;							// stores the Length of the left ray if collides
		float mRayRightDistance 	= 0.0f;							// stores the Length of the right ray if collides
		rightOrLeft					= 0;							// leftORright = 0 - no colliding, = 1 - colliding on left, = 2 colliding right
		xOffsetDistance				= 0.0f;

		mRayLeft.origin				= new Vector3 (transform.position.x, transform.position.y + 0.6f, transform.position.z);
		mRayLeft.direction			= new Vector3 (1.0f ,0.0f, 0.0f);

		if ( Physics.Raycast(mRayLeft.origin, mRayLeft.direction, out mRayHitLeft, 100, 1<<LayerMask.NameToLayer("Water")))
		{
			mRayLeftDistance		= mRayHitLeft.distance;
		
			if ( mRayLeftDistance <= 1.1f )
			{
				rightOrLeft			= 1;		// colliding left side
				xOffsetDistance		= 1.1f - mRayLeftDistance;
			}
		}
		
		mRayRight.origin			= new Vector3 (transform.position.x, transform.position.y + 0.6f, transform.position.z);
		mRayRight.direction			= new Vector3 (-1.0f ,0.0f, 0.0f);
		
		if ( Physics.Raycast(mRayRight.origin, mRayRight.direction, out mRayHitRight, 100, 1<<LayerMask.NameToLayer("Water")))
		{
			mRayRightDistance = mRayHitRight.distance;
		
			if ( mRayRightDistance <= 1.1f )
			{
				rightOrLeft			= 2;		// colliding right side
				xOffsetDistance		= 1.1f - mRayRightDistance;
			}
		}		
	}
}
