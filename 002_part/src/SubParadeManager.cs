using UnityEngine;

/// <summary>
/// Owns one parade ride: parks the cameras, waits for the pet to load, then mounts the avatar and
/// pet on the sub and, on stop, undoes that and loads the beach level.
/// </summary>
public class SubParadeManager : MonoBehaviour
{
	public Transform _PetMarkerPrefab;
	bool mInitialized = false;
	public GameObject _Sub;
	public GameObject[] _Cameras;
	public AudioClip _BackgroundMusic;
	public Transform _SubJointTransform;
	public Vector3 _AvatarToSubJointOffset;
	public Transform _SubPetJointTransform;
	GameObject mPetObj;
	PsPet mPetComponent;
	GrFog mFog;
	public TextAsset _TutorialTextAsset;
	UiSubParade mUI;
	SubParade mSubParadeComponent;
	int mCurrCamIndex;
	bool mbPetExists = true;

	/// <summary>
	/// The avatar statics are set up before any Start runs, because StartSub later reads
	/// AvAvatar.pObject.
	/// </summary>
	void Awake()
	{
		AvAvatarStatus.Init();	
		AvAvatar.Init();
	}

	// Use this for initialization
	public void Start() 
	{
		// Start only ever touches cameras 0 and 1, so _Cameras needs at least two entries;
		// CycleCameras works over every entry in the array.
		mCurrCamIndex = 0; // start on the first camera
		float k_boat_dist = 7.0f;

		//positions the avatar's camera
		_Cameras[0].transform.parent = _Sub.transform;
		// Both cameras are parented to the sub first, so the local positions place one 7 units
		// ahead of it and the other 7 units behind.
		_Cameras[0].transform.localPosition = new Vector3(0, 1, k_boat_dist); // NOTE: values just arbitrarily good for current boat
		_Cameras[0].transform.LookAt(_Sub.transform.position + new Vector3(0, -1, 0)); // NOTE: look down at boat
		
		//positions the side camera
		_Cameras[1].transform.parent = _Sub.transform;
		_Cameras[1].transform.localPosition = new Vector3(0, 3, -k_boat_dist); // NOTE: values just arbitrarily good for current boat
		_Cameras[1].transform.LookAt(_Sub.transform.position + new Vector3(0, -0.5f, 0)); // NOTE: look up at boat
		
		// Only the camera at mCurrCamIndex is ever active; StopParade and CycleCameras switch off
		// exactly that one.
		_Cameras[mCurrCamIndex].active = true;

		mFog = (GrFog)GameObject.Find("PfUiSubParade").GetComponent("GrFog");
		mFog.Activate();	// in case the console switched fog off
		
		mUI = (UiSubParade)GameObject.Find("PfUiSubParade").GetComponent ("UiSubParade");
		mUI.enabled = true;
		mUI.mSubManager = this;
		
		PetData.InitCurrent(gameObject);	// request the pet to load (adaptively)
		
		float k_Vol = 0.8f;
		SnChannel.SetGlobalVolumeReduction("VO_Pool", "VOChannel", k_Vol);	// system takes care all other VO samples will get louder/quieter versions of the pool settings
	}
	
	/// <summary>
	/// Called back once the pet data request made in Start completes; an empty Geometry array means
	/// no pet, which lets Update go on without waiting.
	/// </summary>
	public void OnCurPetDataLoaded(PetDataPet pd)
	{
		if (pd.Geometry.Length > 0)	// is there a valid pet at all?
		{
			// now set up the loaded data
			PsPet.SetGlobalBundleType(Pet_Bundle_Type.Navigation); // we want a pet with Navigation-level geometry & texture
			PsPet.Init( _PetMarkerPrefab, pd );		// so go and really load it now... (try to) initialize the pet with the data
		}
		else
			mbPetExists = false;		// this player has no pet
	}
	
	void Update()
	{
		// mInitialized makes this run once. With a pet, it waits until PsPet reports ready; with
		// no pet, it runs on the first frame after the callback.
		if( !mInitialized && (!mbPetExists || PsPet.mIsReady) )	// loading takes a while, so wait for it to complete before going on
		{
			mInitialized = true;	// ...that being the case - continue while we have the loaded pet
			RsResourceManager.DestroyLoadScreen();
			StartSub();
		}
	}
	
	public void StartSub()
	{
		// The avatar is frozen and re-parented under the sub joint; the negated offset puts its
		// own joint point on _SubJointTransform.
		AvAvatar.SetActive(false);
		AvAvatar.pState = AvAvatarState.FROZEN;
		AvAvatar.pObject.SetActiveRecursively(true);
		AvAvatarAnimation _anim = new AvAvatarAnimation("ParadeWave");
		_anim.mWrapMode = WrapMode.Loop;
		_anim.mFadeLength = 0.0f;
		AvAvatar.pObject.BroadcastMessage("Animate", _anim, SendMessageOptions.DontRequireReceiver);
		AvAvatar.pObject.transform.parent = _SubJointTransform;
		AvAvatar.pObject.transform.localPosition = -_AvatarToSubJointOffset;
		AvAvatar.pObject.transform.localRotation = Quaternion.identity;
		
		// The pet is looked up by name, so a missing pet just leaves the avatar riding alone.
		mPetObj = GameObject.Find("Pet");
		if(mPetObj != null)
		{
			Debug.Log("Found Pet");
			mPetComponent = (PsPet)mPetObj.GetComponent("PsPet");
			mPetComponent._FollowAvatar = false;
			mPetComponent.SetState(Character_State.idle);
			mPetObj.transform.parent = _SubPetJointTransform;
			mPetObj.transform.localPosition = Vector3.zero;
			mPetObj.transform.localRotation = Quaternion.identity;
		}
		else
		{
			Debug.Log ("No Pet Found");
		}

		mSubParadeComponent = (SubParade)_Sub.GetComponent("SubParade");
		mSubParadeComponent.enabled = true;
		// The UI needs this reference before the gas button is pressed; UiSubParade.Update checks
		// it for null until then.
		mUI.mSubParadeComponent = mSubParadeComponent;
		_Sub.animation.Play("Run");
		
		SnIChannel lJukebox = SnChannel.Play (_BackgroundMusic, "Music_Pool", true);
		lJukebox.pLoop = true;
		
		TutorialManager.StartTutorial (_TutorialTextAsset, "tnSubParade", true /*click to exit*/);

	}
	
	/// <summary>
	/// Each step here reverses one made in Start or StartSub before the level changes.
	/// </summary>
	public void StopParade()
	{
		Debug.Log ("Stopping Sub Parade");
		_Cameras[mCurrCamIndex].active = false;
		mFog.Restore();
		mUI.mSubManager = null;
		mUI.mSubParadeComponent = null;
		mUI.enabled = false;
		mSubParadeComponent.enabled = false;
		
		// need to "run" the stop animation here
		_Sub.animation.Play("Idle");

		//avatar animation
		AvAvatarAnimation _animIdle = new AvAvatarAnimation("Idle");
		_animIdle.mWrapMode = WrapMode.Loop;
		_animIdle.mFadeLength = 0.0f;
		AvAvatar.pObject.BroadcastMessage("Animate", _animIdle, SendMessageOptions.DontRequireReceiver);

		SnIChannel lJukebox = SnChannel.FindChannel( "Music_Pool", "MusicChannel" );
		lJukebox.pLoop = false;
		lJukebox.Stop();
		
		TutorialManager.StopTutorials();	// in case any were running really long game...
		TaskManager.CheckForTaskCompletion("Parade", "");
		
		// Sets where the avatar appears in the level loaded next.
		AvAvatar.pStartLocation = "PfMarker_SubExit";
		
		RsResourceManager.LoadLevel("Beach");
	}
	public void CycleCameras()
	{
		_Cameras[mCurrCamIndex].active = false;
		// Wraps around, e.g. with 2 cameras the index goes 0, 1, 0.
		mCurrCamIndex = (mCurrCamIndex + 1) % _Cameras.Length;
		Debug.Log ("mCurrCamIndex: " + mCurrCamIndex);
		_Cameras[mCurrCamIndex].active = true;
	}
}
