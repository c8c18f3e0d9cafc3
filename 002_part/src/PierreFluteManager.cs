/*
 * Runs a hot-and-cold search game. OnEnable sets up the UI, dialog, star sign and meter, pauses
 * the avatar, and picks a random bucket group level and target bucket. The level is loaded
 * additively and polled from Update through AdditiveLevelLoaded until the group exists; then the
 * reward is placed over the target and either the intro voice plays or, on a replay, the game
 * starts at once. Update drives the flute meter from the avatar's distance to the target and
 * animates clicked buckets, which arrive through OnClick. FoundItem triggers the win voice, whose
 * completion reopens the dialog that leads to DialogYes or DialogNo.
 */
using UnityEngine;
using System;

public class PierreFluteManager : MonoBehaviour
{
	public GameObject _Kiosk;
	
	public GameObject _Camera;
	
	/// <summary>
	/// Indexed with animID - 1 for meter levels 1 to 5, so it needs at least five clips.
	/// </summary>
	public AudioClip[] _FluteLevelSnds;
	public AudioClip _FluteFoundItemSnd;
	public AudioClip _FluteColderSnd;
	public AudioClip _WrongBucketSnd;
	
	public AudioClip _ShortIntroVO;
	public AudioClip _LongIntroVO;
	public AudioClip _ReadyToPlayVO;
	public AudioClip _FrankieInstructionsVO;
	public AudioClip _HelpVO;
	
	public AudioClip _WinVO;
	public AudioClip _PlayAgainVO;
	
	public GameObject _RewardItemObj;
	
	//ui
	private UiPierreFlute mUI;
	private UiGenericDB mDialogUI;
	
	//loaded tree object
	private GameObject mGroup; 
	
	//target prefab id
	private string mTargetID; 
	//target prefab
	private GameObject mTarget; 
	
	//max distance for meter
	private float MIN_DIST = 3f;
	/// <summary>
	/// Beyond this distance from the target the meter shows animation 0.
	/// </summary>
	private float mMaxRadius;
	private UiAnim2D mMeter;
	/// <summary>
	/// Width of one meter band; PickBucketGroup sets it to (17 - 3) / 4 = 3.5.
	/// </summary>
	private float mMeterStepSize;
	
	//game state
	bool mbGameActive = false;
	
	//bucket state
	GameObject mClickedBucketObj;
	Vector3 mClickedBucketStartPos;
	PierreFluteClickable mClickedBucketClickableComponent;
	
	float LIFT_BUCKET_SPEED = 3f;
	float LOWER_BUCKET_SPEED = 3f;
	float BUCKET_LIFT_HEIGHT = 1f;
	/// <summary>
	/// Absolute Time.time at which a paused wrong bucket starts lowering.
	/// </summary>
	float mClickedBucketLiftedPauseTime;
	float BUCKET_LIFTED_PAUSE_DURATION = .75f;
	/// <summary>
	/// Update steps a clicked bucket through these in order: Lifting, then Paused (wrong bucket
	/// only), then Lowering, and back to None.
	/// </summary>
	enum ClickedBucketState
	{
		None,
		Lifting,
		Paused,
		Lowering
	}
	
	ClickedBucketState mClickedBucketState = ClickedBucketState.None;
	
	//first play or not
	bool mbPlayedOnceAlready = false;
	
	//star
	StarSign mStarSign;
	
	//idle manager
	[NonSerialized]
	public CoIdleManager mIdleMgr;
	
	/// <summary>
	/// Chooses the intro clip and the input that skips it in Update: Space for the long intro,
	/// mouse button release for the short one.
	/// </summary>
	bool mbLongIntro = true;
	
	//levels
	string mOldAdditiveLevelName = "";
	/// <summary>
	/// While true, Update calls AdditiveLevelLoaded every frame until the group object can be
	/// found.
	/// </summary>
	bool mAdditiveLevelReady = false;
	/// <summary>
	/// Name of the group level currently loaded; it is compared with the new pick to avoid
	/// reloading the same group.
	/// </summary>
	string mAdditiveLevelName = "";
	
	//random
	static System.Random mRand;
	
	public void Awake()
	{
		// mIdleMgr comes from this same GameObject and is used by AdditiveLevelLoaded, OnClick and
		// StopGame.
		mIdleMgr = (CoIdleManager)gameObject.GetComponent("CoIdleManager");
		Debug.Log ("PierreFluteManager Awake");
	}
	
	public void OnEnable()
	{
		
		Debug.Log ("PierreFluteManager script enabled");
		
		// Clearing both names means the first PickBucketGroup after enabling always takes the load
		// branch, since a group ID is never empty.
		mAdditiveLevelReady = false;
		mAdditiveLevelName = "";
		mOldAdditiveLevelName = "";
		
		mRand = new System.Random();
		
		//disable avatar UI
		AvAvatar.SetUIActive(false);
		
		//activate UI
		mUI = (UiPierreFlute)GameObject.Find ("PfUiPierreFlute").GetComponent ("UiPierreFlute");
		mUI.enabled = true;
		mUI.mGameManager = this;
		mUI.SetInteractive(false);
		
		//intro dialog
		mDialogUI = (UiGenericDB)GameObject.Find ("PfPierreFluteUiGenericDB").GetComponent ("UiGenericDB");
		
		mStarSign = (StarSign)GameObject.Find ("PfStarSign_PierreFlute").GetComponent ("StarSign");
		Debug.Log ("mStarSign: " + mStarSign);

		//init meter
		mMeter = (UiAnim2D)mUI.FindItem("Flute");
		// The meter starts at animation 0, the value Update uses for "out of range".
		mMeter.Play(0, -1, 1);
		
		//avatar
		AvAvatar.pState = AvAvatarState.PAUSED;
		
		// With this false, AdditiveLevelLoaded plays the intro voice instead of starting the game
		// directly.
		mbPlayedOnceAlready = false;
		
		PickBucketGroup();
	}
	
	/// <summary>
	/// Restores the last clicked bucket and its clickable, the cameras and the meter, and stops SFX
	/// before a new pick. Because mbPlayedOnceAlready is true by now, AdditiveLevelLoaded goes
	/// straight to StartGame.
	/// </summary>
	private void PlayGameAgain()
	{
		_RewardItemObj.SetActiveRecursively(false);
		
		if(mClickedBucketObj != null)
		{
			mClickedBucketObj.transform.position = mClickedBucketStartPos;
		}
		
		if(mClickedBucketClickableComponent != null)
		{
			mClickedBucketClickableComponent._Active = true;
		}
		
		if(_Camera.active)
			_Camera.active = false;
		
		if(!AvAvatar.pAvatarCam.active)
			AvAvatar.pAvatarCam.active = true;
		
		mMeter.Play(0, -1, 1);
		
		SnIChannel sfxChannel = SnChannel.FindChannel("SFX_Pool", "SFXChannel");
		sfxChannel.Stop();
		
		AvAvatar.pState = AvAvatarState.PAUSED;
		
		mUI.SetInteractive(false);
		
		PickBucketGroup();
	}
	
	private void PickBucketGroup()
	{
		//level
		string groupID = "GrpBePierre0" + (mRand.Next(0, 5) + 1);
		mTargetID = "PfBeachBucket0" + (mRand.Next(0, 5) + 1);
		mMaxRadius = 17f;
		
		Debug.Log("mMaxRadius: " + mMaxRadius);
		
		Debug.Log("groupID: " + groupID);
		
		//meter
		mMeterStepSize = (mMaxRadius - MIN_DIST)/4.0f;
		
		mOldAdditiveLevelName = mAdditiveLevelName;
		
		// If the same group comes up again, its objects are kept and used at once. Because both
		// names then match, AdditiveLevelLoaded skips the unload.
		if(groupID == mOldAdditiveLevelName)
		{
			Debug.Log ("Same group loaded not loading additive level again.");
			AdditiveLevelLoaded();
		}
		else
		{
			//destroy previous trees
			Destroy (mGroup);
		
			mAdditiveLevelName = groupID;
		
			// The loaded group may not be findable yet, so the flag below hands the lookup to
			// Update's polling.
			Application.LoadLevelAdditive(groupID);	
		
			mAdditiveLevelReady = true;	
		}
		
		
	}
	
	/// <summary>
	/// Public, and called by this class whenever a level is picked or still awaited. If the group
	/// is not found, it returns and is retried on the next Update. Once the group is found, the
	/// group is activated, the target is looked up by name and any different previous level is
	/// unloaded.
	/// </summary>
	public void AdditiveLevelLoaded()
	{
		//wait until prefab is loaded then disable other groups and re-activate loaded group
		Debug.Log("Try to find loaded group");
		mGroup = GameObject.Find(mAdditiveLevelName);
		
		if(mGroup != null)
		{
			mAdditiveLevelReady = false; //stop checking for group
			mGroup.SetActiveRecursively(true);
			
			//find prefabs
			mTarget = GameObject.Find(mTargetID);
			
			//unload old level
			if(mAdditiveLevelName != mOldAdditiveLevelName)
			{
				Debug.Log("Try to unload additive level :" + mOldAdditiveLevelName);
			
				// The name is empty on the first load, when there is nothing to unload.
				if(mOldAdditiveLevelName != "")
					Application.UnloadLevelAssets(mOldAdditiveLevelName, true);
				
				if(mOldAdditiveLevelName != "") Application.UnloadBundles(mOldAdditiveLevelName);
			}
		}
		else
		{
			Debug.Log("Pierre Hops additive level still loading: " + mAdditiveLevelName);
			return;
		}
		
		//position reward item just above the target
		_RewardItemObj.transform.position = mTarget.transform.position + Vector3.up * .1f;
		_RewardItemObj.SetActiveRecursively(true);
		
		if(mbPlayedOnceAlready)
			StartGame();
		else
		{
			// The long intro plays only until OnSnEvent records the tutorial as done.
			mbLongIntro = !ProductData.TutorialComplete("PierreFlute");
			
			Debug.Log("mbLongIntro: " + mbLongIntro);
			
			if(mbLongIntro)
			{
				SnChannel.Play(new AudioClip[2]{_LongIntroVO, _ReadyToPlayVO}, "VO_Pool", 0, true, gameObject);
			}
			else
			{
				SnChannel.Play(new AudioClip[2]{_ShortIntroVO, _ReadyToPlayVO}, "VO_Pool", 0, true, gameObject);
			}
			
			mIdleMgr.StartIdles();
		}
	}
	
	private void OnSnEvent(SnEvent sndEvent)
	{
		// Receives sound events for clips played with this gameObject as the listener. Either
		// intro's END marks the tutorial and opens the ready dialog; _WinVO's COMPLETE opens the
		// play-again dialog and plays _PlayAgainVO.
		if(sndEvent.mClip == _LongIntroVO || sndEvent.mClip == _ShortIntroVO)
		{
			// The intro plays out ahead of _ReadyToPlayVO in one queue, so its own end is END; the
			// queue's COMPLETE names the last clip.
			if(sndEvent.mType == SnEventType.END)
			{
				Debug.Log("Enabling dialog");
				
				if(!ProductData.TutorialComplete("PierreFlute"))
				{
					ProductData.AddTutorial("PierreFlute");
				}
				
				mDialogUI.enabled = true;
			}
		}
		else if(sndEvent.mClip == _WinVO)
		{
			if(sndEvent.mType == SnEventType.COMPLETE)
			{
				mDialogUI.enabled = true;
				SnChannel.Play(_PlayAgainVO, "VO_Pool", 0, true, gameObject);
			}
		}
	}
	
	public void StartGame()
	{
		//avatar state
		AvAvatar.pState = AvAvatarState.IDLE;
		mUI.SetInteractive(true);
		mbGameActive = true;
	}
	
	/// <summary>
	/// The same dialog serves as the ready prompt and as the play-again prompt; mbPlayedOnceAlready
	/// tells which one was answered.
	/// </summary>
	public void DialogYes()
	{
		Debug.Log ("DialogYes");
		
		mDialogUI.enabled = false;
		
		if(mbPlayedOnceAlready) //stop play again vo
		{
			SnIChannel voChannel = SnChannel.FindChannel("VO_Pool", "VOChannel");
			voChannel.Stop();
			
			PlayGameAgain();
		}
		else
		{
			SnChannel.Play(_FrankieInstructionsVO, "VO_Pool", 0, true, gameObject);
		
			StartGame(); 
		}
	}
	
	public void DialogNo()
	{
		Debug.Log ("DialogNo");
		
		mDialogUI.enabled = false;
		
		StopGame();
	}
	
	public void PlayHelpVO()
	{
		SnChannel.Play(_HelpVO, "VO_Pool", -5, true, gameObject);
	}
	
	private void Update()
	{
		SnIChannel voChannel = SnChannel.FindChannel("VO_Pool", "VOChannel");
		
		// Skipping only works while the VO channel is playing the intro clip that matches
		// mbLongIntro.
		if((mbLongIntro && Input.GetKeyDown(KeyCode.Space) && voChannel.pIsPlaying) ||
		   (!mbLongIntro && Input.GetMouseButtonUp(0) && voChannel.pIsPlaying))
		{
			if((mbLongIntro && voChannel.pClip == _LongIntroVO) || 
			   (!mbLongIntro && voChannel.pClip == _ShortIntroVO) )
			{
				Debug.Log ("intro VO stopped");
				voChannel.Stop();
				// Skipping opens the dialog here, as OnSnEvent would at the end of the intro, and
				// plays _ReadyToPlayVO on its own.
				mDialogUI.enabled = true;
				SnChannel.Play(_ReadyToPlayVO, "VO_Pool", 0, true, gameObject);
			}
		}
		
		if(mAdditiveLevelReady)
		{
			AdditiveLevelLoaded();
		}
		
		if(mbGameActive)
		{
			//update meter
			
			float currDist = (AvAvatar.pObject.transform.position - mTarget.transform.position).magnitude;
			
			int animID;
			if(currDist > mMaxRadius)
			 	animID = 0;
			else
			{
				// For example, 17 units gives 5 - 14 / 3.5 = 1, 10 units gives 5 - 7 / 3.5 = 3,
				// and 3 units or less gives 5 after truncation and clamping.
				animID = (int)(5 - (currDist - MIN_DIST)/ mMeterStepSize); //meter animation base 1 (frame 0 = animation 1)
		
				if(animID > 5) animID = 5;
			}
			
			int oldAnimID = mMeter.GetCurrAnimID();
			
			if(animID != oldAnimID)
			{
				mMeter.Play(animID, -1, 1);
				
				Debug.Log ("animID: " + animID + ", oldAnimID: " + oldAnimID);
				
				//play audio (meter animation is base 1 animations must be base 0)
				if(animID < oldAnimID)
				{
					SnChannel.Play (_FluteColderSnd, "SFX_Pool", 0, true, null);
				}
				else if(animID > 0)
				{
					SnChannel.Play (_FluteLevelSnds[animID - 1], "SFX_Pool", 0, true, null);
				}
			}
		}
		
		switch(mClickedBucketState)
		{
		case ClickedBucketState.Lifting:
			mClickedBucketObj.transform.Translate(Vector3.up * LIFT_BUCKET_SPEED * Time.deltaTime);
			
			// At 3 units per second, a lift of 1 unit takes about a third of a second.
			if( mClickedBucketObj.transform.position.y > mClickedBucketStartPos.y + BUCKET_LIFT_HEIGHT) //done lifting
			{
				if(mClickedBucketObj == mTarget) //Correctly clicked on target
				{
					// Animation 6 is used only here. FoundItem clears mbGameActive, so the
					// distance meter no longer overwrites it.
					mMeter.Play(6, -1, 1);
					mClickedBucketState = ClickedBucketState.None;
					FoundItem();
				}
				else //show left red x on meter then lower bucket
				{
					mClickedBucketLiftedPauseTime = Time.time + BUCKET_LIFTED_PAUSE_DURATION;
					mClickedBucketState = ClickedBucketState.Paused;
					SnChannel.Play(_WrongBucketSnd, "SFX_Pool", 0, true, null);
				}
			}
 
			break;
		
		case ClickedBucketState.Paused:
			if(Time.time > mClickedBucketLiftedPauseTime)
			{
				mClickedBucketState = ClickedBucketState.Lowering;
			}
			
			break;
		
		case ClickedBucketState.Lowering:
			mClickedBucketObj.transform.Translate(-Vector3.up * LOWER_BUCKET_SPEED * Time.deltaTime);
			// Translate overshoots below the start height, so the bucket is snapped back to its
			// exact starting position.
			if(mClickedBucketObj.transform.position.y < mClickedBucketStartPos.y)
			{
				mClickedBucketObj.transform.position = mClickedBucketStartPos;
				
				mClickedBucketState = ClickedBucketState.None;
				// Re-enables the clickable that LiftBucket disabled, so this bucket can be picked
				// again.
				mClickedBucketClickableComponent._Active = true;
				
				//switch back to avatar cam
				_Camera.active = false;
				AvAvatar.pAvatarCam.active = true;
				
				//enable avatar control
				AvAvatar.pState = AvAvatarState.IDLE;
			}
			
			break;
		
		}
	}
	
	/// <summary>
	/// The found bucket stays lifted until PlayGameAgain puts it back. _WinVO is played with this
	/// gameObject so that OnSnEvent sees its COMPLETE event.
	/// </summary>
	private void FoundItem()
	{
		//disable UI
		mbGameActive = false;
		mUI.SetInteractive(false);
		
		mbPlayedOnceAlready = true;
		
		mStarSign.AddStar();
			
		TaskManager.CheckForTaskCompletion("NPCGame", "NPCs.unity3d/PfPierK");
		
		SnChannel.Play(_FluteFoundItemSnd, "SFX_Pool", 0, true, null);
		SnChannel.Play(_WinVO, "VO_Pool", 0, true, gameObject);
	}
	
	public void StopGame()
	{
		Debug.Log ("Stopping PierreFlute");
		
		mbGameActive = false;
		
		//deactivate UI
		mUI.enabled = false;
		
		
		
		//turn on avatar UI
		AvAvatar.SetUIActive(true);
		
		//destroy additive level
		Destroy (mGroup);
		
		//hide reward item
		_RewardItemObj.SetActiveRecursively(false);
		
		//reposition avatar
		AvAvatar.pObject.transform.forward = _Kiosk.transform.forward;
		// The offset uses the world forward axis, not the kiosk's: the avatar ends up 5 units
		// toward world -Z from the kiosk, facing the kiosk's forward direction.
		AvAvatar.SetPosition(_Kiosk.transform.position - Vector3.forward * 5);
		
		//switch camera back
		//switch back to avatar cam
		if(_Camera.active)
			_Camera.active = false;
		
		if(!AvAvatar.pAvatarCam.active)
			AvAvatar.pAvatarCam.active = true;
		
		//enable avatar control
		AvAvatar.pState = AvAvatarState.IDLE;
		
		SnIChannel voChannel = SnChannel.FindChannel("VO_Pool", "VOChannel");
		voChannel.Stop();
		
		SnIChannel sfxChannel = SnChannel.FindChannel("SFX_Pool", "SFXChannel");
		sfxChannel.Stop();
		
		mIdleMgr.StopIdles();
		
		// Deactivating this object means the next activation runs OnEnable again with fresh state.
		gameObject.active = false;
		
		TaskManager.GiveTaskReward();
		
		Debug.Log("Try to unload additive level :" + mAdditiveLevelName);
		
		if(mAdditiveLevelName != "")
			Application.UnloadLevelAssets(mAdditiveLevelName, true);
		
		if(mAdditiveLevelName != "") Application.UnloadBundles(mAdditiveLevelName);
	}

	//messge from bucket click objecs
	public void OnClick(GameObject obj)
	{
		// Idles are reset on every bucket click, including clicks that are then ignored.
		mIdleMgr.ResetIdles();
		
		Debug.Log("objName: " + obj.name);
			
		if(obj == mTarget)
		{
			Debug.Log ("Correct bucket clicked");
		}
		else
		{
			Debug.Log ("Wrong bucket clicked");
		}
		
		// A bucket clicked mid-lift or after the prize is found is ignored. Clicked buckets turn inactive,
		// which keeps the same bucket from being clicked again.
		if(mClickedBucketState != ClickedBucketState.None || !mbGameActive)
			return;
		
		mClickedBucketObj = obj;
		
		LiftBucket();
	}
	
	/// <summary>
	/// Fixes a side camera on the avatar and the bucket. The camera direction is the cross product
	/// of the direction from avatar to bucket with up. With the avatar at the origin and the bucket
	/// at (0,0,4), the camera sits at (-2.5,1.5,2) and looks at (0,0.75,2).
	/// </summary>
	private void LiftBucket()
	{
		mClickedBucketClickableComponent = (PierreFluteClickable)mClickedBucketObj.GetComponent("PierreFluteClickable");
		mClickedBucketClickableComponent._Active = false;
		
		mClickedBucketStartPos = mClickedBucketObj.transform.position;
		
		mClickedBucketState = ClickedBucketState.Lifting;
		
		//switch camera so camera fixed in place and is looking at the flute tip
		AvAvatar.pAvatarCam.active = false;
		_Camera.active = true;
		
		Vector3 bucketVec = mClickedBucketStartPos - AvAvatar.pObject.transform.position;
		Vector3 camRight = Vector3.Cross(bucketVec.normalized, Vector3.up);
		Vector3 camLookAtPos = (AvAvatar.pObject.transform.position + mClickedBucketStartPos) * .5f;
		_Camera.transform.position = camLookAtPos + camRight * 2.5f + Vector3.up * 1.5f;
		_Camera.transform.LookAt(camLookAtPos + Vector3.up * .75f);
		
		//disable avatar control
		AvAvatar.pState = AvAvatarState.PAUSED;
		
		//Rotate avatar to face the bucket pickup point
		Vector3 bucketLookAtPos = mClickedBucketObj.transform.position;
		// Levelling the look target turns the avatar only around the vertical axis.
		bucketLookAtPos.y = AvAvatar.pObject.transform.position.y;
		AvAvatar.pObject.transform.LookAt(bucketLookAtPos);
	}
}
