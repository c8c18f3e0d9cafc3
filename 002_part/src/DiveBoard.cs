/*
 * When the avatar comes within _Distance of this object while input is enabled and the toolbar is
 * active, Update takes the avatar over: it parents the avatar here, plays the board animation and
 * the "Land" clip, and sets the camera to ignore collision. On later frames, while the avatar is
 * still parented here, it rides upward with the board's "Idle" animation. Once "Land" ends, it is
 * released, set to DRIVING and given the spline from _Spline at 1.5 times its maximum forward
 * speed.
 */
using UnityEngine;

public class DiveBoard : MonoBehaviour
{
	public GameObject _DiveBoard;
	public GameObject _Spline;
	public float _Distance = 1;
	
	void Update()
	{
		if(AvAvatar.pObject != null && AvAvatar.pToolbar != null)
		{
			if(AvAvatar.pInputEnabled && AvAvatar.pToolbar.active)
			{
				if((AvAvatar.pObject.transform.position - transform.position).magnitude <= _Distance)
				{
					// Turning input off here is what sends the following frames into the else-if
					// branch below, so the capture runs only once.
					AvAvatar.pInputEnabled = false;
					AvAvatar.SetUIActive(false); 		
					AvAvatar.pObject.transform.parent = transform; 
					AvAvatar.pObject.transform.localPosition = Vector3.zero; 		
						
					_DiveBoard.animation.Play();
					_DiveBoard.animation["Idle"].speed = 0.5f;
						
					AvAvatar.pState = AvAvatarState.NONE;
					AvAvatar.PlayAnim( "Land", 0.0f, 0.2f, WrapMode.Once, 1.9f );
					 
					CaAvatarCam avatarCam = (CaAvatarCam)AvAvatar.pAvatarCam.GetComponent("CaAvatarCam");
					avatarCam._IgnoreCollision = true;
				}						
			}
			else if(AvAvatar.pObject.transform.parent == transform)
			{
				if(!AvAvatar.pAnimation.IsPlaying( "Land"))
				{
					AvAvatar.pObject.transform.parent = null;
					AvAvatar.pState = AvAvatarState.DRIVING;
					AvAvatar.PlayAnim( "Dive", 0.0f, 0.2f, WrapMode.ClampForever, 2.0f );
						
					SplineControl splineControl = (SplineControl)_Spline.GetComponent("SplineControl");
					AvAvatarController controller = (AvAvatarController)AvAvatar.pObject.GetComponent("AvAvatarController");
					controller.SetSpline(splineControl.mSpline); 
					controller.Speed = controller._MaxForwardSpeed *1.5f;
				}
				else
				{
					// Height follows the board's Idle progress, e.g. a normalizedTime of 0.5 puts
					// the avatar 1.5 units above the board.
					AvAvatar.pObject.transform.localPosition = new Vector3(0, _DiveBoard.animation["Idle"].normalizedTime * 3, 0);
				}
			}	
		}
	}
}
