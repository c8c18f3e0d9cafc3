/*
 * On enable, takes the avatar out of normal control, plays a looping "ParadeWave" and parents the
 * avatar to the sub joint. It also parents a "Pet" object, if one exists, to the pet joint,
 * switches to the fixed camera and starts submerging. Update sinks the sub at 0.7 units per
 * second. When the next step would go below y = -4, OnSubSubmerged switches the avatar to a
 * looping Idle, turns the fixed camera off and loads the "Submarine" level.
 */
using UnityEngine;

public class SubParadeLoader : MonoBehaviour
{
	public GameObject _Sub;
	public GameObject _AvatarExitMarker;
	public Transform _SubJointTransform;
	public Vector3 _AvatarToSubJointOffset;
	public Transform _SubPetJointTransform;
	public GameObject _FixedCam;
	
	private GameObject mPetObj;
	private PsPet mPetComponent;
	private bool mbSubmerging = false;
	private float mSubmergeSpeed = .7f;
	
	public void OnEnable()
	{
		
		Debug.Log ("SubParadeManager script enabled");
		
		//disable clicking on sub
		ObClickable clickable = (ObClickable)_Sub.GetComponent("ObClickable");
		clickable.OnMouseExit();
		
		AvAvatar.SetActive(false);
		AvAvatar.pState = AvAvatarState.NONE;
		AvAvatar.pObject.SetActiveRecursively(true);
		
		AvAvatarAnimation animInfo = new AvAvatarAnimation("ParadeWave");
		animInfo.mWrapMode = WrapMode.Loop;
		animInfo.mFadeLength = 0;
		AvAvatar.pObject.BroadcastMessage("Animate", animInfo, SendMessageOptions.DontRequireReceiver);
								
		AvAvatar.pObject.transform.parent = _SubJointTransform;
		// With identity rotation and unit scale, the negated offset puts the avatar-space point
		// _AvatarToSubJointOffset exactly on the joint.
		AvAvatar.pObject.transform.localPosition = -_AvatarToSubJointOffset;
		AvAvatar.pObject.transform.localRotation = Quaternion.identity;
		
		//Pet
		mPetObj = GameObject.Find("Pet");
		
		// Without a "Pet" object, the sub leaves without one.
		if(mPetObj != null)
		{	
			mPetComponent = (PsPet)mPetObj.GetComponent("PsPet");
			mPetComponent._FollowAvatar = false;
			mPetComponent.SetState(Character_State.idle);
			
			mPetObj.transform.parent = _SubPetJointTransform;
			mPetObj.transform.localPosition = Vector3.zero;
			mPetObj.transform.localRotation = Quaternion.identity;
		}
		
		_FixedCam.active = true;
		mbSubmerging = true;
	}

	private void Update()
	{
		if(mbSubmerging)
		{
			Vector3 pos0 = _Sub.transform.position;
			pos0.y = pos0.y - mSubmergeSpeed * Time.deltaTime;
			
			// The step that would cross -4 is not applied. For example, from -3.9 with a step of
			// 0.14 the sub stops at -3.9 instead of -4.04.
			if(pos0.y < -4)
			{
				Debug.Log ("Sub fully submerged, " + pos0);
				mbSubmerging = false;
				OnSubSubmerged();
			}
			else
			{
				_Sub.transform.position = pos0;
			}
		}
	}
	
	public void OnSubSubmerged()
	{
		AvAvatarAnimation animInfo = new AvAvatarAnimation("Idle");
		animInfo.mWrapMode = WrapMode.Loop;
		animInfo.mFadeLength = 0;
		AvAvatar.pObject.BroadcastMessage("Animate", animInfo, SendMessageOptions.DontRequireReceiver);
		
		_FixedCam.active = false;
		
		RsResourceManager.LoadLevel("Submarine");
	}
}
