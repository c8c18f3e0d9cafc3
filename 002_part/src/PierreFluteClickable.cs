/*
 * Bucket click handler: after the inherited mouse-over, active and same-frame guards, it stores an
 * _Offset pointing toward the avatar at _TriggerRadius. It then sends OnClick straight to the
 * PfPierreFluteManager object if the avatar is already inside that radius, or to the avatar
 * otherwise. OnActivate always goes straight to the manager.
 */
using UnityEngine;

public class PierreFluteClickable : ObClickable
{
	public float _TriggerRadius;
	
	private GameObject mPierreFluteManager;
	
	public void Start()
	{
		mPierreFluteManager = GameObject.Find("PfPierreFluteManager");
		_Range = .1f;
	}
	
	public override void OnMouseUp()
	{
		if (!mMouseOver)
            return;
		
		if ((_UseGlobalActive && !pGlobalActive) || !_Active)
            return;
		
        // Skips a click that the UI already handled in this same frame.
        if (UiInterface.mClickProcessedFrame == Time.frameCount)
            return;
		
		Vector3 dirBucketToAvatar = AvAvatar.pObject.transform.position - transform.position;
		// For example, with the avatar 4 units east and _TriggerRadius 2, the touch point is 2
		// units east, and it is stored in the bucket's local axes.
		Vector3 bucketTouchPos = dirBucketToAvatar.normalized * _TriggerRadius;
		_Offset = transform.InverseTransformDirection(bucketTouchPos);
		
		//if avatar touching bucket, send click message directly to game manager
		if((AvAvatar.pObject.transform.position - transform.position).magnitude < _TriggerRadius)
		{
			mPierreFluteManager.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else //send a move to the desired bucket
		{
			Debug.Log ("Sending Avatar Walk message");
			
			if(AvAvatar.pObject != null)
			{
				Debug.Log ("AvAvatar.pObject.SendMessage()");
				AvAvatar.pObject.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public override void OnActivate()
    {
		mPierreFluteManager.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
