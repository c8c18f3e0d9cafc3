using UnityEngine;

public class ObAvatarSlide : MonoBehaviour {
	
	public GameObject	_Spline;
	public AudioClip	_Music;

	public float _Distance = 1.8f;

	void Update()
	{	
		if (AvAvatar.pObject != null)
		{		
		    Vector3 diff = AvAvatar.pObject.transform.position - transform.position;
			// The ONSPLINE check makes this fire once per ride instead of every frame while the
			// avatar stays in range.
			if ((diff.magnitude <= _Distance) && (AvAvatar.pState != AvAvatarState.ONSPLINE))
			{
				// Avatar is close enought to start spline movement
				
				// Disable input from player
				AvAvatar.pInputEnabled = false;
				AvAvatar.SetUIActive(false);				
				AvAvatar.pState = AvAvatarState.ONSPLINE;
				
				SplineControl splineControl = (SplineControl)_Spline.GetComponent("SplineControl");

				if (AvAvatar.pAvatarCam)
				{
					CaAvatarCam cam = (CaAvatarCam)AvAvatar.pAvatarCam.GetComponent("CaAvatarCam");		
					// The camera ignores collision while it follows the ride.
					cam._IgnoreCollision = true;
				}
				
				// Get initial position
				Vector3 pos = new Vector3();
				Quaternion quat = new Quaternion();
				// Distance 0 is the start of the spline, where the avatar is placed and turned.
				splineControl.mSpline.GetPosQuatByDist(0, out pos, out quat);
				
				// Move Avatar to starting position on the spline
				AvAvatar.SetPosition(pos);
				AvAvatar.pObject.transform.rotation = quat;
	
				// Setup avatar controller speed
				AvAvatarController avCtrl = (AvAvatarController)AvAvatar.pObject.GetComponent("AvAvatarController");
				avCtrl.SetSpline(splineControl.mSpline);
				// The ride always runs at the controller's full forward speed.
				avCtrl.Speed = avCtrl._MaxForwardSpeed;
				
				// Play music
				if (_Music)
				{
					SnChannel.Play(_Music, "Music_Pool", false);	
				}
			}
		}
	}
}
