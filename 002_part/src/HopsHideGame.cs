/*
 * Runs a hide-and-seek round in which the avatar must come within _Tolerance of a marker where the
 * Hops NPC has been placed. OnEnable locks avatar input, reads the location tables and starts
 * loading the asset bundle; AssetBundleReady then plays a tutorial or shows the confirm dialog.
 * SetUpNewGame picks a location and loads or reuses its additive level group, and ActivateGroup
 * places Hops and starts the hints. Hint voice clips repeat on a timer that sound events for those
 * clips restart. Finding Hops opens an engagement and then the dialog again; exiting restores the
 * avatar, and level unloading is deferred to the next Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls Hidden and Go Seek mini-game between Hops and James in Camelot
/// </summary>
public class HopsHideGame : MonoBehaviour
{
	public GameObject _Toolbar;
	
	public GameObject _ConfirmDialogBox;
	public GameObject _StarSign;
	
	public TextAsset _HideNSeekData;	
	public TextAsset _TutorialTextAsset;	
	public float _Tolerance = 4.0f;
	public int _HideLocation = -1;  // -1 for random, otherwise locations 1 - 18
	public bool _InSequence;  // go through locations 1 - 18 in sequence

	/// <summary>
	/// -1 until the first round is chosen; GetHideLocation uses it to advance the sequence and to
	/// avoid repeating a random pick.
	/// </summary>
	private int mLastLoc = -1;  // save last hide location
	/// <summary>
	/// Default hint delay in seconds; ActivateGroup overwrites it from tfTime for each location.
	/// </summary>
	private int mHintTime = 30;

	private bool mFirstTime = true;
	private UiHopsHide mToolbar;
	private UiGenericDB mConfirmDB;
	private UtTable mContentTable;
	private Dictionary<string, UtTable> mMasterTables;
	
	private GameObject mHideGroup;
	private GameObject mTargetMarker;
	
	private RsBundle mAssets;
	
	// Hint stuff
	private string[] mHintList;
	private int mHintNum;
	
	private bool mHintTimerActive;
	private float mHintTimer;
	
	// Hops game stuff
	private GameObject mHops;
	/// <summary>
	/// True when Hops was spawned here rather than found, so ExitHopsHide destroys it instead of
	/// moving it back.
	/// </summary>
	private bool mHopsCreated;
	private Vector3 mHopsOrigPos;
	private Vector3 mHopsOrigEuler;
	private bool mGameActive;	
	
	/// <summary>
	/// Set after LoadLevelAdditive; Update polls GameObject.Find each frame until the level's root
	/// object appears.
	/// </summary>
	private bool mAdditiveLevelReady;
	private string mAdditiveLevelName;

	/// <summary>
	/// Level to unload once the new group has been activated; empty means there is nothing to
	/// unload.
	/// </summary>
	private string mOldAdditiveLevelName = "";
	/// <summary>
	/// Set by ExitHopsHide so the level unload and avatar restore run in the next Update, once the
	/// group is no longer in use.
	/// </summary>
	private bool mDestroyLastGroup;
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (mDestroyLastGroup) {
			mDestroyLastGroup = false;
			
			// destroy last Hide level
			if (mAdditiveLevelName != "")
				Application.UnloadLevelAssets(mAdditiveLevelName, true);
			if (mAdditiveLevelName != "")
				Application.UnloadBundles(mAdditiveLevelName);
			
			// Reactivate avatar movements
			ObClickable.pGlobalActive = true;
			AvAvatar.pToolbar.active = true;				
			AvAvatar.SetPosition(GameObject.Find("PfMarker_HopsHideAvatar").transform);		
			AvAvatar.pState = AvAvatarState.IDLE;
			
			// Deactivating this object stops Update; OnEnable resets the round state when it is
			// activated again.
			gameObject.active = false;
			
			TaskManager.GiveTaskReward();
			
			return;			
		}

		// Game update
		if (mGameActive)
		{
			if ((AvAvatar.pObject.transform.position - mTargetMarker.transform.position).magnitude <= _Tolerance)
			{
				FoundHops();				
			}
		}
		
		// Hint update
		if (mHintTimerActive)
		{
			// mHintTimer is set from mHintTime by OnSnEvent; when it runs out, the next hint plays
			// once and the timer stays off until that clip's sound event arms it again.
			mHintTimer -= Time.deltaTime;
			if (mHintTimer <= 0)
			{
				mHintTimerActive = false;
				PlayHint();
			}
		}		
		
		// Do a 2nd level load to avoid memory fragmentation				
		if (mAdditiveLevelReady) {
			// The loaded group can't be found in the same frame the load was started, so this
			// check repeats until it succeeds.
			mHideGroup = GameObject.Find(mAdditiveLevelName);
			if (mHideGroup != null) {
				mAdditiveLevelReady = false;
				ActivateGroup();

				// The previous level is unloaded only after the new group is active, so both exist
				// briefly.
				if (mOldAdditiveLevelName != "")
					Application.UnloadLevelAssets(mOldAdditiveLevelName, true);
				if (mOldAdditiveLevelName != "")
					Application.UnloadBundles(mOldAdditiveLevelName);				
			}
		}
	}
	
	void OnEnable()
	{
		mFirstTime = true;
		mDestroyLastGroup = false;
		
		gameObject.SetActiveRecursively(true);
		
		// Deactivate avatar movements and other game buttons
		ObClickable.pGlobalActive = false;
		AvAvatar.pToolbar.active = false;
		AvAvatar.pState = AvAvatarState.WAIT;
		
		mToolbar = (UiHopsHide)_Toolbar.GetComponent(typeof(UiHopsHide));
		mToolbar.SetVisibility(true);
		mToolbar.Disable();

		mConfirmDB = (UiGenericDB)_ConfirmDialogBox.GetComponent(typeof(UiGenericDB));
		mConfirmDB.SetVisibility(false);

		mMasterTables = new Dictionary<string, UtTable>();
		// Tables are keyed by name; SetUpNewGame looks them up with keys such as
		// "tnHopsNPCGame07".
		UtDataIO.TableCollectionResAssign(_HideNSeekData.bytes, mMasterTables);
		
		string assetUrl = "RS_DATA/HopHide.unity3d";
		RsResourceManager.Load(assetUrl, new RsResourceEventHandler(this, "AssetBundleReady"));
	}
	
	/// <summary>
	/// Callback to handle loading of assets
	/// </summary>	
	public void AssetBundleReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile) 
	{
		// Progress events are ignored; mAssets stays unset until COMPLETE, and ShowConfimDB and
		// PlayHint both load clips from it.
		if (inEvent == RsResourceLoadEvent.COMPLETE) {
			mAssets = (RsBundle)inFile;
			
			if (TutorialManager.HasTutorialPlayed("tnHopsHideIntro"))
			{
				// The return tutorial plays once too; later visits go straight to the dialog.
				if (!TutorialManager.StartTutorial(_TutorialTextAsset, "tnHopsHideReturn", true, 2u, gameObject))
					ShowConfimDB();
			}
			else
				TutorialManager.StartTutorial(_TutorialTextAsset, "tnHopsHideIntro", false, 2u, gameObject);
		}			
	}	
	
	public void OnTutorialDone(string inTutorial)
	{
		ShowConfimDB();
	}

	public void ShowConfimDB()
	{
		mConfirmDB.SetVisibility(true);
		
		AvAvatar.pState = AvAvatarState.WAIT;
		
		mToolbar.Disable();
		
		// Only the first dialog after each OnEnable plays the begin line; every later one plays
		// the play-again line.
		if (mFirstTime) {
			SnChannel.Play((AudioClip)mAssets.Load("DlgHopsKHideBegin"), "VO_Pool", true, gameObject);	
			mFirstTime = false;
		}
		else 
			SnChannel.Play((AudioClip)mAssets.Load("DlgHopsKHidePlayAgain"), "VO_Pool", true, gameObject);	
	}
	
	public void SetUpNewGame()
	{
		mToolbar.Enable();
		mConfirmDB.SetVisibility(false);
				
		// Get hide and seek location
		string hnsLocNum;
		int loc = GetHideLocation();
		
		// Pads to two digits: location 7 gives "tnHopsNPCGame07", location 12 gives
		// "tnHopsNPCGame12".
		if (loc < 10)
			hnsLocNum = "tnHopsNPCGame0" + loc;
		else
			hnsLocNum = "tnHopsNPCGame" + loc;
		
		mContentTable = mMasterTables[hnsLocNum];
		
		mOldAdditiveLevelName = "";
		// Row 0 of tfGroupID is both the additive level name and the name of that level's root
		// object.
		string newLoc = mContentTable.GetValue<string>(mContentTable.GetFieldIndex("tfGroupID"), 0);
		
		// For a different group, its children are hidden but the root stays active, because
		// GameObject.Find only returns active objects, and its level is queued for unloading.
		if (mHideGroup != null && mHideGroup.name != newLoc)
		{
			mHideGroup.SetActiveRecursively(false);
			mHideGroup.active = true;
			
			mOldAdditiveLevelName = mAdditiveLevelName;
		}
		
		// The same group is reused without reloading it; otherwise the old root is destroyed and
		// the new level is loaded, and Update calls ActivateGroup once it appears.
		if (mHideGroup != null && mHideGroup.name == newLoc)
		{
			mAdditiveLevelName = newLoc;
			ActivateGroup();
		}
		else
		{			
			// Destory last group
			Destroy(mHideGroup);
			
			mAdditiveLevelName = newLoc;
			Application.LoadLevelAdditive(newLoc);
			mAdditiveLevelReady = true;
		}
	}
	
	private void ActivateGroup()
	{
		mHideGroup = GameObject.Find(mAdditiveLevelName);
		if (mHideGroup == null)
			Debug.LogError("Couldn't find group " + mAdditiveLevelName); 
		mHideGroup.SetActiveRecursively(true);
		UtUtilities.SetObjectVisibility(mHideGroup, true);
		
		string newMarkerID = mContentTable.GetValue<string>(mContentTable.GetFieldIndex("tfMarkerID"), 0);
		mTargetMarker = GameObject.Find(newMarkerID);
		
		// Hint stuff
		mHintNum = 0;
		// tfTime gives the number of seconds between the end of one hint and the start of the
		// next.
		mHintTime = mContentTable.GetValue<int>(mContentTable.GetFieldIndex("tfTime"), 0);
		// Each tfHints entry holds at least two '/'-separated parts; PlayHint and IsHintVo use the
		// second part as the clip name.
		mHintList = mContentTable.GetArray<string>(mContentTable.GetFieldIndex("tfHints"), 0);		
		
		// Go seek
		// An existing Hops NPC is borrowed and later moved back; one created here is destroyed on
		// exit.
		if (mHops == null) {
			mHopsCreated = false;
			mHops = NPCManager.FindNPC("PfHopsK");
		
			if (mHops == null){
				mHopsCreated = true;
				mHops = NPCManager.AddNPC("PfHopsK", mTargetMarker.transform.position, mTargetMarker.transform.eulerAngles);						
			}
		
			// Original position and euler
			mHopsOrigPos = mHops.transform.position;
			mHopsOrigEuler = mHops.transform.eulerAngles;		
		}
		
		// mHops persists across rounds, so its original transform is captured only once, while it
		// moves to the new marker every round.
		mHops.transform.position = mTargetMarker.transform.position;
		mHops.transform.eulerAngles = mTargetMarker.transform.eulerAngles;
		
		mGameActive = true;
		
		// Reactivate avatar movements
		AvAvatar.pState = AvAvatarState.IDLE;	
		// The first hint plays at once; its sound event then arms the hint timer.
		PlayHint();		
	}
	
	private int GetHideLocation()
	{
		// On the first call a fixed _HideLocation overrides _InSequence; on later calls
		// _InSequence comes first and continues from mLastLoc.
		int returnValue = 1;
		
		if (mLastLoc == -1) {
			if (_HideLocation != -1)
				returnValue = _HideLocation;
			else if (_InSequence)
				returnValue = 1;
			else {
				returnValue = mLastLoc;
				while (returnValue == mLastLoc)
					returnValue = UnityEngine.Random.Range(1, 18 + 1);	
			}
		}
		else
		{
			if (_InSequence)
				returnValue = mLastLoc + 1;
			else if (_HideLocation != -1)
				returnValue = _HideLocation;
			else {
				returnValue = mLastLoc;
				// Later random picks always differ from the last one, e.g. after 5 the loop
				// redraws until the result is not 5.
				while (returnValue == mLastLoc)
					returnValue = UnityEngine.Random.Range(1, 18 + 1);	
			}
			
			// This wrap applies only after the first call: 18 in sequence becomes 19 and then 1,
			// and a fixed location above 18 also becomes 1.
			if (returnValue > 18)
				returnValue = 1;
		}
		
		mLastLoc = returnValue;
		
		return returnValue;
	}

	private void PlayHint()
	{
		// Stops any pending countdown, so a HelpBtn press doesn't also let the timer fire; the
		// clip's sound event restarts it.
		mHintTimerActive = false;
		
		string[] hintSplit = mHintList[mHintNum].Split('/');

		SnChannel.Play(mAssets.Load(hintSplit[1]) as AudioClip, "VO_Pool", true, gameObject);
		++mHintNum;
		// Hints cycle in order: with three hints the indices go 0, 1, 2, 0.
		if (mHintNum >= mHintList.Length)
			mHintNum = 0;
	}
	
	private void FoundHops()
	{
		mGameActive = false;
		mHintTimerActive = false;
		
		// Children are hidden but the root stays active, so ActivateGroup can still find it by
		// name next round.
		mHideGroup.SetActiveRecursively(false);
		mHideGroup.active = true;
		
		// Clearing the list makes IsHintVo return false, so late hint sound events no longer
		// restart the timer.
		mHintList = null;

		StarSign starSign = (StarSign)_StarSign.GetComponent(typeof(StarSign));
		starSign.AddStar();
		// check if this task has been completed.
		TaskManager.CheckForTaskCompletion("NPCGame", "NPCs.unity3d/PfHopsK", 0);
		
		AvAvatar.pState = AvAvatarState.WAIT;
		
		EngagementMgr.pEngagementMgr.StartEngagement(mHops.GetComponent(typeof(NPCAvatar)) as NPCAvatar, EngagementMode.CUSTOM_INTRO_VO, mAssets.Load("DlgHopsKHideWin") as AudioClip, gameObject);
	}
		
	public void ExitHopsHide()
	{		
		// Stopping the voice pool first prevents further hint playback events during teardown.
		SnChannel.StopPool("VO_Pool");
			
		mHintTimerActive = false;
		mGameActive = false;
		
		if (mHideGroup != null)
		{
			mHideGroup.SetActiveRecursively(false);
			mHideGroup.active = true;
							
			// unload last group's level in Update() because we are still using it here
			Destroy(mHideGroup);
			// The unload runs in the next Update, because the group's level is still in use during
			// this call.
			mDestroyLastGroup = true;
		}
		else
		{
			// Reactivate avatar movements
			ObClickable.pGlobalActive = true;
			AvAvatar.pToolbar.active = true;				
			AvAvatar.SetPosition(GameObject.Find("PfMarker_HopsHideAvatar").transform);		
			AvAvatar.pState = AvAvatarState.IDLE;
			
			gameObject.active = false;
			
			TaskManager.GiveTaskReward();
		}
		
		if (mHopsCreated)
			Destroy(mHops);
		else if (mHops != null) {
			mHops.transform.position = mHopsOrigPos;
			mHops.transform.eulerAngles = mHopsOrigEuler;	
		}
		
		mToolbar.SetVisibility(false);
		mToolbar.Disable();
		mConfirmDB.SetVisibility(false);
	}
	
	public void ProcessClicked(UiItem item)
	{
		string name = item.GetName();
		
		if (name == "HelpBtn") {
			PlayHint();
		}
		if (name == "BackBtn") {
			// Marking the click as handled and resetting the axes keeps the back press from also
			// moving the avatar.
			UiInterface.MarkInputProcessed();
			Input.ResetInputAxes();	
			ExitHopsHide();
		}		
	}
	
	public void ProcessMouseDown(UiItem item)
	{
		if (item.GetName() == "TurnLtBtn")
			AvAvatar.pObject.SendMessage("OnRotate", -1.0, SendMessageOptions.DontRequireReceiver);
		else if (item.GetName() == "TurnRtBtn")
			AvAvatar.pObject.SendMessage("OnRotate", 1.0, SendMessageOptions.DontRequireReceiver);
	}	
	
	public void OnSnEvent(SnEvent sndEvent)
	{
		// Both ENTER and EXIT set the timer, so the countdown restarts when a hint clip ends: with
		// tfTime 30, the next hint comes 30 seconds after the previous one finishes.
		if (sndEvent.mType == SnEventType.ENTER || sndEvent.mType == SnEventType.EXIT) {
			
			if (IsHintVo(sndEvent.mClip)) {				
				mHintTimer = mHintTime;
				mHintTimerActive = true;
			}
		}
	}
	
	public void OnEndEngagement(GameObject npc)
	{
		// Deactivate avatar movements and other game buttons
		ObClickable.pGlobalActive = false;
		AvAvatar.pToolbar.active = false;
		
		// Reopens the confirm dialog after the win engagement, so the player can start another
		// round.
		ShowConfimDB();
	}
	
	// Is clip part of the hint list of VOs
	private bool IsHintVo(AudioClip item)
	{
		if (mHintList == null)
			return false;
		
		for (int i = 0; i < mHintList.Length; i++) {
		
			string[] hintSplit = mHintList[i].Split('/');
			// Compares the second '/' part of each entry with the clip's asset name.
			if (hintSplit[1] == item.name)
				return true;
		}
		
		return false;
	}
}
