/*
 * Runs one conversation at a time between the player and an NPC. StartEngagement hides the player
 * avatar and toolbar and points the avatar camera at the NPC. SetupData then gathers greeting,
 * offer, hint, quest-step and completion voice clips from TaskManager and the global listing, and
 * PlayOpeningDlg picks the first line. After that, sound callbacks drive the talk: OnSnEvent
 * matches each finished clip against the stored clips to chain a three-part offer or hint, hand
 * out items, complete tasks or end the talk, while Update watches the NPC animation and lets a
 * click or Space stop a line. EndEngagement restores the avatar, toolbar and camera and calls
 * Init, whose mMode of NONE is what lets the next StartEngagement through.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EngagementMgr: MonoBehaviour
{
	/// <summary>
	/// Used only to build the missing-clip error message in GetRandomNPCSpeech; the clips
	/// themselves are fetched through NPCManager.
	/// </summary>
	private const string mGenBundlePath = "RS_DATA/NPCGenDialog.unity3d";

	/// <summary>
	/// Key of the per-NPC speech block in CoGlobalListing; the array keys below name clip lists
	/// inside that block.
	/// </summary>
	private const string tsSpeechBlockKey = "tsSpeechBlock";
	private const string tsDlgGreetingArrayKey = "tsDlgGreeting";
	private const string tsDlgBDayArrayKey = "tsDlgBDay";
	private const string tsDlgGradArrayKey = "tsDlgGrad";
	private const string tsDlgKioskMasteryGreetArrayKey = "tsDlgKioskMasteryGreet";
	private const string tsDlgGenericHelpArrayKey = "tsDlgGenericHelp";
	private const string tsDlgThankYouArrayKey = "tsDlgThankYou";
	private const string tsDlgRefuseArrayKey = "tsDlgRefuse";
	private const string tsDlgMaintainArrayKey = "tsDlgMaintain";
	private const string tsNPCGamesKey = "tsNPCGames";    
	private const string tfLocMarkerKey = "tfLocMarker";    
	private const string tsNPCGamesMappingArrayKey = "tsNPCDataMapping";   
	private const string tfGameTypeKey = "tfGameType"; 
	private const string tfMarkerDataKey = "tfMarkerData";   
	private const string tfTableDataKey = "tfTableData";  
	private const string tfWorldLevelKey = "tfWorldLevel"; 
    private const string tfTableWorldLevelKey = "tfTableWorldLevel";
    private const string tfGameDetailsDlgKey = "tfDetailsDialogNsName";
    private const string tfGameDetailsPicStringKey = "tsNPCGamesDataPicString";

	private const string tfCatchGameTypeKey = "tfCatchGameType";

    public static string mStartEngagement = "";

    /// <summary>
    /// Set in Start, so pEngagementMgr is null until this component has started.
    /// </summary>
    static public EngagementMgr mEngagementMgr;
    public static EngagementMgr pEngagementMgr {get {return mEngagementMgr;}}
	/// <summary>
	/// Channel of the most recent PlayNpcVO call; Update and the mouth-animation check read what it
	/// is playing.
	/// </summary>
	private SnIChannel mVOChannel = null;

	/// <summary>
	/// NONE means idle; StartEngagement refuses to start while it holds anything else, and Init
	/// puts it back to NONE.
	/// </summary>
	private EngagementMode mMode;
	public EngagementMode mStartMode = EngagementMode.NONE;
	public NPCAvatar mNPC_Obj = null;
	private bool mbFirstSetupDone = false;

	/// <summary>
	/// Set from PlayNpcVO's argument and reset to true by EndNpcVO; Update only lets a click or
	/// Space stop the voice while this is true.
	/// </summary>
	bool mbDlgInterruptable = true; 
	/// <summary>
	/// Task whose offer dialog was picked; EndDlgOffer stamps it with the NPC name and EndDlgHint
	/// activates only this task when it is also the hint task.
	/// </summary>
	Task mOfferTask = null;
	HintData mHintData = new HintData();
	/// <summary>
	/// Up to three offer clips, played in order 0, 1, 2; OnSnEvent moves to the next slot only when
	/// a clip completes, and a null slot ends the chain.
	/// </summary>
	AudioClip[] mDlgOfferID = null;
	bool mbAutoHint = false;
	bool mbNpcIsObjectOfDeliveryTask = false;
	bool mbHaveAllObjects = false;
	public string mCurrentNPCAnim = null;
	/// <summary>
	/// Used as a flag: StartGiftProc sets 1 and HandleTaskCompletion resets 0; while it is above
	/// zero, the end of a thank-you or conclusion line triggers HandleTaskCompletion.
	/// </summary>
	public int mbCompletedDeliveryTask = 0;
	/// <summary>
	/// Set to 1 in SetupData when a Meet task for this NPC completes; it steers PlayOpeningDlg and
	/// the end of the intro line toward completion.
	/// </summary>
	int mbCompletedMeetTask = 0;
	/// <summary>
	/// One-shot skip: the next StartEngagement clears it and returns before touching avatar or
	/// camera, so nothing needs restoring.
	/// </summary>
	public bool mbAbortEngagementForStepReward = false;
	AudioClip mDlgGreetingID = null;
	public AudioClip mDlgThankYouID = null;
	public AudioClip mDlgRefuseID = null;
	public AudioClip mIntroNpcVO = null;
	public AudioClip mConclusionNpcVO = null;
	/// <summary>
	/// Set when PlayNpcVO is called with bOther true; the greeting handler in OnSnEvent compares it
	/// with mDlgGreetingID to tell a first greeting from its follow-up line.
	/// </summary>
	AudioClip mOtherNpcVO = null;
	/// <summary>
	/// Item handed to the player at the end of an offer or intro; while it is set, EndDlgHint keeps
	/// the talk open and opens the backpack instead of ending.
	/// </summary>
	string mItemToPlayerID = null;
	int mNumItemToPlayerID = 0;

	private GameObject mMessageObject = null;
	/// <summary>
	/// Camera values saved by StartEngagement and put back by RestoreCamera; they only hold meaning
	/// after a start that got past its early returns.
	/// </summary>
	private Vector3 mOldOffset;
	private float mOldFocusHeight;

    public EngagementMode GetMode()
	{
		return (mMode);
	}

	/// <summary>
	/// Registers the singleton and leaves the manager idle.
	/// </summary>
	void Start()
	{
		mEngagementMgr = this;
		Init();
	}

	/// <summary>
	/// Clears per-engagement state back to idle; offer, hint and item data are left alone here
	/// because SetupData resets them at the next start.
	/// </summary>
	public void Init()
	{
		mMessageObject = null;
		mNPC_Obj = null;
		mMode = EngagementMode.NONE;
		mbCompletedDeliveryTask = 0;
		mDlgGreetingID = null;
		mDlgThankYouID = null;
		mDlgRefuseID = null;
		mbDlgInterruptable = true;
		mbFirstSetupDone = false;
		mbAbortEngagementForStepReward = false;
	}
	
   /// <summary>
   /// The message object later receives OnEndEngagement with the NPC GameObject when the talk ends.
   /// </summary>
   public void StartEngagement(NPCAvatar npcObj, EngagementMode startMode, AudioClip customIntroVO, GameObject messageObject)
	{
		mMessageObject = messageObject;
		StartEngagement(npcObj, startMode, customIntroVO);
	}

    public void StartEngagement(NPCAvatar npcObj, EngagementMode startMode, AudioClip customIntroVO = null)
	{
		// Only one engagement may run; a second call while mMode is not NONE is ignored, not
		// queued.
		if (mMode !=  EngagementMode.NONE)
		{
			Debug.LogWarning("Engagement called but cuurently another engagement is running");	
			return;
		}

		Debug.Log("Engagement called with NPC = " + npcObj.GetName() + " start mode = " + startMode);
		// Input.ResetInputAxes clears Unity's button state for this frame, so the click that
		// opened the talk is not seen again as a skip.
		UiInterface.MarkInputProcessed();
		Input.ResetInputAxes();
		mStartMode = startMode;
		
		UiCursorManager.SetDefaultCursor();
		mNPC_Obj = npcObj;
		if (mNPC_Obj == null)
		{
			mMode =  EngagementMode.NONE;
			return;
		}
		
		// Checked before SetupAvatar, so an aborted start leaves avatar, toolbar and camera
		// untouched.
		if (mbAbortEngagementForStepReward)
		{
			mbAbortEngagementForStepReward = false;
			mMode = EngagementMode.NONE;
			return;
		}
		
		SetupAvatar();

 		// Retargets the avatar camera to the NPC, saving the old offset and focus height for
 		// RestoreCamera; focus height is fixed at 1.0 while talking.
 		CaAvatarCam camera = (CaAvatarCam)AvAvatar.pAvatarCam.GetComponent(typeof(CaAvatarCam));
		camera._Avatar = npcObj.transform;
		mOldOffset = camera._Offset;
		camera._Offset = npcObj._EngageOffset;
		mOldFocusHeight = camera._FocusHeight;
		camera._FocusHeight = 1.0f;

		PsPet.SetFollowAvatar(false);

		mIntroNpcVO = null;
		// The custom clip is used only in CUSTOM_INTRO_VO mode; SetupData may still replace
		// mIntroNpcVO when a Meet task completes.
		if (startMode == EngagementMode.CUSTOM_INTRO_VO)
		{
			mIntroNpcVO = customIntroVO;
		}
		// The mode must be set before SetupData, because PlayOpeningDlg at its end switches on
		// mMode.
		mMode = mStartMode;
		
		SetupData();
	}

	/// <summary>
	/// Order matters here: state is cleared, delivery targeting is found, default dialogs load, and
	/// with an active quest the task offer, hint and quest-step offer load in that order, so the
	/// quest step can override slot 0. Completed Meet and Delivery tasks are then processed, and
	/// their results can clear offer slot 0 before PlayOpeningDlg picks the opening line.
	/// </summary>
	public void SetupData()
	{
		mOfferTask = null;
		mDlgOfferID = new AudioClip[3];
		for (int i = 0; i < 3; ++i)
		{
			mDlgOfferID[i] = null;			
		}
		mHintData.Init();
		mbAutoHint = false;
		mItemToPlayerID = null;
		mNumItemToPlayerID = 0;
		mConclusionNpcVO = null;
		mOtherNpcVO = null;
		mbNpcIsObjectOfDeliveryTask = false;
		mbHaveAllObjects = false;
		mCurrentNPCAnim = null;
		mbCompletedDeliveryTask = 0;
		mbCompletedMeetTask = 0;
		
		// Two-stage filter: all Delivery tasks, then those whose objective NPC is this one; a
		// non-null result marks the NPC as a delivery target.
		List<TaskFilterData> dataListStep1 =  TaskManager.pInstance.FilterTaskList<string>(TaskManager.pInstance.pTaskList, null, "tfTaskType", "Delivery");
		
		List<TaskFilterData> dataList = null;
		if (dataListStep1 != null)
		{	
			dataList =  TaskManager.pInstance.FilterTaskList<string>(dataListStep1, "tsObjective", "tfObjectiveNPC", mNPC_Obj.GetName());
	
			if (dataList != null)
			{
				mbNpcIsObjectOfDeliveryTask = true;
			}
		}

		GetDefaultDialogs();
		if (TaskManager.pInstance.IsQuestActive())
		{
			GetTaskOfferDialogs();
			GetTaskHintDialogs();
			GetQuestStepOfferDialogs();
		}

		// A completed Meet task supplies the item to give, looked up in its tsNPC records by NPC
		// name, and replaces the intro clip with the task's objective voice, even when that voice
		// is null.
		Task task = TaskManager.CheckForTaskCompletion("Meet", mNPC_Obj.GetName(), string.Empty, string.Empty);
		if (task != null)
		{
			Debug.Log("@@@@ Meet NPC task completed for NPC " + mNPC_Obj.GetName());
			
			UtData data = task.mTaskRecord.GetValue<UtData>("tsNPC");
			if (data != null)
			{
				int recIdx = data.FindRecord<string>(null, 0, "tfObjectNsName", mNPC_Obj.GetName());
				if ( recIdx != -1)
				{
					mItemToPlayerID = (data.GetValue<string>(null, "tfToPlayerItem", recIdx));
				}
			}
			mIntroNpcVO = task.mObjectiveNpcVO;
			mbCompletedMeetTask = 1;
		}
		
		// Auto hint needs a hint task with hints active, a hint id other than -1 and the autoplay
		// flag.
		if (mHintData.mTask != null && mHintData.mTask.mbHintsActive && mHintData.mHintID != -1 && mHintData.mbAutoPlay)
		{
			mbAutoHint = true;
		}

		if (mbNpcIsObjectOfDeliveryTask && dataList != null)
		{
			// Every delivery entry's item must be in the inventory; one null or missing item
			// clears the flag. allHintsActive stays true only if every such task has hints active.
			mbHaveAllObjects = true;
			bool allHintsActive = true;
			foreach(TaskFilterData data in dataList)
			{
				string objectName = data.mSubData.GetValue<string>(null, "tfObjectiveItem", 0);
				if (objectName == null || InventoryData.FindItem(objectName) < 0)
				{
					mbHaveAllObjects = false;
				}
				if (data.mTask.mbHintsActive == false)
				{
					allHintsActive = false;
				}
			}
			if (mbHaveAllObjects)
			{
				// With all items held, each delivery task is completed and its item removed, and
				// the last non-null objective voice becomes the conclusion line; the inventory is
				// saved once after the loop.
				foreach(TaskFilterData data in dataList)
				{
					string objectName = data.mSubData.GetValue<string>(null, "tfObjectiveItem", 0);
					Task giveTask = TaskManager.CheckForTaskCompletion("Delivery", objectName, mNPC_Obj.GetName());
					InventoryData.RemoveItem(objectName);
					if (giveTask.mObjectiveNpcVO != null)
					{
						mConclusionNpcVO = giveTask.mObjectiveNpcVO;
					}
				}
				InventoryData.Save();
				if (allHintsActive == true)
				{
					if (mDlgOfferID[0] != null)
					{
						Debug.Log("@@@@@@ Clearing offer dlg " + mDlgOfferID[0].name);
					}
					// Clearing slot 0 lets PlayOpeningDlg take the gift branch, which requires
					// mDlgOfferID[0] to be null.
					mDlgOfferID[0] = null;
				}
			}
		}

		// A completed Meet task suppresses the offer and the auto hint, so PlayOpeningDlg falls
		// through to the intro or the completion branch.
		if (mbCompletedMeetTask > 0)
		{
			if (mDlgOfferID[0] != null)
			{
				Debug.Log("@@@@@@ Clearing offer dlg " + mDlgOfferID[0].name);
			}
			mDlgOfferID[0] = null;
			mbAutoHint = false;
		}
		
		PlayOpeningDlg();
		mbFirstSetupDone = true;
	}

	/// <summary>
	/// Picks one random clip each from the NPC's thank-you, refuse and greeting lists; any of them
	/// is null when its list is empty or its clip is missing.
	/// </summary>
	public void GetDefaultDialogs()
	{
		Debug.Log("NPC is " + mNPC_Obj.GetName());

		UtData npcSpeechBlockData = CoGlobalListing.GetValueByObjectNsName<UtData>(tsSpeechBlockKey, mNPC_Obj.GetName());
		
		// Get Thank You dlg.
		mDlgThankYouID = GetRandomNPCSpeech(npcSpeechBlockData, tsDlgThankYouArrayKey, null);
		mDlgRefuseID = GetRandomNPCSpeech(npcSpeechBlockData, tsDlgRefuseArrayKey, null);
		mDlgGreetingID = GetRandomNPCSpeech(npcSpeechBlockData, tsDlgGreetingArrayKey, null);
	}

	/// <summary>
	/// Collects this NPC's tsNPCSetup entries, drops those without a first dialog name, picks one
	/// at random and loads up to three of its offer clips. For entries whose task has hints
	/// inactive, mItemToPlayerID takes that entry's item, so the last such entry wins, even one
	/// removed for lacking a dialog.
	/// </summary>
	public void GetTaskOfferDialogs()
	{
		for (int i = 0; i < 3; ++i)
		{
			mDlgOfferID[i] = null;
		}
		
		UtData recData = null;
		int recIdx = -1;
		
		// Get Task offer dlg.
		List<TaskFilterData> dataList = TaskManager.pInstance.FilterTaskList<string>("tsNPCSetup", "tfObjectNsName", mNPC_Obj.GetName());
		if (dataList != null)
		{
			Debug.Log("@@ NPC " + mNPC_Obj.GetName() + " task list has " + dataList.Count + " items");
			// Iterating a copy lets entries be removed from dataList inside the loop.
			foreach(TaskFilterData d in dataList.ToArray())
				{
					if (d.mTask.mbHintsActive == false)
					{
						mItemToPlayerID = d.mSubData.GetValue<string>(null, "tfToPlayerItem", d.mRecordIdx);
					}
					string tsDialogNsName = d.mSubData.GetValue<string>(null, TaskManager.tfDialogNsNameArrayKey[0], d.mRecordIdx);
					if (tsDialogNsName == null || tsDialogNsName.Length == 0)
					{
						dataList.Remove(d);
					}
				}
			if (dataList.Count > 0)
			{
				// Random.Range with ints excludes the upper bound: with 3 entries the index is 0,
				// 1 or 2.
				int rndD = UnityEngine.Random.Range(0, dataList.Count);
				mOfferTask = dataList[rndD].mTask;
				recData = dataList[rndD].mSubData;
				recIdx = dataList[rndD].mRecordIdx;
			}
			
			// recIdx stays -1 when every entry lacked a dialog name, leaving all three slots null.
			if (recIdx != -1)
			{
				for (int i = 0; i < 3; ++i)
				{
					string tsDlgOfferNsName = recData.GetValue<string>(null, TaskManager.tfDialogNsNameArrayKey[i], recIdx);
					if (tsDlgOfferNsName != null)
					{
						Debug.Log("@ Offer Dlg " + i + " = " + tsDlgOfferNsName);
						mDlgOfferID[i] = TaskManager.pInstance.GetQuestDialog(tsDlgOfferNsName);
						if (mDlgOfferID[i] == null)
						{
							Debug.LogError("Missing sound resource for Offer Dlg" + tsDlgOfferNsName);
						}
					}
					else
					{
						mDlgOfferID[i] = null;
					}
				}
			}
		}
		else
		{
			Debug.Log("@@ NPC " + mNPC_Obj.GetName() + " task list no items");
		}
	}
	
	/// <summary>
	/// Only the first task in the list is searched for a tsNPC record naming this NPC. The hint
	/// counts only if its first clip loads; then the task, hint id, question text (default "Help")
	/// and autoplay flag are recorded.
	/// </summary>
	void GetTaskHintDialogs()
	{
		mHintData.Init();
	
		UtData recData = null;
		int recIdx = -1;
		
		// Get Task Hint Dlg
		if (TaskManager.pInstance.pTaskList.Count > 0)
		{
			Task task = TaskManager.pInstance.pTaskList.First.Value;
			recData = task.mTaskRecord.GetValue<UtData>("tsNPC");
			recIdx = 0;
			if (recData != null)
			{
				recIdx = recData.FindRecord<string>(null, recIdx, "tfObjectNsName", mNPC_Obj.GetName());
				if (recIdx != -1)
				{
					for (int i = 0; i < 3; ++i)
					{
						string tsDlgOfferNsName = recData.GetValue<string>(null, TaskManager.tfDialogNsNameArrayKey[i], recIdx);
						mHintData.mDlg[i] = (tsDlgOfferNsName != null)? TaskManager.pInstance.GetQuestDialog(tsDlgOfferNsName): null;
					}
					if (mHintData.mDlg[0] != null)
					{
						mHintData.mTask = task;
						mHintData.mHintID = recData.GetValue<int>(null, "tfHintID", recIdx);
						// -1 is mapped to 0 so a found hint still passes the hint-id check in
						// SetupData, which rejects -1.
						if (mHintData.mHintID == -1)
						{
							mHintData.mHintID = 0;
						}
						string tsHintStr = recData.GetValue<string>(null, "tfQuestionTXT", recIdx);
						mHintData.mQuestionStr = (tsHintStr != null && tsHintStr.Length > 0)? tsHintStr: "Help";
						uint autoPlay = recData.GetValue<uint>(null, "tfAutoPlayHint", recIdx);
						mHintData.mbAutoPlay = (autoPlay != 0)? true: false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reads the current quest step's NPC setup; if this NPC has a dialog name, that clip becomes
	/// offer slot 0, while slots 1 and 2 keep what GetTaskOfferDialogs set.
	/// </summary>
	void GetQuestStepOfferDialogs()
	{
		// Get the dlg data for the NPC
		UtData QStepdata = TaskManager.pInstance.pQuestDataRec.GetValue<UtData>("tsQuestStep");
		if (QStepdata != null)
		{
			UtData NPCdata = QStepdata.GetValue<UtData>(null, "tsQNPCSetup", TaskManager.pInstance.pCurrQuestStep);
			if (NPCdata != null)
			{
				int recCount = NPCdata.GetRecordCount(null);
				int NPCRecord = NPCdata.FindRecord<string>(null, 0, "tfObjectNsName", mNPC_Obj.GetName());
				// FindRecord returns -1 when nothing matches; that and any index at or past the
				// record count are rejected.
				if (NPCRecord != -1 && NPCRecord < recCount)
				{
					string tsDlgOfferNsName = NPCdata.GetValue<string>(null, "tfDialogNsName", NPCRecord);
					if (tsDlgOfferNsName != null)
					{
						Debug.Log("@ QuestStep Offer Dlg = " + tsDlgOfferNsName);
						
						mDlgOfferID[0] = TaskManager.pInstance.GetQuestDialog(tsDlgOfferNsName);
						if (mDlgOfferID[0] == null)
						{
							Debug.LogError("Mising sound resource for QuestStep Offer Dlg" + tsDlgOfferNsName);
						}
	
						mOfferTask = null;	// prevent one being hung separately
						mHintData.Init();
					}
				}
			}
		}
	}

	/// <summary>
	/// Tells the avatar it is deactivating, then hides it, disables the toolbar and turns off
	/// global clicking, so world objects cannot be clicked during the talk.
	/// </summary>
	public void SetupAvatar()
	{
		AvAvatar.pObject.SendMessage("OnActivate", false, SendMessageOptions.DontRequireReceiver);
		AvAvatar.pObject.SetActiveRecursively(false);
		
		if (AvAvatar.pToolbar != null)
		{
			UiToolbar toolbar = (UiToolbar)AvAvatar.pToolbar.GetComponent(typeof(UiToolbar));
			toolbar.enabled = false;
		}

		ObClickable.pGlobalActive = false;	
	}

	/// <summary>
	/// Puts the avatar at the NPC's engagement spot, dropped to ground height, turns it to face the
	/// NPC, reactivates it in idle standing state and lets the pet follow again.
	/// </summary>
	public void RestoreAvatar()
	{
		Vector3 pos = mNPC_Obj.GetEngagementPos();
		pos.y = UtUtilities.GetGroundHeight(pos, 100.0f);
		AvAvatar.pObject.transform.position = pos;
		pos = mNPC_Obj.transform.position;
		// Matching the avatar's height keeps LookAt a turn about the vertical axis with no tilt.
		pos.y = AvAvatar.pObject.transform.position.y;
		AvAvatar.pObject.transform.LookAt(pos);
		AvAvatar.pObject.SetActiveRecursively(true);
		AvAvatar.pState = AvAvatarState.IDLE;
		AvAvatar.pSubState = AvAvatarSubState.STANDING;
		AvAvatar.pObject.SendMessage("OnActivate", true, SendMessageOptions.DontRequireReceiver);

		PsPet.SetFollowAvatar(true);
	}

	public void RestoreToolbar()
	{
		if (AvAvatar.pToolbar != null)
		{
			UiToolbar toolbar = (UiToolbar)AvAvatar.pToolbar.GetComponent(typeof(UiToolbar));
			toolbar.enabled = true;
		}

		AvAvatar.SetUIActive(true);
	}

	/// <summary>
	/// Returns the camera to the player avatar with the values saved in StartEngagement.
	/// </summary>
	public void RestoreCamera()
	{
 		CaAvatarCam camera = (CaAvatarCam)AvAvatar.pAvatarCam.GetComponent(typeof(CaAvatarCam));
		camera._Avatar = AvAvatar.pObject.transform;
		camera._FocusHeight = mOldFocusHeight;
		camera._Offset = mOldOffset;
	}

	/// <summary>
	/// Restores avatar, toolbar and camera, then notifies the message object; Init runs last, so
	/// the mode becomes NONE and the message object is dropped only after the notice is sent.
	/// </summary>
	public void EndEngagement()
	{
		Debug.Log("EngagementMgr.EndEngagement()");

		RestoreAvatar();
		RestoreToolbar();
		RestoreCamera();

		if (mMessageObject != null)
		{
			GameObject npc = null;
			// A destroyed or missing NPC is sent as null.
			if (mNPC_Obj) npc = mNPC_Obj.gameObject;
			mMessageObject.SendMessage("OnEndEngagement", npc, SendMessageOptions.DontRequireReceiver);
		}

		Init();
	}

	/// <summary>
	/// Per-frame watcher, active only past STARTING. When the tracked NPC animation has finished,
	/// it keeps the mouth moving if a thank-you, refuse or conclusion line is still playing.
	/// Otherwise it ends the VO and, if a delivery was completed, hands out the reward.
	/// </summary>
	void Update()
	{
		if (mMode > EngagementMode.STARTING)
		{
			string currAnim = mNPC_Obj.GetCurrentAnimation();

			// Clearing mCurrentNPCAnim makes this branch run once per tracked animation.
			if (currAnim == mCurrentNPCAnim && (!mNPC_Obj.IsAnimationPlaying(currAnim)))
			{
				mCurrentNPCAnim = null;
				AudioClip playingClip = GetPlayingClip(mVOChannel);
				// don't restore voice off if we are playing a Thank You or ConclusionVO
				if (playingClip != null && (playingClip == mConclusionNpcVO || playingClip == mDlgThankYouID || playingClip == mDlgRefuseID))
				{
					mNPC_Obj.PlayMouthAnim();
				}
				else
				{
					EndNpcVO(default(SnEventType));
					if (mbCompletedDeliveryTask > 0)
					{
						HandleTaskCompletion();
					}
				}
			}

			// OnSnEvent treats CHANNEL_ACTION_STOP as a skip: offer and hint chains end instead of
			// advancing to their next clip.
			if (mbDlgInterruptable && GetPlayingClip(mVOChannel) != null)
			{
				if ((Input.GetMouseButtonUp(0) && UiInterface.mClickProcessedFrame != Time.frameCount) || Input.GetKeyUp(KeyCode.Space))
				{
					mVOChannel.Stop();
				}
			}
		}
	}

	/// <summary>
	/// For NORMAL, a delivery target with no offer comes first. After that the order is intro,
	/// offer, auto hint, completed Meet, greeting, and otherwise an immediate end. Example: a
	/// delivery target holding all items, without auto hint, plays its greeting as an other-line,
	/// drops the greeting, then StartGiftProc starts the gift line. Modes other than NORMAL and
	/// CUSTOM_INTRO_VO play nothing.
	/// </summary>
	private void PlayOpeningDlg()
	{
		switch (mMode)
		{
		case EngagementMode.NORMAL:
			if (mbNpcIsObjectOfDeliveryTask && mDlgOfferID[0] == null)
			{
				if (mbAutoHint)
				{
					PlayHint();
				}
				else if (mDlgGreetingID != null)
				{
					PlayNpcVO(mDlgGreetingID, true, true);
					if (mbHaveAllObjects)
					{
						mDlgGreetingID = null;
					}
				}
				else if (!mbHaveAllObjects)
				{
					// With no hint, no greeting and items still missing, there is nothing to say,
					// so the talk ends at once.
					EndEngagement();
				}
				// The gift starts whenever all items are held, even right after a hint or greeting
				// was started.
				if (mbHaveAllObjects)
				{
					StartGiftProc();
				}
			}
			else if (mIntroNpcVO != null)
			{
				PlayNpcVO(mIntroNpcVO, true, false);
			}
			else if (mDlgOfferID[0] != null)
			{
				PlayNpcVO(mDlgOfferID[0], true, false);
			}
			else if (mbAutoHint)
			{
				PlayHint();
			}

			else if (mbCompletedMeetTask > 0)
			{
				HandleTaskCompletion();
			}
			else if (mDlgGreetingID != null)
			{
				PlayNpcVO(mDlgGreetingID, true, false);
			}
			else
			{
				EndEngagement();
			}			
			break;
		case EngagementMode.CUSTOM_INTRO_VO:
			PlayNpcVO(mIntroNpcVO, true, false);			
			break;
		}
	}

	/// <summary>
	/// Acts only on STOP and COMPLETE events and matches the clip by reference in a fixed order, so
	/// a clip stored in two roles is handled by the first match. Every event is forwarded to
	/// TaskManager at the end, whatever its type.
	/// </summary>
	private void OnSnEvent(SnEvent snEvent)
	{
		Debug.Log("****Sound callback Event =" + snEvent.mType + " name = " + snEvent.mClip.name);

		if (snEvent.mType == SnEventType.CHANNEL_ACTION_STOP ||  snEvent.mType == SnEventType.CHANNEL_ACTION_COMPLETE)
		{	
			if (snEvent.mClip == mDlgGreetingID)
			{
				EndNpcVO(snEvent.mType);
				// A greeting gets at most one follow-up. The opening greeting leaves mOtherNpcVO
				// different, so a help line (with an active quest) or a maintain line is played
				// with bOther true. That makes mOtherNpcVO equal the new mDlgGreetingID, so when
				// it ends the else branch ends the talk.
				if (TaskManager.pInstance.IsQuestActive() && mOtherNpcVO != mDlgGreetingID)
				{
					UtData npcSpeechBlockData = CoGlobalListing.GetValueByObjectNsName<UtData>(tsSpeechBlockKey, mNPC_Obj.GetName());
					mDlgGreetingID = GetRandomNPCSpeech(npcSpeechBlockData, tsDlgGenericHelpArrayKey, null);
					if (mDlgGreetingID != null)
					{
						PlayNpcVO(mDlgGreetingID, true, true);
					}
					else
					{
						EndEngagement();
					}
				}
				else if (mOtherNpcVO != mDlgGreetingID)
				{
					// This one NPC name gets a fixed general dialog instead of a random maintain
					// line.
					if(mNPC_Obj.GetName() == "Frank")
					{
						mDlgGreetingID = NPCManager.GetNPCGeneralDialog("DlgFranPSEndGame2");
					}
					else
					{
						UtData npcSpeechBlockData = CoGlobalListing.GetValueByObjectNsName<UtData>(tsSpeechBlockKey, mNPC_Obj.GetName());
						mDlgGreetingID = GetRandomNPCSpeech(npcSpeechBlockData, tsDlgMaintainArrayKey, null);
					}
					if (mDlgGreetingID != null)
					{
						PlayNpcVO(mDlgGreetingID, true, true);
					}
					else
					{
						EndEngagement();
					}
				}
				else
				{
					EndEngagement();
				}
			}
			else if (snEvent.mClip == mDlgOfferID[0])
			{
				// Example with slots [A, B, null]: A completes, so B plays; B completes and slot 2
				// is null, so EndDlgOffer runs. Stopping A jumps straight to EndDlgOffer.
				if (mDlgOfferID[1] != null && snEvent.mType == SnEventType.CHANNEL_ACTION_COMPLETE)
				{
					PlayNpcVO(mDlgOfferID[1], true, false);
				}
				else
				{
					EndDlgOffer(snEvent.mType);
				}
			}
			else if (snEvent.mClip == mDlgOfferID[1])
			{
				if (mDlgOfferID[2] != null && snEvent.mType == SnEventType.CHANNEL_ACTION_COMPLETE)
				{
					PlayNpcVO(mDlgOfferID[2], true, false);
				}
				else
				{
					EndDlgOffer(snEvent.mType);
				}
			}
			else if (snEvent.mClip == mDlgOfferID[2])
			{
				EndDlgOffer(snEvent.mType);
			}
			else if (snEvent.mClip == mHintData.mDlg[0])
			{
				// Hint clips chain the same way as offer clips but finish through EndDlgHint.
				if (mHintData.mDlg[1] != null && snEvent.mType == SnEventType.CHANNEL_ACTION_COMPLETE)
				{
					PlayNpcVO(mHintData.mDlg[1], true, false);
				}
				else
				{
					EndDlgHint(snEvent.mType);
				}
			}
			else if (snEvent.mClip == mHintData.mDlg[1])
			{
				if (mHintData.mDlg[2] != null && snEvent.mType == SnEventType.CHANNEL_ACTION_COMPLETE)
				{
					PlayNpcVO(mHintData.mDlg[2], true, false);
				}
				else
				{
					EndDlgHint(snEvent.mType);
				}
			}
			else if (snEvent.mClip == mHintData.mDlg[2])
			{
				EndDlgHint(snEvent.mType);
			}
			else if (snEvent.mClip == mIntroNpcVO)
			{
				// Cleared first so the same clip cannot match here again. After a completed Meet
				// task or the quest step's end dialog, the pending item is given, which leaves the
				// talk open, or else the task is completed.
				mIntroNpcVO = null;
				EndNpcVO(snEvent.mType);
				if ((mbCompletedMeetTask > 0) || (snEvent.mClip.name == TaskManager.pInstance.pQuestStepEndDlg))
				{
					if (mItemToPlayerID != null)
					{
						InventoryData.AddItemAt(mItemToPlayerID, 0);
					}
					else
					{
						HandleTaskCompletion();
					}
				}
				else
				{
					EndEngagement();
				}
			}
			else if (snEvent.mClip == mConclusionNpcVO || snEvent.mClip == mDlgThankYouID || snEvent.mClip == mDlgRefuseID)
			{
				// Cleared only when this was the conclusion line, so it cannot match again.
				mConclusionNpcVO = (snEvent.mClip == mConclusionNpcVO)? null: mConclusionNpcVO;
				// Otherwise an animation is still tracked: a refuse line leaves the talk open for
				// Update to finish, while any other line ends it here.
				if (mCurrentNPCAnim == null || snEvent.mType == SnEventType.CHANNEL_ACTION_STOP)	// we did not play animation wait
				{
					mCurrentNPCAnim = null;
					EndNpcVO(snEvent.mType);
					if (mbCompletedDeliveryTask > 0)
					{
						HandleTaskCompletion();
					}
				}
				else 
				{				
					// if the NPC declined teh item, we need to allow the event to play out
					if (snEvent.mClip != mDlgRefuseID)
						EndEngagement();				
				}
			}
			else if (snEvent.mClip == mOtherNpcVO)
			{
				mOtherNpcVO = null;
				EndNpcVO(snEvent.mType);
			}
		}

		  // Send offfer engage vo events to the TaskManager.
		if (TaskManager.pInstance != null)
		{
            TaskManager.pInstance.OnSnEvent(snEvent);
		}
	}

	private void PlayHint()
	{
		PlayNpcVO(mHintData.mDlg[0], true, false);					
	}

	/// <summary>
	/// bOther records the clip as mOtherNpcVO for the greeting logic. The NPC moves its mouth and
	/// stops fidgeting until EndNpcVO.
	/// </summary>
	public void PlayNpcVO(AudioClip vo, bool bInterruptable = true, bool bOther = false)
	{
		if (bOther)
		{
			mOtherNpcVO = vo;
		}
		Debug.Log("@@@ NPC VO " + vo.name);
		mVOChannel = SnChannel.Play(vo, "VO_Pool", true, gameObject);
		mbDlgInterruptable = bInterruptable;
		mNPC_Obj.PlayMouthAnim();
		mNPC_Obj.SetFidgetOnOff(false);
	}

	/// <summary>
	/// Removes any reward item shown on the NPC, re-enables skipping and fidgeting, and forces the
	/// idle state.
	/// </summary>
	public void EndNpcVO(SnEventType state)
	{
		if (mNPC_Obj.mRewardItem != null)
		{
			GameObject.Destroy(mNPC_Obj.mRewardItem);
			mNPC_Obj.mRewardItem = null;
		}
		mbDlgInterruptable = true;
		mNPC_Obj.SetFidgetOnOff(true);
		// a little test to see if we need to kick the idle
		// do it no matter what, cold start (engage gift) yeilds no idle
		mNPC_Obj.SetState(Character_State.idle);
	}

	/// <summary>
	/// Flag 1 makes the end of this line, or of its animation in Update, call HandleTaskCompletion;
	/// the task's conclusion voice is preferred over the NPC's thank-you.
	/// </summary>
	private void StartGiftProc()
	{
		mbCompletedDeliveryTask = 1;
		if (mConclusionNpcVO != null)
		{
			PlayNpcVO(mConclusionNpcVO, true, false);
		}
		else
		{
			PlayNpcVO(mDlgThankYouID, true, false);						
		}
	}

	/// <summary>
	/// Closes an offer: it names the offerer, gives the single pending item, and once per quest
	/// step gives every quest-step item. A delivery target holding all items then starts the gift.
	/// A skipped offer moves on to the hint if one exists; otherwise EndDlgHint runs.
	/// </summary>
	private void EndDlgOffer(SnEventType state)
	{
		if (mOfferTask != null)
		{
			mOfferTask.mOffererNPCType = mNPC_Obj.GetName();
		}

		if (mItemToPlayerID != null)
		{
			InventoryData.AddItemAt(mItemToPlayerID, 0);
			mNumItemToPlayerID = 1;
		}
		
		// if the QuestStep data has a different item it takes precedence
		if (TaskManager.pInstance.pQuestStepAlreadyActive == false)
		{
			// The flag is set before the items are read, so later offers in the same step skip
			// this block even when the step has no item data.
			TaskManager.pInstance.pQuestStepAlreadyActive = true;	// only do it once
			UtData QStepdata = TaskManager.pInstance.pQuestDataRec.GetValue<UtData>("tsQuestStep");
	
			UtData Itemdata = (QStepdata != null)? QStepdata.GetValue<UtData>(null, "tsQuestStepPlayerItem", TaskManager.pInstance.pCurrQuestStep): null;
			if (Itemdata != null)
			{
				int count = Itemdata.GetRecordCount(null);
	
				if (count > 0)
				{
					mNumItemToPlayerID = Itemdata.GetRecordCount(null);
					Debug.Log("Total " + Itemdata.GetRecordCount(null) + " items o give to player");
					for (int i = 0; i < mNumItemToPlayerID; ++i)
					{
						string idstr = Itemdata.GetValue<string>(null, "tfToPlayerItem", i);
						Debug.Log("Give item [" + mItemToPlayerID + "] to player");
						InventoryData.AddItemAt(idstr, 0);
					}
					// The pop flag is read from the first item record only; 0 clears
					// mItemToPlayerID, which lets EndDlgHint end the talk instead of opening the
					// backpack.
					int popinv = Itemdata.GetValue<int>(null, "tfPopInventory", 0);
					if (popinv == 0)
					{
						mItemToPlayerID = null;
					}
				}
			}
		}
		
		if (mbNpcIsObjectOfDeliveryTask && mbHaveAllObjects)
		{
			StartGiftProc();
		}

		// Example: the player presses Space during the offer, so the state is STOP and the first
		// hint clip plays; an offer that completes normally goes straight to EndDlgHint.
		if (mHintData.mTask != null && mHintData.mDlg[0] != null &&  state == SnEventType.CHANNEL_ACTION_STOP)
		{
			PlayNpcVO(mHintData.mDlg[0], true, false);
		}
		else
		{
			EndDlgHint(state);
		}
	}

	/// <summary>
	/// Activates only the offer task when it is also the hint task and an offer existed, otherwise
	/// every task in the list. It then ends the talk only when no item is pending and the NPC is
	/// not a delivery target; in the other cases it opens the backpack.
	/// </summary>
	private void EndDlgHint(SnEventType state)
	{
		EndNpcVO(state);
		// Now activate the task from this npc.
		if (mOfferTask != null && mOfferTask == mHintData.mTask && mDlgOfferID[0] != null)
		{
			mOfferTask.ActivateTask();
		}
		else
		{
			// no dialogs active so lets just turn all pending tasks on
			foreach(Task task in TaskManager.pInstance.pTaskList)
			{
				task.ActivateTask();
			}
		}
		if (mItemToPlayerID != null && mItemToPlayerID != "test")
		{
			Debug.Log( "@@@@ Engagement not ended, mItemToPlayerID is set: " + mItemToPlayerID);
		}
		else if (!mbNpcIsObjectOfDeliveryTask)
		{
			EndEngagement();
			return;
		}
		else
		{
			Debug.Log( "@@@@ Engagement not ended, mbNpcIsObjectOfDeliveryTask is set: " + mbNpcIsObjectOfDeliveryTask);
		}
		// The talk waits for a gift: the toolbar's backpack opens on its gift page, where the item is
		// handed to the NPC, and its close button ends the talk.
		if (AvAvatar.pToolbar != null)
		{
			UiBackpack backpack = (UiBackpack)AvAvatar.pToolbar.GetComponent("UiBackpack");
			backpack.pDeliveryMode = true;
			backpack.enabled = true;
		}

	}

	/// <summary>
	/// Reward path shared by the Meet, intro and delivery endings. Example: after a delivery the
	/// flag is 1, so the reward is given, the talk stays open and the flag drops to 0; a Meet
	/// completion with the step not finished ends the talk.
	/// </summary>
	private void HandleTaskCompletion()
	{
		// Read before GiveTaskReward, so the decision uses the step state from before the reward.
		bool bStepComplete = TaskManager.pInstance.IsQuestStepCompleted();
		mMode = EngagementMode.NORMAL;  // HACK to prevent calling TaskManager.OnSnEvent twice for same clip
		TaskManager.GiveTaskReward();
		if (!bStepComplete && mbCompletedDeliveryTask != 1)
		{
			EndEngagement();
		}
		mbCompletedDeliveryTask = 0;
	}

	/// <summary>
	/// Picks one name at random from an array in the speech data and loads its clip. Example: 4
	/// names give an index of 0 to 3, since Random.Range with ints excludes the upper bound. It
	/// returns null for an empty array, a null name or a missing clip, and only the last case is
	/// logged.
	/// </summary>
	AudioClip GetRandomNPCSpeech(UtData data, string arrayKey, UtContainer container)
	{
		int numClips = data.GetArrayElementCount(container, arrayKey, 0);
		if (numClips == 0)
		{
			return null;
		}
		string npcGenDialogName = data.GetArrayElementValue<string>(container, arrayKey, 0, UnityEngine.Random.Range(0, numClips));
		if (npcGenDialogName == null)
		{
			return null;
		}
		
		AudioClip clip = NPCManager.GetNPCGeneralDialog(npcGenDialogName);
		if (clip == null)
		{
			Debug.LogError("NPC Speech " + mGenBundlePath + "/" + npcGenDialogName + "  missing!!");
		}
		return clip;
	}

	/// <summary>
	/// Returns a clip only while the channel reports playing, so a finished channel yields null.
	/// </summary>
	static public AudioClip GetPlayingClip(SnIChannel c)
	{
		if(c.pIsPlaying)
		{
			return c.pClip;
		}
		return(null);
	}
}
