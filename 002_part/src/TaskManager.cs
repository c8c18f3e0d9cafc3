/*
 * Runs the story-mode quest flow: one TaskManager, created by Init and polled by OnUpdate, moves a
 * static state machine from waiting for global level data to RUNNING, pausing in
 * QUEST_DATA_PENDING while the quest's task data and dialog bundle load. At level start it resumes
 * the step saved in ProductData or starts the quest indexed by avatar experience, and turns each
 * step's task records into Task objects in mTaskList. Callers report events through
 * CheckForTaskCompletion and collect rewards through GiveTaskReward. An emptied list starts a
 * chain of end-of-step and end-of-quest speeches, continued by OnSnEvent as clips finish, which
 * advances step, quest and level.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskManager
{
    /// <summary>
    /// Cap on how many task records of one quest step SetUpAndStartQuestStep copies into the task
    /// list; records past this count are ignored.
    /// </summary>
    public const int NUM_SIMULTANEOUS_TASKS = 5;
    /// <summary>
    /// Seconds the avatar status panel stays up in Start_EndQuestDisplay; Update ends it only once
    /// this deadline has passed and the VO channel is no longer in use.
    /// </summary>
    public const float QUEST_END_DISPLAY_SECS = 4f;
    /// <summary>
    /// Used both as the NPC key for NPCManager.FindNPC and as the sender passed to CoMessageSystem
    /// when the Frankie speeches fall back to an instant message.
    /// </summary>
    public const string FrankieID = "NPCs.unity3d/PfFranK";
    public const string CommonLevelObjID = "PfCommonLevel";
    /// <summary>
    /// When an NPC setup record's tfLocationWorldLevel field holds this value, SetUpNPCs removes
    /// that NPC from the current level instead of placing it.
    /// </summary>
    public const string REMOVEfromWorld = "REMOVE";
    public const string akMouth = "Talk";
    /// <summary>
    /// Field names looked up in quest, step, task and NPC setup records; where this class reads
    /// them, the ts keys are fetched as nested UtData tables and the tf keys as single values such
    /// as strings or IDs.
    /// </summary>
    public const string tfObjectNsNameKey = "tfObjectNsName";
    public const string tfTeleportLocationKey = "tfTeleportLocation";
    public const string tfRewardIMNsNameKey = "tfRewardIMNsName";
    public const string tfRewardObjectNsNameKey = "tfRewardObjectNsName";
    public const string tfDialogueKARNameKey = "tfDialogueKARName";
    public const string tsUnOrderedTaskKey = "tsUnOrderedTask";
    public const string tsTaskQuestLevelItemsKey = "tsTaskQuestLevelItems";
    public const string tsObjectiveKey = "tsObjective";
    public const string tfObjectiveNPCKey = "tfObjectiveNPC";
    public const string tfObjectiveMoodKey = "tfObjectiveMood";
    public const string tfObjectiveLocationKey = "tfObjectiveLocation";
    public const string tfObjectiveInteriorKey = "tfObjectiveInterior";
    public const string tfObjectiveWorldLevelKey = "tfObjectiveWorldLevel";
    public const string tfObjectiveItemKey = "tfObjectiveItem";
    public const string tfObjectiveQtyKey = "tfObjectiveQty";
    public const string tfObjectiveLevelKey = "tfObjectiveLevel";
    public const string tfObjectiveNPC_VO = "tfObjectiveNPCVO";
    public const string tfObjectiveRangeKey = "tfObjectiveRange";
    public const string tfObjectiveBeaconKey = "tfObjectiveBeacon";
    public const string tfObjectiveSubcategoryKey = "tfObjectiveSubcategory";
    public const string tfObjectiveSubcategory2Key = "tfObjectiveSubcategory2";
    public const string tfObjectiveTableKey = "tfObjectiveTable";
    public const string tfObjectiveTutorialKey = "tfObjectiveTutorial";
    public const string tfObjectiveNPCGameIDKey = "tfObjectiveNPCGameID";
    public const string tfTournamentTypeKey = "tfTournamentType";
    public const string tfObjectiveWinVO_Key = "tfObjectiveWinVO";
    public const string tfObjectiveLoseVO_Key = "tfObjectiveLoseVO";
    public const string tfObjectiveNurtureType_Key = "tfObjectiveNurtureType";
    public const string tfObjectivePet_Key = "tfObjectivePet";
    public const string tfObjectiveTrickType_Key = "tfTrickType";
    public const string tfObjectiveMovieKey = "tfObjectiveMovie";
    public const string tfRewardItemIDKey = "tfRewardItemID";
    public const string tsPhotoObjectiveKey = "tsPhotoObjective";
    public const string tsTutorialTableKey = "tsTutorialTable";
    public const string tfTableNsNameKey = "tfTableNsName";
    public const string tfWorldLevelKey = "tfWorldLevel";
    public const string tsNPCSetupKey = "tsNPCSetup";
    public const string tsNPCPetSetupKey = "tsPetSetup";
    public const string tfMouthAnimKey = "tfMouthAnim";
    public const string tfSetupMoodKey = "tfMood";
    public const string tfSetupLocKey = "tfLocation";
    public const string tfSetupLocWorldKey = "tfLocationWorldLevel";
    public const string tfSetupItemToPlayerKey = "tfToPlayerItem";
    public const string tfSetupDirectiveKey = "tfForcedDirective";
    public const string tfEndMoodKey = "tfEndMood";
    public const string tfClickableKey = "tfClickable";
    public const string tfPetHatKey = "tfPetHat";
    public const string tfPetDirty = "tfDirty";
    public const string tsTaskSetupKey = "tsTaskSetup";
    public const string tfSetupDataKey = "tfSetupData";
    public const string tfSetupDataWorldKey = "tfSetupWorldLevel";
    public const string tsNPCKey = "tsNPC";
    public const string tfHintIDKey = "tfHintID";
    public const string tfAutoPlayHintKey = "tfAutoPlayHint";
    public const string tfQuestionKey = "tfQuestionTXT";
    public const string tfTrailLocKey = "tfTrailLocation";
    public const string tsHintKey = "tsHint";
    public const string tsTaskPadKey = "tsTaskPad";
    public const string tsThoughtBubbleKey = "tsThoughtBubble";
    public const string tfTextKey = "tfText";
    public const string tfScaleKey = "tfScale";
    public const string tsPostcardKey = "tsPostcard";
    public const string tfDialogNsNameKey = "tfDialogNsName";
    public const string tfFromTextKey = "tfFromText";
    public const string tfFromPicKey = "tfFromObjectNsName";
    public const string tfExpKey = "tfExp";
    public const string tsQuestStepKey = "tsQuestStep";
    public const string tfStepRewardAnimKey = "tfStepRewardAnim";
    public const string tsStepTaskKey = "tsStepTask";
    public const string tfQPicStringTitleKey = "tsQTaskPad";
    public const string tsQNPCSetupKey = "tsQNPCSetup";
    public const string tsQNPCPetSetupKey = "tsQPetSetup";
    public const string tsQuestStepStoreItemsKey = "tsQuestStepStoreItems";
    public const string tsQuestStepPlayerItemKey = "tsQuestStepPlayerItem";
    public const string tfPopInventoryKey = "tfPopInventory";
    public const string tfOfferIMNsNameKey = "tfOfferIMNsName";
    public const string tfOfferIMText = "tfOfferIMText";
    public const string tfOfferObjectNsNameKey = "tfOfferObjectNsName";
    public const string tfEndIMNsNameKey = "tfEndIMNsName";
    public const string tfEndIMText = "tfEndIMText";
    public const string tfEndObjectNsNameKey = "tfEndObjectNsName";
    public const string tfStepEndIMVOKey = "tfStepEndIMVO";
    public const string tfStepEndNPCKey = "tfStepEndNPC";
    /// <summary>
    /// Task type strings passed as the taskType argument of CheckForTaskCompletion and compared
    /// with Task.mType; Update reports TaskType_Visit with the previous level name each time the
    /// task manager starts in a level.
    /// </summary>
    public const string TaskType_Delivery = "Delivery";
    public const string TaskType_Build = "Build";
    public const string TaskType_Catch = "Catch";
    public const string TaskType_Meet = "Meet";
    public const string TaskType_Visit = "Visit";
    public const string TaskType_NPCVisit = "NPCVisit";
    public const string TaskType_Photo = "Photo";
    public const string TaskType_LearningGame = "LearningGame";
    public const string TaskType_Creative = "Creative";
    public const string TaskType_Tutorial = "Tutorial";
    public const string TaskType_NPCGame = "NPCGame";
    public const string TaskType_GridPlay = "GridPlay";
    public const string TaskType_ActionGame = "ActionGame";
    public const string TaskType_PetVisit = "PetVisit";
    public const string TaskType_PetNurture = "PetNurture";
    public const string TaskType_PetTrick = "PetTrick";
    public const string TaskType_PetTraining = "PetTraining";
    public const string TaskType_Parade = "Parade";
    public const string TaskType_WatchMovie = "WatchMovie";
    public const string GenericDecorType = "GenericDecor";
    public const string GenericPlantType = "GenericPlant";
    public const string PhotoType = "Photo";
    public const string DrawingType = "Drawing";
    public const string GreetingCardType = "GreetingCard";
    public const string FramedPhotoType = "FramedPhoto";
    public const string AllArtHouseType = "AllArtHouse";
    public const string TshirtType = "Tshirt";
    public const string TextureMakerType = "TextureMaker";
    public const string GroceryStoreType = "GroceryStore";
    public const string NurtureType_Groom = "Groom";
    public const string NurtureType_PlayBall = "PlayBall";
    public const string NurtureType_Pet = "Pet";
    public const string NurtureType_GiveTreat = "GiveTreat";
    public const string NurtureType_GiveFood = "GiveFood";
    public const string NurtureType_GiveWater = "GiveWater";
    public const string NurtureType_GiveTreatOrFood = "GiveTreatOrFood";
    public const string NurtureType_DressUp = "DressUp";
    public const string TrickType_Stay = "enTrickStay";
    public const string TrickType_GoHome = "enTrickGoHome";
    public const string CatchTaskObjectID = "PfCatchTask";
    /// <summary>
    /// PlayerPrefs keys where the static CheckForTaskCompletion caches one completion (type plus
    /// three values as strings) when no TaskManager instance exists.
    /// </summary>
    public const string PrefsKey_TaskCompletionType = "task_completion_task_type";
    public const string PrefsKey_TaskCompletionValue1 = "task_completion_value_1";
    public const string PrefsKey_TaskCompletionValue2 = "task_completion_value_2";
    public const string PrefsKey_TaskCompletionValue3 = "task_completion_value_3";

    /// <summary>
    /// Per-NPC dialog field names; IM_Offer, PlayOffer and SetUpNPCs read index 0 as the offer
    /// dialog, and IM_Offer falls back to tfDialogNsNameKey when that field is not a valid resource
    /// ID.
    /// </summary>
    public static string[] tfDialogNsNameArrayKey = new string[] { "tfDialog1NsName", "tfDialog2NsName", "tfDialog3NsName" };

    /// <summary>
    /// Created once by Init and null before that, which is why every static entry point checks it
    /// before forwarding to instance methods.
    /// </summary>
    private static TaskManager mInstance = null;
    /// <summary>
    /// Shared state of the update loop; OnUpdate advances it, StartQuest can push it to
    /// QUEST_DATA_PENDING, and OnLevelChange drops it back to GLOBAL_DATA_PENDING.
    /// </summary>
    private static State mState = State.UNINITIALIZED;
    /// <summary>
    /// True once the current step's offer has been made, by instant message or by starting an
    /// engagement; while set IM_Offer returns at once, and it is cleared by
    /// Start_EndQuestStepSpeech, EndQuestStepPostReward and KillAllTasks.
    /// </summary>
    private static bool mbOffered = false;
    /// <summary>
    /// Together with mStatusMode this stops PlayMaintenanceSpeech from repeating the same speech;
    /// StartNextLevel clears it when the avatar actually moves up a level.
    /// </summary>
    private static bool mMaintenanceSpeechPlayed = false;
    /// <summary>
    /// Level name recorded when the state machine reaches LEVEL_STARTING; OnUpdate runs the
    /// per-frame Update only while the resource manager still reports this level.
    /// </summary>
    private static string mCurrentLevel = "";

    /// <summary>
    /// True from StartQuestStep until EndQuestStepPostReward.
    /// </summary>
    private bool mbQuestStepActive;
    /// <summary>
    /// Set when a saved step is being resumed (LoadQuestData) or once an instant-message offer has
    /// played; while set, StartQuestStep activates tasks at once and IM_Offer does not hand out the
    /// step's starting items again.
    /// </summary>
    private bool mbQuestStepAlreadyActive;
    /// <summary>
    /// 0 during normal quest play; otherwise the refusal code from AvAvatarStatus.CanChangeToLevel
    /// stored by PlayMaintenanceSpeech, or -100 when StartTaskManager runs outside story mode.
    /// SaveQuestData writes the step only when this is 0.
    /// </summary>
    private int mStatusMode;
    /// <summary>
    /// Dialog bundle for the current quest, loaded by QuestDataReady from mQuestDlgNamespace;
    /// GetQuestDialog returns null while it is unset.
    /// </summary>
    private RsBundle mDlgAssets;
    /// <summary>
    /// The current quest's record inside CoLevelData.pQuestData; null after LoadQuestData, EndQuest
    /// and KillAllTasks, so step lookups through it are only valid while a quest is set up.
    /// </summary>
    private UtData.Record mQuestDataRec;
    /// <summary>
    /// True when the current step's offer was delivered as an instant message rather than by an NPC
    /// engagement.
    /// </summary>
    private bool mbIM_Offer;
    /// <summary>
    /// NPC found by the last IM_Offer call; StartQuestStep starts an engagement with it when no
    /// offer has been made yet and no instant message was played.
    /// </summary>
    private GameObject mOfferNpcObj;
    /// <summary>
    /// Records that the level start deferred into QUEST_DATA_PENDING, so the Visit completion check
    /// and reward still run once, after the quest data finishes loading.
    /// </summary>
    private bool mbPendingFromStartup;
    private float mPDA_EndQuestStepDisplayTime;
    private bool mPDA_EndQuestStepDisplayTimerSet;
    /// <summary>
    /// Time.time deadline set by Start_EndQuestDisplay; only meaningful while
    /// mPDA_EndQuestDisplayTimerSet is true.
    /// </summary>
    private float mPDA_EndQuestDisplayTime;
    private bool mPDA_EndQuestDisplayTimerSet;
    /// <summary>
    /// Set when a quest message starts playing; Update copies it into a local and clears it, so a
    /// mouse click seen in the next Update cannot skip a message that has only just started.
    /// </summary>
    private bool mbQuestIM_StartFrame;
    private string mQuestDlgNamespace = "";
    /// <summary>
    /// -1 means no quest is active (see IsQuestActive); otherwise the record index of the current
    /// step in the quest's tsQuestStep table, also used as the record index for per-step fields.
    /// </summary>
    private int mCurrQuestStep = -1;
    /// <summary>
    /// Dialog IDs of the intro, step-end and quest-end speeches now pending; OnSnEvent compares the
    /// finished clip's name against them to decide which chain to continue, and clears the matched
    /// one.
    /// </summary>
    private string mQuestIntroDlg = "";
    private string mQuestStepEndDlg = "";
    private string mQuestEndDlg = "";
    /// <summary>
    /// Read from the current step's tfStepRewardAnimKey field; when it is a valid resource ID,
    /// Start_AvatarQuestStepRewardAnim puts the avatar into a substate instead of finishing the
    /// step at once.
    /// </summary>
    private string mStepRewardAnimKey = "";
    /// <summary>
    /// Tasks of the current step; SetUpAndBeginTask never adds a second task with an ID already in
    /// the list, and GiveTaskReward_internal removes tasks as they are rewarded.
    /// </summary>
    private LinkedList<Task> mTaskList = new LinkedList<Task>();

    public TaskManager()
    {
    }
// Public TaskManager API

    public List<TaskFilterData> FilterTaskList<TYPE>(List<TaskFilterData> inList, string subDataKey, string key, TYPE searchValue)
    {
        // Runs FilterTask on the task carried by each entry and collects the hits; an input with
        // no matches gives null rather than an empty list, so callers must test for null.
        List<TaskFilterData> filtered = new List<TaskFilterData>();

        foreach (TaskFilterData filterData in inList)
        {
            TaskFilterData result = FilterTask<TYPE>(filterData.mTask, subDataKey, key, searchValue);
            if (result != null)
            {
                filtered.Add(result);
            }
        }

        if (filtered.Count > 0)
        {
            return filtered;
        }

        return null;
    }

    public List<TaskFilterData> FilterTaskList<TYPE>(string subDataKey, string key, TYPE searchValue)
    {
        // Same search over the live task list of the current step.
        return FilterTaskList<TYPE>(mTaskList, subDataKey, key, searchValue);
    }

    public List<TaskFilterData> FilterTaskList<TYPE>(LinkedList<Task> inList, string subDataKey, string key, TYPE searchValue)
    {
        // Same as the list overload, but over raw tasks; null again means nothing matched.
        List<TaskFilterData> filtered = new List<TaskFilterData>();

        foreach (Task task in inList)
        {
            TaskFilterData result = FilterTask<TYPE>(task, subDataKey, key, searchValue);
            if (result != null)
            {
                filtered.Add(result);
            }
        }

        if (filtered.Count > 0)
        {
            return filtered;
        }

        return null;
    }

    public TaskFilterData FilterTask<TYPE>(Task inTask, string subDataKey, string key, TYPE searchValue)
    {
        // recIdx -1 marks "no match"; subData stays null when the match is on the task record
        // itself.
        int recIdx = -1;
        UtData subData = null;

        // A valid subDataKey names a nested table in the task record: the first record of that
        // table, searching from record 0, whose key field equals searchValue is the match.
        if (TaskData.ValidateResourceID(subDataKey))
        {
            subData = inTask.mTaskRecord.GetValue<UtData>(subDataKey);
            if (subData != null)
            {
                recIdx = subData.FindRecord<TYPE>(null, 0, key, searchValue);
            }
        }
        else
        {
            // Equals is called on the boxed search value, so types must agree as well as values: a
            // uint 3 matches a stored uint 3 but not a stored int 3.
            object searchObj = searchValue;
            object recordValue = inTask.mTaskRecord[key];
            if (searchObj.Equals(recordValue))
            {
                // When the task record itself matches, the reported index is the task record's own
                // position in its table.
                recIdx = inTask.mTaskRecord.pIndex;
            }
        }

        if (recIdx != -1)
        {
            return new TaskFilterData(inTask, subData, recIdx);
        }

        return null;
    }

    /// <summary>
    /// Null until Init has run.
    /// </summary>
    public static TaskManager pInstance
    {
        get { return mInstance; }
    }
    
    /// <summary>
    /// Normal flow: UNINITIALIZED, then GLOBAL_DATA_PENDING after Init, LEVEL_STARTING for one
    /// update, then RUNNING; a quest whose data is not ready detours through QUEST_DATA_PENDING and
    /// QUEST_DATA_LOAD_COMPLETED.
    /// </summary>
    public enum State
    {
        UNINITIALIZED = 0,
        GLOBAL_DATA_PENDING,
        LEVEL_START_PENDING,
        LEVEL_STARTING,
        /// <summary>
        /// Entered from StartQuest when SetupQuestData reports the task data or dialog bundle not
        /// yet ready; OnUpdate polls QuestDataReady until it is.
        /// </summary>
        QUEST_DATA_PENDING,
        QUEST_DATA_LOAD_COMPLETED,
        RUNNING
    }
    
    public static State pState
    {
        get { return mState; }
    }

    public static bool pOffered
    {
        get { return mbOffered; }
    }
    
    public static bool pMaintenanceSpeechPlayed
    {
        get { return mMaintenanceSpeechPlayed; }
    }

    public string pQuestDlgNamespace
    {
        get { return mQuestDlgNamespace; }
    }

    public bool pQuestStepActive
    {
        get { return mbQuestStepActive; }
    }

    public bool pQuestStepAlreadyActive
    {
        get { return mbQuestStepAlreadyActive; }
        // Writable from outside so callers can mark the current step as already offered, which
        // makes StartQuestStep activate its tasks without waiting for an offer.
        set { mbQuestStepAlreadyActive = value; }
    }

    public int pCurrQuestStep
    {
        get { return mCurrQuestStep; }
    }

    public string pQuestIntroDlg
    {
        get { return mQuestIntroDlg; }
    }

    public string pQuestStepEndDlg
    {
        get { return mQuestStepEndDlg; }
    }

    public string pQuestEndDlg
    {
        get { return mQuestEndDlg; }
    }

    /// <summary>
    /// The values of pStatusMode: Motivators while quests run and their tasks are offered by NPCs
    /// and instant messages; otherwise AvAvatarStatus.CanChangeToLevel's refusal (-100 to -103).
    /// </summary>
    public static class TaskSTATUSMODES
    {
        public const int Motivators = AvAvatarStatus.AS_NO_ERROR;
    }

    public int pStatusMode
    {
        get { return mStatusMode; }
    }

    public string pStepRewardAnimKey
    {
        get { return mStepRewardAnimKey; }
    }

    public RsBundle pDlgAssets
    {
        get { return mDlgAssets; }
    }

    public UtData.Record pQuestDataRec
    {
        get { return mQuestDataRec; }
    }

    public LinkedList<Task> pTaskList
    {
        get { return mTaskList; }
    }

    public bool pIM_Offer
    {
        get { return mbIM_Offer; }
    }

    public GameObject pOfferNpcObj
    {
        get { return mOfferNpcObj; }
    }

    public bool pPendingFromStartup
    {
        get { return mbPendingFromStartup; }
    }
    
    /// <summary>
    /// The first call creates the instance and waits for global data; any later call is handled as
    /// a level change.
    /// </summary>
    public static void Init()
    {
        if (mState == State.UNINITIALIZED)
        {
            mInstance = new TaskManager();
            mState = State.GLOBAL_DATA_PENDING;
            Debug.Log (">>>>>>>>>>>> TASK MANAGER: INTIALIZED, CURRENT STATE: " + mState);
        }
        else
        {
            OnLevelChange ();
        }
    }
    
    /// <summary>
    /// Any state past global data is sent back to GLOBAL_DATA_PENDING so the new level goes through
    /// the start sequence again; UNINITIALIZED, GLOBAL_DATA_PENDING and LEVEL_START_PENDING are
    /// left as they are. The task list is not touched here.
    /// </summary>
    public static void OnLevelChange()
    {        
        Debug.Log (">>>>>>>>>>>> TASK MANAGER: ON LEVEL CHANGE, CURRENT STATE: " + mState);
        
        if (mState != State.UNINITIALIZED)
        {
            switch (mState)
            {
                case State.QUEST_DATA_PENDING:
                    mState = State.GLOBAL_DATA_PENDING;
                    break;
                case State.QUEST_DATA_LOAD_COMPLETED:
                    mState = State.GLOBAL_DATA_PENDING;
                    break;
                case State.LEVEL_STARTING:
                    mState = State.GLOBAL_DATA_PENDING;
                    break;
                case State.RUNNING:
                    mState = State.GLOBAL_DATA_PENDING;
                    break;
                default:
                    Debug.Log (">>>>>>>>>>>> TASK MANAGER: ON LEVEL CHANGE, NO STATE CHANGE.");
                    break;
            }
        }
    }
    
    public static UtStatus OnUpdate()
    {
        if (mInstance == null)
        {
            return UtStatus.SUCCEEDED;
        }
        
        switch (mState)
        {
            case State.GLOBAL_DATA_PENDING:
                // Waits until all five global systems report ready, then records the level and
                // moves straight to LEVEL_STARTING; the Update call below in this same pass then
                // starts the task manager for the level.
                if (CoLevelData.pIsReady && NPCManager.pIsReady && CoGlobalListing.pIsReady && CoMessageSystem.pIsReady && AvAvatarStatus.pIsReady)
                {
                    mCurrentLevel = RsResourceManager.pCurrentLevel;
                    mState = State.LEVEL_STARTING;
                    Debug.Log (">>>>>>>>>>>> TASK MANAGER: STATE SWITCH TO: " + mState);
                }
                break;
            case State.LEVEL_START_PENDING:
                // Leaves this state when the level has no additive levels or the loading screen is
                // gone.
                if (ProductConfig.GetAdditiveLevelCount(RsResourceManager.pCurrentLevel) < 1 || !WiiLoadingScreen.pActive)
                {            
                    mCurrentLevel = RsResourceManager.pCurrentLevel;
                    mState = State.LEVEL_STARTING;
                    Debug.Log (">>>>>>>>>>>> TASK MANAGER: STATE SWITCH TO: " + mState);
                }
                break;
            case State.LEVEL_STARTING:
                // LEVEL_STARTING lasts one OnUpdate: by the next call the start work has run, so
                // the state moves to RUNNING unless StartQuest has already switched it to
                // QUEST_DATA_PENDING.
                mState = State.RUNNING;
                Debug.Log (">>>>>>>>>>>> TASK MANAGER: STATE SWITCH TO: " + mState);
                break;
            case State.QUEST_DATA_PENDING:    
                // QuestDataReady also tries to load the dialog bundle, so the load is retried
                // every frame until it succeeds and the loading screen is down.
                if (mInstance.QuestDataReady() && !WiiLoadingScreen.pActive)
                {
                    mState = State.QUEST_DATA_LOAD_COMPLETED;
                    Debug.Log (">>>>>>>>>>>> TASK MANAGER: STATE SWITCH TO: " + mState);
                }
                break;
            case State.QUEST_DATA_LOAD_COMPLETED:    
                // The Update call in the pass that set QUEST_DATA_LOAD_COMPLETED has already run
                // OnQuestDataReady, so the next pass only moves on to RUNNING.
                mState = State.RUNNING;
                Debug.Log (">>>>>>>>>>>> TASK MANAGER: STATE SWITCH TO: " + mState);
                break;
        }
                       
        // Skips the per-frame work while the resource manager reports a level other than the one
        // recorded when the state machine last reached LEVEL_STARTING.
        if (mCurrentLevel == RsResourceManager.pCurrentLevel)
        {
            mInstance.Update();
        }
        
        return UtStatus.SUCCEEDED;
    }
    
    public static Task CheckForTaskCompletion( string taskType, object value1 )
    {
        // Missing values are filled with empty strings, which is also what gets cached in
        // PlayerPrefs for them.
        return CheckForTaskCompletion(taskType, value1, "", "");
    }
    
    public static Task CheckForTaskCompletion( string taskType, object value1, object value2 )
    {
        return CheckForTaskCompletion(taskType, value1, value2, "");
    }
    
    public static Task CheckForTaskCompletion( string taskType, object value1, object value2, object value3)
    {
        // With an instance, the first task in list order that reports completion is returned.
        // Without one, outside the editor, the completion is written to PlayerPrefs instead; only
        // one is kept, so a second call overwrites the first after logging an error. Null is
        // returned in both of those cases.
        if (mInstance != null)
        {
            return mInstance.CheckForTaskCompletion_internal(taskType, value1, value2, value3);
        }
        else if (!Application.isEditor)
        {
            if (PlayerPrefs.HasKey (PrefsKey_TaskCompletionType) && PlayerPrefs.GetString(PrefsKey_TaskCompletionType, "") != "")
            {
                Debug.LogError("ERROR: OVERWRITING EXISTING TASK COMPLETION FOR TASK TYPE: " + PlayerPrefs.GetString(PrefsKey_TaskCompletionType));
            }
            
            // Task Manager is not running in these levels - cache info to give reward on next level load if valid
            PlayerPrefs.SetString(PrefsKey_TaskCompletionType, taskType);
            PlayerPrefs.SetString(PrefsKey_TaskCompletionValue1, value1.ToString());
            PlayerPrefs.SetString(PrefsKey_TaskCompletionValue2, value2.ToString());
            PlayerPrefs.SetString(PrefsKey_TaskCompletionValue3, value3.ToString());
        }        
        return null;
    }
    
    public static TaskCompletionType GiveTaskReward()
    {
        // Without an instance nothing can be rewarded, so NO_COMPLETION is returned.
        if (mInstance != null)
        {
            return mInstance.GiveTaskReward_internal();
        }
        
        return TaskCompletionType.NO_COMPLETION;
    }
    
    public void StartTaskManager()
    {
        Debug.Log ("*=*=* TaskManager level starting *=*=*");
        
        // if we're not in vanilla story mode, don't start the quest!
        if (WiiFrameUpdate.pGameMode != GameMode.Story) 
        {
            Debug.Log ("*=*=* TaskManager startup aborted in non-story game mode *=*=*");
            mStatusMode = -100;
            SetupNPCsAtDefault();
            return;
        }
        
		// True only when ProductData holds a saved step other than -1; the quest to resume is the
		// one indexed by the avatar's experience.
		bool validQuest =  LoadQuestData();
        
        if (validQuest)
        {       
			Debug.Log ("*=*=* Quest resuming *=*=*");
            Debug.Log ("*=*=* Level: " + AvAvatarStatus.pLevel + ", Mission: " + AvAvatarStatus.pExperience + ", Step:" + mCurrQuestStep + " *=*=*");
            // Resuming skips the intro dialog and requires mCurrQuestStep to already equal the
            // saved step.
            UtStatus startState = StartQuest(AvAvatarStatus.pExperience, mCurrQuestStep, true);
            // NOT_FOUND means the experience index is past the last quest record of this level, so
            // the game tries to move to the next level.
            if (startState == UtStatus.NOT_FOUND)
            {
                StartNextLevel();
            }
        }
        else 
        {
            // With no saved step, the quest at the current experience index starts from step 0.
            if (mStatusMode <= 0)
            {
                // load first quest for first time good game and replay
                UtStatus startState = StartNextQuest();
                if (startState == UtStatus.NOT_FOUND)
                {
                    StartNextLevel();
                }
            }
        }
    }
    
    public void Update()
    {
        // Read before clearing so that a click in this frame is ignored if a quest message was
        // started since the previous Update.
        bool delay = mbQuestIM_StartFrame;
        mbQuestIM_StartFrame = false;
        
        // No task work while global or quest data is still loading.
        if (mState == State.GLOBAL_DATA_PENDING)
        {
            return;
        }
        
        if (mState == State.QUEST_DATA_PENDING)
        {
            return;
        }
        
        if (mState == State.LEVEL_STARTING)
        {                         
            string level = RsResourceManager.pCurrentLevel;

            // Because && binds tighter than ||, the level-count test applies only to Credits;
            // LearningHouse and AvatarCreator are skipped every time. OnUpdate still moves the
            // state on to RUNNING, so the task manager stays idle in these levels.
            if (level == "LearningHouse" ||
                level == "AvatarCreator" || 
                level == "Credits" && AvAvatarStatus.pLevel <= AvAvatarStatus.pLevelCount)
            {
                // Don't start task manager for Art House, Avatar Creator, or Credits (certain times)
                return;
            }
            
            StartTaskManager();
            
            // If the quest start was not deferred, the visit to this level is reported at once as
            // a Visit completion for the previous level (value2 0) and any reward is handed out;
            // otherwise that waits for the data load.
            if (mState != State.QUEST_DATA_PENDING)
            {            
                CheckForTaskCompletion(TaskType_Visit, RsResourceManager.pLastLevel, 0);
                GiveTaskReward();
            }
            else
            {
                mbPendingFromStartup = true;
            }
        }

        // Runs in the single Update pass spent in QUEST_DATA_LOAD_COMPLETED: starts the deferred
        // quest, then runs the Visit check that the level start put off.
        if (mState == State.QUEST_DATA_LOAD_COMPLETED)
        {
            OnQuestDataReady();
            
            if (mbPendingFromStartup)
            {
                mbPendingFromStartup = false;
                CheckForTaskCompletion(TaskType_Visit, RsResourceManager.pLastLevel, 0);
                GiveTaskReward();
            }
        }
        
        // Reached only after the early returns above, so tasks are not updated while data is
        // pending.
        UpdateAllTasks();
        
        float time = Time.time;
        
        // A click counts as a skip only on a mouse-button release that the UI has not already
        // handled this frame, with the game unpaused and no loading screen up.
        bool skipOk = (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) && 
            !UiPauseMenu.pGamePaused && 
            UiInterface.mClickProcessedFrame != Time.frameCount && 
            !WiiLoadingScreen.pActive;
        
        if (mPDA_EndQuestStepDisplayTimerSet)
        {
            if (time > mPDA_EndQuestStepDisplayTime || skipOk)
            {
                End_EndQuestStepDisplay();
            }
        }
        
        // Whether a voice-over is playing decides both whether the end-of-quest panel may close
        // and whether a click may skip the current quest message.
        SnIChannel speechChannel = SnChannel.FindChannel("VO_Pool", "VOChannel");
        bool inUse = speechChannel != null && speechChannel.pInUse;
        
        // Unlike the message skip below, a click does not shorten this panel; it closes only after
        // the deadline, once no voice-over is playing.
        if (mPDA_EndQuestDisplayTimerSet && time > mPDA_EndQuestDisplayTime && !inUse)
        {
            End_EndQuestDisplay();
        }
                
        if (inUse)
        {
            // Any pending quest dialog (intro, step end or quest end) lets the click close the
            // message that is playing; all three branches do the same thing.
            if (skipOk && !delay)
            {
                if (TaskData.ValidateResourceID(mQuestIntroDlg))
                {
					CoMessageSystem.CloseMessage();
                }
                else if (TaskData.ValidateResourceID(mQuestStepEndDlg))
				{
					CoMessageSystem.CloseMessage();
				}
                else if (TaskData.ValidateResourceID(mQuestEndDlg))
				{
					CoMessageSystem.CloseMessage();
				}
            }
        }
    }
    
    public Task SetUpAndBeginTask(uint taskID)
    {
        // Do we already have an active task with this ID?
        foreach (Task task in mTaskList)
        {          
            if (task.mTaskID == taskID)
            {
                Debug.Log (">>>>>>>>>>>> TASK MANAGER: SETUP TASK: " + taskID + ", ALREADY ACTIVE: " + task.mbActive + ", COMPLETED: " + task.pCompleted);
                
                if (task.mbActive)
                {
                    task.SetUpType();
                }
                
                return task;
            }
        }

        Task newTask = new Task ();
        // Only INVALID_DATA counts as failure here; a task set up with any other status is still
        // added to the list.
        UtStatus s = newTask.SetUpAndBegin(taskID);

        if (s == UtStatus.INVALID_DATA)
        {
            Debug.Log("No task with ID " + taskID + " found");
            return null;
        }

        mTaskList.AddLast(newTask);
        
        return newTask;
    }


    /// <summary>
    /// Ends every task, then resets all quest and step state and erases the saved progress, so the
    /// next level start will not resume. The state machine itself is left unchanged.
    /// </summary>
    public void KillAllTasks()
    {
        foreach (Task task in mTaskList)
        {
            task.End();
        }

        mTaskList.Clear();

        mDlgAssets = null;
        mQuestDataRec = null;
        mbQuestStepActive = false;
        mbQuestStepAlreadyActive = false;
        mCurrQuestStep = -1;
        mStatusMode = 0;
        // Must run along with the reset above, or LoadQuestData would resume a step whose quest
        // record has just been dropped.
        ClearSavedQuestData();
        mQuestIntroDlg = "";
        mQuestStepEndDlg = "";
        mQuestEndDlg = "";
        mOfferNpcObj = null;
        mbIM_Offer = false;
        mbOffered = false;
        mStepRewardAnimKey = "";
        
        // Closes any instant message still playing, such as an offer from the quest that was just
        // dropped.
        CoMessageSystem.CloseMessage();
    }
    
    internal Task CheckForTaskCompletion_internal( string taskType, object value1, object value2, object value3)
    {        
        // Stops at the first task whose CheckForCompletion returns a task, so one event completes
        // at most one task per call.
        Task retTask = null;
        foreach (Task checkTask in mTaskList)
        {
            Task task = checkTask.CheckForCompletion(false, taskType, value1, value2, value3);            
            
            if (task != null)
            {
                retTask = task;
                break;
            }
        }

        return retTask;
    }
    
    internal TaskCompletionType GiveTaskReward_internal()
    {
        TaskCompletionType type = TaskCompletionType.NO_COMPLETION;

        // The next node is taken before the current task may be deleted, so removing it from the
        // linked list does not cut the walk short.
        LinkedListNode<Task> node = mTaskList.First;
        
        while (node != null)
        {
            Task task = node.Value;
            node = node.Next;

            if (task.pCompleted)
            {
                // During a quest a completed task goes through Completed; outside a quest it hands
                // out its own reward through GiveReward. Either way it is removed.
                if (IsQuestActive())
                {
                    task.Completed();
                }
                else
                {
                    task.GiveReward();
                }

                type = TaskCompletionType.TASK_COMPLETED;
                DeleteTask(task);
            }
        }
        
        Debug.Log (">>>>>>>>>>>> TASK MANAGER: GIVE TASK REWARD COMPLETION TYPE: " + type + ", TASK COUNT: " + mTaskList.Count);
        
        // The step ends only when this call removed the last task of an active quest. Example: a
        // step with two tasks gives TASK_COMPLETED for the first completion (one task left) and
        // QUEST_STEP_COMPLETED for the second, which starts the end-of-step speech chain.
        if (mTaskList.Count == 0 && type != TaskCompletionType.NO_COMPLETION && IsQuestActive())
        {
            type = TaskCompletionType.QUEST_STEP_COMPLETED;
            Start_EndQuestStepSpeech(); 
        }
        
        return type;
    }

    public void DeleteTask(Task task)
    {
        mTaskList.Remove(task);
    }
    
    /// <summary>
    /// tasks holds task IDs ended by a uint.MaxValue entry, as built by SetUpAndStartQuestStep.
    /// </summary>
    public void StartQuestStep(uint[] tasks)
    {   
        mOfferNpcObj = null;
        mbIM_Offer = false;
        mbQuestStepActive = true;
        int numNPCOffers = 0;
        bool didQuestStepIM = false;

        // Per-step fields are read from the quest's step table using mCurrQuestStep as the record
        // index.
        UtData questStepData = mQuestDataRec.GetValue<UtData>(tsQuestStepKey);
        if (questStepData != null)
        {
            mStepRewardAnimKey = questStepData.GetValue<string>(tfStepRewardAnimKey, mCurrQuestStep);
            Debug.Log ("Reward Anim Key for the current quest step: " + mStepRewardAnimKey);

            UtData npcSetupData = questStepData.GetValue<UtData>(tsQNPCSetupKey, mCurrQuestStep);
            if (npcSetupData != null)
            {
                // Counts the step's NPC setup records that carry an offer dialog; the pet setup
                // below is placed but not counted.
                numNPCOffers = SetUpNPCs(npcSetupData);
            }
            
            UtData npcPetSetupData = questStepData.GetValue<UtData>(tsQNPCPetSetupKey, mCurrQuestStep);
            if (npcPetSetupData != null)
            {
                SetUpNPCs(npcPetSetupData, true);
            }

            string dlgOfferID = "";
            string npcTypeKey = "";
            // With a null container the offer is read from the step's own NPC setup table. When it
            // plays as an instant message the NPC offer count is zeroed so the tasks activate at
            // once.
            didQuestStepIM = IM_Offer(questStepData, null, mCurrQuestStep, out dlgOfferID, out npcTypeKey);

            if (didQuestStepIM)
            {
                numNPCOffers = 0;
            }
        }

        // Tasks activate now when the step is being resumed or an instant message has already made
        // the offer (both set mbQuestStepAlreadyActive), or when neither the step nor the task
        // offers anything; otherwise they wait for an offer.
        for (int i = 0; tasks[i] != uint.MaxValue; i++)
        {
            Task task = SetUpAndBeginTask(tasks[i]);
            UtDebug.Assert (task != null);
            
            if (mbQuestStepAlreadyActive || (numNPCOffers == 0 && task.mNumOffers == 0))
            {
                task.ActivateTask();
            }
        }

        // A spoken instant-message offer ends any normal engagement that is running.
        if (mbIM_Offer || didQuestStepIM)
        {
            if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL)
            {
                EngagementMgr.pEngagementMgr.EndEngagement();
            }
        }
        
        // If the offering NPC was found near enough that no instant message was played, the offer
        // is made by starting an engagement with that NPC, once per step.
        if (!mbOffered && !mbIM_Offer && mOfferNpcObj != null)
        {
            mbOffered = true;
            EngagementMgr.pEngagementMgr.StartEngagement((NPCAvatar)mOfferNpcObj.GetComponent("NPCAvatar"), EngagementMode.NORMAL);
        }
    }
    
    public void EndQuestStepPreReward()
    {
        Debug.Log ("*=*=* Quest step ended pre reward *=*=*");
    }
    
    /// <summary>
    /// Runs at the end of the step-end chain, after the reward; resets offer flags, then starts the
    /// next step or ends the quest.
    /// </summary>
    public void EndQuestStepPostReward()
    {
        Debug.Log ("*=*=* Quest step ended post reward *=*=*");

        mbQuestStepActive = false;
        mbQuestStepAlreadyActive = false;
        mOfferNpcObj = null;
        mbIM_Offer = false;
        mbOffered = false;
        
        // mCurrQuestStep was already advanced by Start_EndQuestStepSpeech, so the NPC setup read
        // here is the one at the new step index.
        UtData questStepData = mQuestDataRec.GetValue<UtData>(tsQuestStepKey);
        
        if (questStepData != null)
        {            
            UtData npcSetupData = questStepData.GetValue<UtData>(tsQNPCSetupKey, mCurrQuestStep);
            if (npcSetupData != null)
            {
                CleanUpNPCs(npcSetupData);
            }
        }
        
        UtDebug.Assert (mState != State.QUEST_DATA_PENDING);
        // QUEST_OVER means the advanced index is past the last step: one experience is added,
        // which points StartNextQuest at the next quest record, the saved step is cleared and the
        // quest-end speech starts.
        QStepReturnStatus startQuestStepStatus = SetUpAndStartQuestStep();
        
        if (startQuestStepStatus == QStepReturnStatus.QUEST_OVER)
        {
            AvAvatarStatus.AddExperience(1);
            
            mCurrQuestStep = -1;
            ClearSavedQuestData();
            Debug.Log ("*=*=* Quest ended, one experience added *=*=*");
            Start_EndQuestSpeech();
            mStepRewardAnimKey = "";
        }
        // An engagement past its starting phase is refreshed so it reflects the new step. At the
        // quest's end EndQuest refreshes it, after the end speech that Start_EndQuestSpeech began.
        else if (EngagementMgr.pEngagementMgr.GetMode() > EngagementMode.STARTING)
        {
            EngagementMgr.pEngagementMgr.SetupData();
        }
    }
    
    public bool SetupQuestData(int idx)
    {
        // Drops the old bundle and task data before loading the data for quest idx, so a failed
        // load cannot leave the previous quest's dialog in use.
        mDlgAssets = null;
        TaskData.Uninit();
        
        UtData questData = CoLevelData.pQuestLevelParamsData;
        UtDebug.Assert (questData != null);
        // Task data is chosen by the tfQuestLevel value of the avatar's current level and by the
        // 1-based mission number idx+1.
        TaskData.Init(CoLevelData.GetValueByIndex<uint>("tfQuestLevel", AvAvatarStatus.pLevel), idx+1);
        
        string questDlgNamespace = questData.GetValue<string>(tfDialogueKARNameKey, 0);
        
        if (TaskData.ValidateResourceID(questDlgNamespace))
        {
            // Example: a dialog namespace value Dlg with idx 2 gives RS_DATA/DlgM03.unity3d; idx 9
            // gives M010, since the number is not padded beyond one leading zero.
            mQuestDlgNamespace = "RS_DATA/" + questDlgNamespace + "M0" + (idx+1) + ".unity3d";
        }
        else
        {
            mQuestDlgNamespace = "";
        }
        
        // A false result makes StartQuest defer the quest through QUEST_DATA_PENDING.
        return QuestDataReady();
    }
    
    public bool QuestDataReady()
    {
        // With no dialog bundle configured, readiness depends only on the task data.
        if (!TaskData.ValidateResourceID(mQuestDlgNamespace))
        {        
            return TaskData.pIsReady;
        }

        // Called every frame while data is pending, so the load request is repeated until the
        // bundle comes back non-null.
        mDlgAssets = (RsBundle)RsResourceManager.Load(mQuestDlgNamespace);
        
        return (mDlgAssets != null && TaskData.pIsReady);
    }
    
    public AudioClip GetQuestDialog(string inDialogID)
    {
        // Returns null when no bundle is loaded, for example a quest without a dialog namespace.
        if (mDlgAssets != null)
        {
            return mDlgAssets.Load(inDialogID, typeof(AudioClip)) as AudioClip;
        }
        
        return null;
    }
    
    public bool SaveQuestData()
    {
        // Returns false without saving when no ProductData exists.
        ProductData productData = ProductData.pInstance;
        
        if (productData == null)
        {
            return false;
        }
        
        // The step is written only during normal quest play; any other status mode leaves the
        // stored step as it was, but the data is still saved.
        if (mStatusMode == 0)
        {
            productData.Step = mCurrQuestStep;
        }
        
        Debug.Log (">>>>>>>>>>>> TASK MANAGER: SAVING QUEST DATA:");
        Debug.Log ("-----------------> LEVEL: " + ProductData.pInstance.Level);
        Debug.Log ("-----------------> MISSION: " + ProductData.pInstance.Mission);
        Debug.Log ("-----------------> STEP: " + ProductData.pInstance.Step);
        
        ProductData.Save();
        
        return true;
    }
    
    public bool LoadQuestData()
    {
        ProductData productData = ProductData.pInstance;
        
        if (productData == null)
        {
            return false;
        }
        
        Debug.Log (">>>>>>>>>>>> TASK MANAGER: LOADING QUEST DATA.");
        
        // The quest record and bundle are dropped because StartQuest rebuilds them for the resumed
        // quest.
        mDlgAssets = null;
        mQuestDataRec = null;
        mCurrQuestStep = productData.Step;
        // A saved step of -1 means no quest was in progress, so the result doubles as "resume
        // needed".
        mbQuestStepAlreadyActive = (mCurrQuestStep != -1) ? true : false;
        
        return mbQuestStepAlreadyActive;
    }
    
    public void ClearSavedQuestData()
    {
        ProductData productData = ProductData.pInstance;
        
        if (productData == null)
        {
            return;
        }
        
        Debug.Log (">>>>>>>>>>>> TASK MANAGER: CLEARING QUEST DATA.");
        // Step -1 is the marker LoadQuestData reads as "no quest in progress"; the saved task data
        // is cleared along with it.
        productData.Step = -1;
        productData.Tasks = null;
        ProductData.Save();
    }

    public UtStatus StartNextQuest()
    {
        // The quest index is the avatar's experience count; for example experience 2 starts quest
        // record 2 of the level's quest data.
        int nextExp = AvAvatarStatus.pExperience;
        
        Debug.Log ("*** Attempting to start quest " + nextExp + " ***");
        return StartQuest(nextExp);
    }

    public UtStatus StartQuest (int idx)
    {
        return StartQuest(idx, 0, false);
    }
    
    public UtStatus StartQuest (int idx, int step)
    {
        return StartQuest(idx, step, false);
    }
    
    public UtStatus StartQuest(int idx, int step, bool resuming)
    {
        UtData questData = CoLevelData.pQuestData;

        if (questData == null)
        {
            Debug.Log ("No mission or quest data for index " + idx);
            return UtStatus.NOT_FOUND;
        }

        // NOT_FOUND when the level has no quest data or idx is past its records; with three
        // records, idx 3 is already out of range.
        int questRecCount = questData.GetRecordCount();

        if (idx >= questRecCount)
        {
            Debug.Log ("No mission or quest with index " + idx);
            return UtStatus.NOT_FOUND;
        }
        
		// A fresh start expects no active quest and sets the requested step; a resume expects
		// LoadQuestData to have already set the same step.
		if (!resuming)
		{
	        UtDebug.Assert (mCurrQuestStep == -1);
	        mCurrQuestStep = step;
		}
		else
		{
			UtDebug.Assert (mCurrQuestStep != -1);
			UtDebug.Assert (mCurrQuestStep == step);
		}

        mQuestDataRec = new UtData.Record(questData, null, idx);

        // The intro dialog plays only on a fresh start, never when resuming a saved step.
        if (resuming)
        {
            mQuestIntroDlg = "";
        }
        else
        {
            mQuestIntroDlg = mQuestDataRec.GetValue<string>(tfOfferIMNsNameKey);
        }
        
        // If the data is not ready, the quest waits in QUEST_DATA_PENDING and PreprocessQuestStart
        // below returns without starting it; OnUpdate and Update finish the start later.
        if (!SetupQuestData(idx))
        {
            mState = State.QUEST_DATA_PENDING;
        }
        
        PreprocessQuestStart();
        
        return UtStatus.SUCCEEDED;
    }
    
    public void PreprocessQuestStart()
    {
        // While the data is pending, OnQuestDataReady runs later from Update in the
        // QUEST_DATA_LOAD_COMPLETED pass.
        if (mState == State.QUEST_DATA_PENDING || WiiLoadingScreen.pActive)
        {
            Debug.Log ("*=*=* Quest start is pending *=*=*");
            return;
        }
        
        OnQuestDataReady();
    }
    
    public void OnQuestDataReady()
    {
        // With an intro, the step does not start yet: BeginQuest is called from OnSnEvent once the
        // intro clip finishes or is unloaded.
        if (TaskData.ValidateResourceID(mQuestIntroDlg))
        {
            // Start this quest, beginning with the intro, once its assets are ready
            Debug.Log ("*=*=* Quest " + mQuestDataRec.pIndex + " intro starting *=*=*");
            
            string qstGiverAssetNsName = mQuestDataRec.GetValue<string>(tfOfferObjectNsNameKey);
            UtDebug.Assert(TaskData.ValidateResourceID(qstGiverAssetNsName));
            
            // Keeps the click of the next Update from skipping the intro just started.
            mbQuestIM_StartFrame = true;
            CoMessageSystem.PlayMessage(qstGiverAssetNsName, GetQuestDialog(mQuestIntroDlg), true);
        }
        else
        {
            BeginQuest();
        }
    }
    
    public void BeginQuest()
    {
        UtDebug.Assert (mState != State.QUEST_DATA_PENDING);
        Debug.Log ("*=*=* Quest starting *=*=*");
        
        // A quest whose first step index is already past its step table ends at once and is
        // credited like a finished quest.
        QStepReturnStatus startStatus = SetUpAndStartQuestStep();
		if (startStatus != QStepReturnStatus.QUEST_STEP_STARTED_SUCCESSFULLY) 
        {
			if (startStatus == QStepReturnStatus.QUEST_OVER)
			{
				AvAvatarStatus.AddExperience(1);
				
				mCurrQuestStep = -1;
				ClearSavedQuestData();
				Debug.Log ("*=*=* Quest ended, one experience added *=*=*");
				Start_EndQuestSpeech();
                mStepRewardAnimKey = "";
			}
			else
			{
                Debug.Log ("*=*=* Quest failed to start *=*=*");
	        }
		}
    }
    
    public QStepReturnStatus SetUpAndStartQuestStep()
    {
        UtDebug.Assert (mState != State.QUEST_DATA_PENDING);
        // Fails when the quest record has no step table.
        UtData questStepData = mQuestDataRec.GetValue<UtData>(tsQuestStepKey);
        
        if (questStepData == null)
        {
            Debug.Log ("*=*=* Quest step " + mCurrQuestStep + " failed to start (no QuestStepData) *=*=*");
            return QStepReturnStatus.QUEST_STEP_FAILED_TO_START;
        }

        int questStepRecCount = questStepData.GetRecordCount();

        // Example: with three step records, steps 0 to 2 start normally and mCurrQuestStep 3
        // reports QUEST_OVER.
        if (mCurrQuestStep < questStepRecCount)
        {
            UtData taskData = questStepData.GetValue<UtData>(tsStepTaskKey, mCurrQuestStep);
            UtDebug.Assert (taskData != null);
            
            int taskRecCount = taskData.GetRecordCount();
            
            if (taskRecCount == 0)
            {
                Debug.Log ("*=*=* Quest step " + mCurrQuestStep + " failed to start (no tasks in the quest step) *=*=*");
                return QStepReturnStatus.QUEST_STEP_FAILED_TO_START;                
            }

            // Example: seven task records give five IDs in an array of length six, with
            // uint.MaxValue in the last entry as the end marker StartQuestStep loops to.
            taskRecCount = Mathf.Min(taskRecCount, TaskManager.NUM_SIMULTANEOUS_TASKS);
            uint[] tasks = new uint[taskRecCount+1];

            int i = 0;
            for (; i < taskRecCount; i++)
            {
                // Add whatever tasks are in the step to the task list
                uint taskID = taskData.GetValue<uint>("TaskID", i);
                // A TaskID of 0 is treated as an invalid entry.
                UtDebug.Assert (taskID != 0);
                tasks[i] = taskID;
            }
            
            tasks[i] = uint.MaxValue;
            StartQuestStep(tasks);
            
            string debugTxt = "*=*=* Quest step " + mCurrQuestStep + " started with tasks: ";
            
            for (i = 0; tasks[i] != uint.MaxValue; i++)
            {
                if (i != 0)
                {
                    debugTxt += ",";
                }

                debugTxt += tasks[i];
            }
            
            debugTxt += " *=*=*";
            
            Debug.Log (debugTxt);
            // The step index is saved once its tasks are set up, so a reload resumes at this step.
            SaveQuestData();
            return QStepReturnStatus.QUEST_STEP_STARTED_SUCCESSFULLY;
        }
        
        Debug.Log ("*=*=* Quest step " + mCurrQuestStep + " does not exist. Quest is finished! *=*=*");
        return QStepReturnStatus.QUEST_OVER;
    }
    
    public void EndQuest()
    {
        // Experience has already been raised, so StartNextQuest picks the following quest record;
        // if there is none, the level ends, with fromEndQuest true so a full play-through can be
        // credited.
        mQuestDataRec = null;
        UtStatus status = StartNextQuest();

        if (status == UtStatus.NOT_FOUND)
        {
            StartNextLevel(true);
        }

        // An engagement past its starting phase is refreshed for the new quest or level.
        if (EngagementMgr.pEngagementMgr.GetMode() > EngagementMode.STARTING)
        {
            EngagementMgr.pEngagementMgr.SetupData();
        }
    }
    
    public void StartNextLevel()
    {
        StartNextLevel(false);
    }
    
    public void StartNextLevel(bool fromEndQuest)
    {       
        // CanChangeToLevel returns 0 when the move is allowed, otherwise a negative refusal code
        // that becomes the status mode through PlayMaintenanceSpeech.
        int nextLevel = AvAvatarStatus.pLevel + 1;
        int canChangeStatus = AvAvatarStatus.CanChangeToLevel(nextLevel);
        
        // On a move up a pet is unlocked, the status mode and maintenance flag are reset, and the
        // first quest of the new level starts at the current experience.
        if (canChangeStatus == 0)
        {
            // The user has successfully play through the current level, unlock another pet
            ProductData.pInstance.UnlockedPets += 1;
            Debug.Log (">>>>>>>>>>>> TASK MANAGER: UNLOCKED NEW PET, CURRENT COUNT: " + ProductData.pInstance.UnlockedPets);
            mStatusMode = 0;
            mMaintenanceSpeechPlayed = false;
            AvAvatarStatus.pLevel = nextLevel;
            StartNextQuest();
        }
        else
        {
            // Code -102 counts as a completed play-through only when reached from EndQuest, not
            // from a level start; in both cases NPCs go back to their default places.
            if (canChangeStatus == -102)
            {    
                if (fromEndQuest)
                {       
                    // The user has successfully completed the game, complete a play through
                    ProductData.CompletePlayThrough();
                    Debug.Log (">>>>>>>>>>>> TASK MANAGER: PLAY THROUGH COMPLETED: " + ProductData.pInstance.PlayThrough);
                }
            }
            
            if (canChangeStatus == -102)
            {
                SetupNPCsAtDefault();
            }
            
            // Every refusal code ends in a maintenance speech, which also stores the code as the
            // status mode.
            PlayMaintenanceSpeech(canChangeStatus);
        }
    }
    
    /// <summary>
    /// Based only on the step index, so it stays true between quest steps while the step-end chain
    /// runs.
    /// </summary>
    public bool IsQuestActive()
    {
        return (mCurrQuestStep != -1);
    }
            
    /// <summary>
    /// An active quest with an empty task list counts as completed.
    /// </summary>
    public bool IsQuestStepCompleted()
    {
        if (!IsQuestActive())
        {
            return false;
        }
        
        int incompleteTasks = 0;
        
        foreach (Task task in mTaskList)
        {
            if (!task.pCompleted)
            {
                incompleteTasks++;
            }
        }
        
        return (incompleteTasks == 0);
    }
    
    public bool IM_Offer(UtData data, UtContainer cont, int recordIdx, out string dlgOfferID, out string npcTypeKey)
    {
        return IM_Offer(data, cont, recordIdx, out dlgOfferID, out npcTypeKey, null);
    }
    
    public bool IM_Offer(UtData data, UtContainer cont, int recordIdx, out string dlgOfferID, out string npcTypeKey, Task task)
    {
        // Outputs start empty so callers get blank IDs on early return.
        dlgOfferID = "";
        npcTypeKey = "";
        
        // Only one offer per step: once anything has been offered, no instant message is played.
        if (mbOffered)
        {
            return false;
        }
        
        bool rv = false;

        // A null container means the offer comes from the quest step table (tsQNPCSetup);
        // otherwise from the task's own NPC setup (tsNPCSetup).
        string npcTypeKeyForData = (cont == null) ? tsQNPCSetupKey : tsNPCSetupKey;
        UtData npcSetupData = data.GetValue<UtData>(cont, npcTypeKeyForData, recordIdx);
        string assetNsName = "";
        string itemName = "";
        int npcRecIdx = 0;
        int npcRecCount = 0;
        if (npcSetupData != null)
        {
            npcRecCount = npcSetupData.GetRecordCount();
            // The offering NPC is the first setup record with a valid offer dialog, checked first
            // under the numbered dialog field and then under tfDialogNsName.
            for (npcRecIdx = 0; npcRecIdx < npcRecCount; npcRecIdx++)
            {
                dlgOfferID = npcSetupData.GetValue<string>(tfDialogNsNameArrayKey[0], npcRecIdx);
                if (!TaskData.ValidateResourceID(dlgOfferID))
                {
                    dlgOfferID = npcSetupData.GetValue<string>(tfDialogNsNameKey, npcRecIdx);
                }

                if (TaskData.ValidateResourceID(dlgOfferID))
                {
                    assetNsName = npcSetupData.GetValue<string>(tfObjectNsNameKey, npcRecIdx);
                    UtDebug.Assert(TaskData.ValidateResourceID(assetNsName));
                    npcTypeKey = assetNsName;
                    
                    itemName = npcSetupData.GetValue<string>(tfSetupItemToPlayerKey, npcRecIdx);
                    
                    // A Meet task whose objective NPC is the offering NPC hands out no setup item
                    // with the offer.
                    if (task != null && task.mType == TaskType_Meet && task.mObjectiveNpcTypeKey == npcTypeKey)
                    {
                        itemName = "";
                    }
                    
                    break;
                }
            }
        }

        string offerNpcDlgNsName = "";
        if (cont != null)
        {
            // For a task offer, an extra dialog for the offering NPC is looked up in the task's
            // multi-NPC table, except when experience equals experience needed while on step 0.
            if (AvAvatarStatus.pExperience != AvAvatarStatus.pExperienceNeeded || mCurrQuestStep != 0)
            {
                // Look up dialog for npc type in multi-npc table
                UtData multiNPCSetupData = data.GetValue<UtData>(cont, tsNPCKey, recordIdx);
                
                if (multiNPCSetupData != null)
                {
                    int multiNPCRecIdx = 0;
                    multiNPCRecIdx = multiNPCSetupData.FindRecord<string>(null, multiNPCRecIdx, tfObjectNsNameKey, npcTypeKey);
                    offerNpcDlgNsName = multiNPCSetupData.GetValue<string>(tfDialogNsNameArrayKey[0], multiNPCRecIdx);
                }
            }
        }
        
        // Determine if the offering NPC is not found or too far away, then no IM (redundant offers are prevented in NPCOffer)
        if (TaskData.ValidateResourceID(assetNsName))
        {
            mOfferNpcObj = NPCManager.FindNPC(assetNsName);
            float dist = 0.0f;
            float range = 6.096f;
            
            if (mOfferNpcObj != null)
            {
                Vector3 npcPos = mOfferNpcObj.transform.position;
                Vector3 avPos = AvAvatar.pObject.transform.position;
                Vector3 diff = npcPos - avPos;
                // Squared distance is compared with the squared range; with range 6.096 the limit
                // is about 37.16, so an NPC 7 units away (49) triggers the instant message.
                dist = diff.sqrMagnitude;
                
                ObClickable click = (ObClickable)mOfferNpcObj.GetComponent(typeof(ObClickable));
                if (click != null)
                {
                    range = click._Range;
                }
            }
            
            Debug.Log (">>>>>>>>>>>> TASK MANAGER: IM OFFER DIST: " + range + " vs NPC DIST: " + ((mOfferNpcObj != null) ? (Mathf.Sqrt(dist) + "") : "NULL"));
            
            if (mOfferNpcObj == null || dist > (range * range))
            {
                rv = true;
            }
        }

        if (rv)
        {
            UtDebug.Assert(npcRecIdx < npcRecCount);
            UtDebug.Assert(TaskData.ValidateResourceID(assetNsName));
            UtDebug.Assert(TaskData.ValidateResourceID(dlgOfferID));
            
            // The main offer plays first and any multi-NPC dialog is queued after it, both from
            // the offering NPC.
            CoMessageSystem.PlayMessage(assetNsName, GetQuestDialog(dlgOfferID), true);
            
            if (TaskData.ValidateResourceID(offerNpcDlgNsName))
            {
                CoMessageSystem.PlayMessageQueued(assetNsName, GetQuestDialog(offerNpcDlgNsName), true);
            }
            
            // Items are handed out only on the first offer of a fresh step, not when a saved step
            // is resumed, so a reload does not give them twice.
            if (!mbQuestStepAlreadyActive && TaskData.ValidateResourceID(itemName))
            {
                InventoryData.AddItemAt(itemName, 0);
                InventoryData.Save();
            }
            
            if (!mbQuestStepAlreadyActive)
            {
                UtData questStepData = mQuestDataRec.GetValue<UtData>(tsQuestStepKey);
                UtData sdata = questStepData.GetValue<UtData>(tsQuestStepPlayerItemKey, mCurrQuestStep);
                if (sdata != null && sdata.GetRecordCount() > 0)
                {
                    npcRecCount = sdata.GetRecordCount();
                    for (npcRecIdx = 0; npcRecIdx < npcRecCount; npcRecIdx++)
                    {
                        itemName = sdata.GetValue<string>(tfSetupItemToPlayerKey, npcRecIdx);
                        InventoryData.AddItemAt(itemName, 0);
                        InventoryData.Save();
                    }                    
                }
            }

            // These flags make StartQuestStep activate tasks at once and block any further offer
            // for this step.
            mbQuestStepAlreadyActive = true;
            mbIM_Offer = true;
            mbOffered = true;
        }
        
        return rv;
    }
    
    /// <summary>
    /// Replays the current offer when asked. During a quest the step's NPC setup is tried first
    /// (tfDialogNsName only), then each task's NPC setup (numbered dialog field); an NPC within
    /// range gets an engagement, otherwise the offer plays as an instant message.
    /// </summary>
    public void PlayOffer()
    {
        if (IsQuestActive())
        {
            UtData questStepData = mQuestDataRec.GetValue<UtData>(tsQuestStepKey);
            UtData npcSetupData = questStepData.GetValue<UtData>(tsQNPCSetupKey, mCurrQuestStep);
            string assetNsName = "";
            string dlgOfferID = "";
            int npcRecIdx = 0;
            int npcRecCount = 0;
            
            if (npcSetupData != null)
            {
                npcRecCount = npcSetupData.GetRecordCount();
                for (npcRecIdx = 0; npcRecIdx < npcRecCount; npcRecIdx++)
                {
                    dlgOfferID = npcSetupData.GetValue<string>(tfDialogNsNameKey, npcRecIdx);
                    if (TaskData.ValidateResourceID(dlgOfferID))
                    {
                        assetNsName = npcSetupData.GetValue<string>(tfObjectNsNameKey, npcRecIdx);
                        UtDebug.Assert(TaskData.ValidateResourceID(assetNsName));
                        break;
                    }
                }
            }
            
            if (!TaskData.ValidateResourceID(dlgOfferID))
            {
                foreach (Task task in mTaskList)
                {
                    UtData taskNpcSetupData = task.mTaskRecord.GetValue<UtData>(tsNPCSetupKey);
                    if (taskNpcSetupData != null)
                    {
                        npcRecCount = taskNpcSetupData.GetRecordCount();
                        for (npcRecIdx = 0; npcRecIdx < npcRecCount; npcRecIdx++)
                        {
                            dlgOfferID = taskNpcSetupData.GetValue<string>(tfDialogNsNameArrayKey[0], npcRecIdx);
                            if (TaskData.ValidateResourceID(dlgOfferID))
                            {
                                assetNsName = taskNpcSetupData.GetValue<string>(tfObjectNsNameKey, npcRecIdx);
                                UtDebug.Assert(TaskData.ValidateResourceID(assetNsName));
                                break;
                            }
                        }
                    }
                                     
                    if (TaskData.ValidateResourceID(dlgOfferID))
                    {
                        break;
                    }
                }
            }
            
            UtDebug.Assert(TaskData.ValidateResourceID(dlgOfferID));

            GameObject npc = NPCManager.FindNPC(assetNsName);
            if (npc != null)
            {
                float range = 6.096f;
                Vector3 npcPos = npc.transform.position;
                Vector3 avPos = AvAvatar.pObject.transform.position;
                Vector3 diff = npcPos - avPos;
                ObClickable click = (ObClickable)npc.GetComponent(typeof(ObClickable));
                if (click != null)
                {
                    range = click._Range;
                }
                
                // Unlike IM_Offer, plain distance is compared with the range here, and a distance
                // exactly equal to the range still counts as near.
                if (diff.magnitude <= range)
                {
                    EngagementMgr.pEngagementMgr.StartEngagement((NPCAvatar)npc.GetComponent("NPCAvatar"), EngagementMode.NORMAL);
                    return;
                }
            }

            CoMessageSystem.PlayMessage(assetNsName, GetQuestDialog(dlgOfferID), true);
        }
        else if (mStatusMode == -103)
        {
            CoMessageSystem.PlayMessage(FrankieID, NPCManager.GetNPCGeneralDialog("DlgFranPSEndGame2"), true);
        }
        else if (mStatusMode == -101)
        {
            CoMessageSystem.PlayMessage(FrankieID, NPCManager.GetNPCGeneralDialog("DlgFranPSEndGame2"), true);
        }
        else if (mStatusMode == -100 && AvAvatarStatus.pLevel < AvAvatarStatus.pLevelCount)
        {
            CoMessageSystem.PlayMessage(FrankieID, NPCManager.GetNPCGeneralDialog("DlgFranPSEndGame2"), true);
        }
        else
        {
            CoMessageSystem.PlayMessage(FrankieID, NPCManager.GetNPCGeneralDialog("DlgFranPSEndGame2"), true);
        }
    }

    public void SetupNPCsAtDefault()
    {
        NPCManager.SetupNPCsAtDefaultLocations( (TextAsset)null, false );
    }

    public int SetUpNPCs(UtData npcSetupData)
    {
        return SetUpNPCs(npcSetupData, false);
    }
    
    public int SetUpNPCs(UtData npcSetupData, bool isPetData)
    {
        // Returns the number of setup records with an offer dialog; a null table gives 0.
        if (npcSetupData == null)
        {
            return 0;
        }

        int numOffers = 0;
        
        int npcRecCount = npcSetupData.GetRecordCount();
        for (int npcRecIdx = 0; npcRecIdx < npcRecCount; npcRecIdx++)
        {
            // Setup npc dialog
            string dlgOfferID = npcSetupData.GetValue<string>(tfDialogNsNameArrayKey[0], npcRecIdx);
            Debug.Log (">>>>>>>>>>>> TASK MANAGER: SETUP DIALOG OFFER ID: " + dlgOfferID);
            
            string assetNsName = npcSetupData.GetValue<string>(tfObjectNsNameKey, npcRecIdx);
            UtDebug.Assert(TaskData.ValidateResourceID(assetNsName));

            Debug.Log (">>>>>>>>>>>> TASK MANAGER: SETUP FOR NPC TYPE: " + assetNsName);
            GameObject npc = null;
            
            // NPCs are looked up only for non-pet data, so for pet records npc stays null through
            // the rest of the loop.
            if (!isPetData)
            {
                npc = NPCManager.FindNPC(assetNsName);
                if (npc != null)
                {
                    string setupMood = npcSetupData.GetValue<string>(tfSetupMoodKey, npcRecIdx);
                    
                    if (TaskData.ValidateResourceID(setupMood))
                    {
                    }
                }
            }
            
            // Offers are counted before any early skip below, so engaged or removed NPCs still add
            // to the count.
            if (TaskData.ValidateResourceID(dlgOfferID))
            {
                numOffers++;
                Debug.Log (">>>>>>>>>>>> TASK MANAGER: NUM OF OFFERS INCREASED TO: " + numOffers);
            }
            
            // The NPC currently in an engagement keeps its place so it is not moved
            // mid-conversation.
            if (npc != null && EngagementMgr.pEngagementMgr.mNPC_Obj != null && EngagementMgr.pEngagementMgr.mNPC_Obj.gameObject == npc)
            {
                // This NPC is already active in an engagement, skip location setup
                Debug.Log (">>>>>>>>>>>> TASK MANAGER: CURRENTLY ENGAGED WITH NPC: " + EngagementMgr.pEngagementMgr.mNPC_Obj.name);
                continue;
            }
            
            // If no level was set up, nothing to do here
            string setupLevelID = npcSetupData.GetValue<string>(tfSetupLocWorldKey, npcRecIdx);
            string locationName = "";
            
            // Records without a valid world level leave the NPC where it is.
            if (TaskData.ValidateResourceID(setupLevelID))
            {			
                if (setupLevelID == TaskManager.REMOVEfromWorld)
                {
                    // If this NPC is to be removed on this level, no more work to do here
                    if (npc != null)
                    {
                        Debug.Log (">>>>>>>>>>>> TASK MANAGER: REMOVING NPC: " + assetNsName);
                        NPCManager.RemoveNPC(npc);
                    }
                    continue;
                }
                UtDebug.Assert(TaskData.ValidateResourceID(setupLevelID));
                Debug.Log (">>>>>>>>>>>> TASK MANAGER: SETUP LOCATION WORLD ID: " + setupLevelID);
                
                // Setup NPC
                locationName = npcSetupData.GetValue<string>(tfSetupLocKey, npcRecIdx);
                string currentLevelID = RsResourceManager.pCurrentLevel;
                Debug.Log (">>>>>>>>>>>> TASK MANAGER: CURRENT WORLD ID: " + currentLevelID);
                // The setup names the level the NPC belongs to: in that level it is added if
                // missing and moved to the named location object; in any other level it is
                // removed.
                if (currentLevelID == setupLevelID)
                {
                    // Add NPC to world if not already there
                    UtDebug.Assert(TaskData.ValidateResourceID(locationName));
                    
                    if (npc == null && !isPetData)
                    {
                        Debug.Log (">>>>>>>>>>>> TASK MANAGER: ADDING NPC: " + assetNsName);
                        // A newly added NPC starts at (0, -5000, 0) and relies on the teleport
                        // below to reach its location.
                        npc = NPCManager.AddNPC(assetNsName, new Vector3(0f, -5000, 0f), Vector3.forward);
                    }
                    
                    Debug.Log (">>>>>>>>>>>> TASK MANAGER: SETUP LOCATION OBJECT: " + locationName);
                    GameObject locationObject = GameObject.Find(locationName);
                    
                    UtDebug.Assert(locationObject != null, "LOCATION OBJECT FOR TASK NOT FOUND!!");
                    if (locationObject == null)
                    {
                        continue;
                    }
                    
                    UtDebug.Assert (npc != null, "NPC OBJECT FOR TASK IS NULL!!");
                    if (npc == null)
                    {
                        continue;
                    }
                        
                    // Put this NPC at the specified location if it's not close to it already
                    Vector3 setupPos = locationObject.transform.position;
                    Vector3 npcPos = npc.transform.position;
                    Vector3 diff = setupPos - npcPos;
                    float diffSqrMag = diff.sqrMagnitude;
                    
                    // Teleports when the NPC is more than about 3.048 units from the location
                    // (squared 9.290304) or while the level is starting; an NPC 2 units away
                    // (squared 4) stays put during play.
                    if (diffSqrMag > 9.290304f || mState == State.LEVEL_STARTING) {
                        // The NPC named in EngagementMgr.mStartEngagement is teleported with the
                        // last argument false; every other NPC with true.
                        if (EngagementMgr.mStartEngagement == assetNsName)
                        {
                            NPCManager.TeleportNPCToObject(npc, locationObject, false);
                        } 
                        else
                        {
                            NPCManager.TeleportNPCToObject(npc, locationObject, true);
                        }
                    }
                }
                else
                {
                    // Remove NPC from this world if they are not supposed to be here
                    if (npc != null)
                    {
                        NPCManager.RemoveNPC(npc);
                        npc = null;
                    }
                }
            }
            
            string setupDir = npcSetupData.GetValue<string>(tfSetupDirectiveKey, npcRecIdx);
            if (npc != null && TaskData.ValidateResourceID(setupDir))
            {
            }
        }
        
        return numOffers;
    }
    
    public void CleanUpNPCs(UtData npcSetupData)
    {
        if (npcSetupData == null)
        {
            return;
        }
        
        int npcRecCount = npcSetupData.GetRecordCount();
        for (int npcRecIdx = 0; npcRecIdx < npcRecCount; npcRecIdx++)
        {
            // Clean up npc directive
            string assetNsName = npcSetupData.GetValue<string>(tfObjectNsNameKey, npcRecIdx);

            GameObject npc = NPCManager.FindNPC(assetNsName);
            if (npc != null)
            {
                string taskDir = npcSetupData.GetValue<string>(tfSetupDirectiveKey, npcRecIdx);
                if (TaskData.ValidateResourceID(taskDir))
                {
                }
                
                string endMood = npcSetupData.GetValue<string>(tfEndMoodKey, npcRecIdx);
                if (TaskData.ValidateResourceID(endMood))
                {
                }
            }
        }
    }
    
    public void Start_EndQuestStepSpeech()
    {
        // Avatar control is turned off for the end-of-step speech; End_AvatarQuestStepRewardAnim
        // turns it back on.
        AvAvatar.SetUIActive(false);
        int questStepIdx = mCurrQuestStep;
        // The step is advanced and saved before the speech, so a reload during the speech resumes
        // at the next step; questStepIdx keeps the finished step for reading its end dialog and
        // speaker.
        mCurrQuestStep++;
        mbOffered = false;

        SaveQuestData();
        
        AvAvatar.pState = AvAvatarState.IDLE_UI_INACTIVE;
        
        UtData questStepData = mQuestDataRec.GetValue<UtData>(tsQuestStepKey);
        mQuestStepEndDlg = questStepData.GetValue<string>(tfStepEndIMVOKey, questStepIdx);
        
        // Play the end dialog
        if (TaskData.ValidateResourceID(mQuestStepEndDlg))
        {
            AudioClip questAudio = GetQuestDialog(mQuestStepEndDlg);
            string questStepEndNPC = questStepData.GetValue<string>(tfStepEndNPCKey, questStepIdx);
            UtDebug.Assert(TaskData.ValidateResourceID(questStepEndNPC));
            
            // Already engaged with the speaker: past the starting phase the VO plays now; during
            // start-up it is stored as the engagement's intro VO.
            if (EngagementMgr.pEngagementMgr.GetMode() > EngagementMode.NONE && questStepEndNPC == EngagementMgr.pEngagementMgr.mNPC_Obj.GetName())
            {
                // If we are currently engaged and in the second phase, play requested speech with greeting
                // Otherwise wait till next phase is about to start, then do the speech
                if (EngagementMgr.pEngagementMgr.GetMode() > EngagementMode.STARTING)
                {
                    EngagementMgr.pEngagementMgr.PlayNpcVO(questAudio, false);
                }
                else
                {
                    EngagementMgr.pEngagementMgr.mStartMode = EngagementMode.CUSTOM_INTRO_VO;
                    EngagementMgr.pEngagementMgr.mIntroNpcVO = questAudio;
                }
            }
            else
            {				
                // Engaged with someone else: a normal engagement is ended, and one still starting
                // is flagged to abort for the step reward.
                if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL)
                {
                    EngagementMgr.pEngagementMgr.EndEngagement();
                    AvAvatar.pState = AvAvatarState.IDLE_UI_INACTIVE;
                }
                // If we are starting we need to abort
                else if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.STARTING)
                {
                    EngagementMgr.pEngagementMgr.mbAbortEngagementForStepReward = true;
                }

                GameObject npc = NPCManager.FindNPC(questStepEndNPC);
                float dist = 0.0f;
                float range = 6.096f;
                if (npc != null)
                {
                    Vector3 npcPos = npc.transform.position;
                    Vector3 avPos = AvAvatar.pObject.transform.position;
                    Vector3 diff = npcPos - avPos;
                    dist = diff.sqrMagnitude;
                    ObClickable click = (ObClickable)npc.GetComponent(typeof(ObClickable));
                    if (click != null)
                    {
                        range = click._Range;
                    }
                }
                // The speaker within its click range (squared distances, default range 6.096) gets
                // a new engagement that opens with the VO; otherwise the VO plays as an instant
                // message.
                if (npc != null && dist < (range * range))
                {
                    // Start engagement with speech request directly
                    EngagementMgr.pEngagementMgr.StartEngagement((NPCAvatar)npc.GetComponent(typeof(NPCAvatar)), EngagementMode.CUSTOM_INTRO_VO, questAudio);
                }
                else
                {
                    mbQuestIM_StartFrame = true;
                    CoMessageSystem.PlayMessage(questStepEndNPC, questAudio);
                }
            }
        }
        else
        {
            // With no end VO the chain continues at once; with one, OnSnEvent continues it when
            // the clip ends.
            End_EndQuestStepSpeech();
        }
    }
    
    public void End_EndQuestStepSpeech()
    {
        // The step-end display stages pass straight through, leading on to the reward animation.
        Start_EndQuestStepDisplay();
    }
    
    public void Start_EndQuestStepDisplay()
    {
        End_EndQuestStepDisplay();
    }
    
    public void End_EndQuestStepDisplay()
    {
        Start_AvatarQuestStepRewardAnim();
    }
    
    public void Start_AvatarQuestStepRewardAnim()
    {
        if (TaskData.ValidateResourceID(mStepRewardAnimKey))
        {
            // With a reward animation configured and the avatar already in its substate, the step
            // finishes now; otherwise the avatar is switched to the substate and this method does
            // not call End_AvatarQuestStepRewardAnim itself.
            if (AvAvatar.pSubState == AvAvatarSubState.REWARD_ANIM)
            {
                End_AvatarQuestStepRewardAnim();
            }
            else
            {
                if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL)
                {
                    EngagementMgr.pEngagementMgr.EndEngagement();
                }
                AvAvatar.pState = AvAvatarState.DOING_SUBSTATE;
            }
        }
        else 
        {
            End_AvatarQuestStepRewardAnim();
        }
    }
    
    public void End_AvatarQuestStepRewardAnim()
    {
        // Avatar control comes back only when no engagement is running; EndQuestStepPostReward
        // runs in both cases.
        if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NONE)
        {
            AvAvatar.pState = AvAvatarState.IDLE;
            AvAvatar.SetUIActive(true);
        }
    
        EndQuestStepPostReward();
    }
    
    public void Start_EndQuestSpeech()
    {
        AvAvatar.SetUIActive(false);
        AvAvatar.pState = AvAvatarState.IDLE_UI_INACTIVE;
        // The quest-end speech and speaker come from the quest record, following the same
        // engage-or-message choice as the step-end speech.
        mQuestEndDlg = mQuestDataRec.GetValue<string>(tfEndIMNsNameKey);
        
        // Play the end dialog now
        if (TaskData.ValidateResourceID(mQuestEndDlg))
        {
            AudioClip questAudio = GetQuestDialog(mQuestEndDlg);
            string assetNsName = mQuestDataRec.GetValue<string>(tfEndObjectNsNameKey);
            UtDebug.Assert(TaskData.ValidateResourceID(assetNsName));
            
            if (EngagementMgr.pEngagementMgr.GetMode() > EngagementMode.NONE && assetNsName == EngagementMgr.pEngagementMgr.mNPC_Obj.GetName())
            {
                // If we are currently engaged and in the second phase, play requested speech with greeting
                // Otherwise wait till next phase is about to start, then do the speech
                if (EngagementMgr.pEngagementMgr.GetMode() > EngagementMode.STARTING)
                {
                    EngagementMgr.pEngagementMgr.PlayNpcVO(questAudio, false);
                }
                else
                {
                    EngagementMgr.pEngagementMgr.mStartMode = EngagementMode.CUSTOM_INTRO_VO;
                    EngagementMgr.pEngagementMgr.mIntroNpcVO = questAudio;
                }
            }
            else
            {
                if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL)
                {
                    EngagementMgr.pEngagementMgr.EndEngagement();
                }

                GameObject npc = NPCManager.FindNPC(assetNsName);
                float dist = 0.0f;
                float range = 6.096f;
                if (npc != null)
                {
                    Vector3 npcPos = npc.transform.position;
                        // The avatar position comes from AvAvatar.GetPosition here, while the
                        // other range checks read the avatar object's transform.
                        Vector3 avPos = AvAvatar.GetPosition();
                    Vector3 diff = npcPos - avPos;
                    dist = diff.sqrMagnitude;
                    ObClickable click = (ObClickable)npc.GetComponent(typeof(ObClickable));
                    if (click != null)
                    {
                        range = click._Range;
                    }
                }
                if (npc != null && dist < (range * range))
                {
                    // Start engagement with speech request directly
                    EngagementMgr.pEngagementMgr.StartEngagement((NPCAvatar)npc.GetComponent(typeof(NPCAvatar)), EngagementMode.CUSTOM_INTRO_VO, questAudio);
                }
                else
                {
                    mbQuestIM_StartFrame = true;
                    CoMessageSystem.PlayMessage(assetNsName, questAudio);
                }
            }
        }
        else
        {
            // No end dialog: a normal engagement is ended and the chain continues at once.
            if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL)
            {
                EngagementMgr.pEngagementMgr.EndEngagement();
            }
            End_EndQuestSpeech();
        }
    }
    
    public void End_EndQuestSpeech()
    {
        Start_EndQuestDisplay();
    }
    
    public void Start_EndQuestDisplay()
    {
        // The status panel appears only while experience and level are within their limits, and
        // End_EndQuestDisplay is called later from Update; past the limits the quest ends at once.
        if (AvAvatarStatus.pExperience <= AvAvatarStatus.pExperienceNeeded && AvAvatarStatus.pLevel <= AvAvatarStatus.pLevelCount)
        {
            AvAvatarStatus.Show();
            mPDA_EndQuestDisplayTime = Time.time + QUEST_END_DISPLAY_SECS;
            mPDA_EndQuestDisplayTimerSet = true;
        }
        else
        {
            End_EndQuestDisplay ();
        }
    }
    
    public void End_EndQuestDisplay()
    {
        // Clears the timer so Update does not call this again, then restores avatar control before
        // moving on to the next quest.
        mPDA_EndQuestDisplayTime = 0.0f;
        mPDA_EndQuestDisplayTimerSet = false;
        AvAvatarStatus.Hide();
        AvAvatar.pState = AvAvatarState.IDLE;
        AvAvatar.SetUIActive(true);
        EndQuest();
    }
    
    
    public void PlayMaintenanceSpeech(int mode)
    {
        // The new mode is stored even when the speech is skipped, so pStatusMode always reflects
        // the latest call.
        int oldMode = mStatusMode;
        mStatusMode = mode;
        
        // The same mode is not spoken twice in a row; a different mode plays again.
        if (mMaintenanceSpeechPlayed && mStatusMode == oldMode)
        {
            return;
        }
        
        mMaintenanceSpeechPlayed = true;
        string kGN_MSKey = "";
        
        if (mode == -101)
        {
            kGN_MSKey = "DlgFranPSEndGame2";
        }
        else if (mode == -102)
        {
            kGN_MSKey = "DlgFranPSEndGame2";
        }
        else if (mode == -103)
        {
			// Don't play if they've already seen the game outro
			if (AvAvatarStatus.pLevel == AvAvatarStatus.pLevelCount)
			{
				return;
			}
            kGN_MSKey = "DlgFranPSEndGame2";
        }
        else if (mode == -100)
        {
            kGN_MSKey = "DlgFranPSEndGame2";
        }
        else
        {
            // An unknown mode reaches PlayFrankieSpeech with an empty dialog key.
            UtDebug.Assert(false, "PLAY MAINTENANCE SPEECH FAILED!");
        }
        
        // Only -101 plays as not interruptible. When that speech goes out as an instant message
        // rather than an engagement, avatar control is turned off as well.
        bool isEngaging = PlayFrankieSpeech(NPCManager.GetNPCGeneralDialog(kGN_MSKey), (mode != -101));
        
        if (!isEngaging && mode == -101)
        {
            AvAvatar.pState = AvAvatarState.IDLE_UI_INACTIVE;
            AvAvatar.SetUIActive(false); 
        }
    }
    
    public bool PlayFrankieSpeech(AudioClip inSpeech)
    {
        return PlayFrankieSpeech(inSpeech, true);
    }
    
    /// <summary>
    /// Returns true when the speech goes through an engagement and false when it plays as an
    /// instant message.
    /// </summary>
    public bool PlayFrankieSpeech(AudioClip inSpeech, bool interruptable)
    {
        GameObject franky = NPCManager.FindNPC(FrankieID);
        float dist = 0.0f;
        
        if (franky != null)
        {
            Vector3 frankyPos = franky.transform.position;
            Vector3 avatarPos = AvAvatar.pObject.transform.position;
            Vector3 diff = frankyPos - avatarPos;
            dist = diff.magnitude;
        }

        // No franky or too far away? Plays speech over the top of avatar via IM
        if (franky == null || dist > 6.096f)
        {
            CoMessageSystem.PlayMessage(FrankieID, inSpeech, interruptable);
            return false;
        }
        
        // Start engagement with frankie
        if (EngagementMgr.pEngagementMgr.GetMode() > EngagementMode.NONE && franky == EngagementMgr.pEngagementMgr.mNPC_Obj.gameObject)
        {
            // Add to currently active engagement, directly
            //  Note: only for second phase (request/response). 
            //  Adding a custom VO won't work if starting up due to the async ready check.
            if (EngagementMgr.pEngagementMgr.GetMode() > EngagementMode.STARTING)
            {
                EngagementMgr.pEngagementMgr.PlayNpcVO(inSpeech, false);
            }
        }
        else
        {
            // Close this engagement to start a new engagement
            if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL)
            {
                EngagementMgr.pEngagementMgr.EndEngagement();
            }
            // Start a new engagement, queuing speech for phase 2
            EngagementMgr.pEngagementMgr.StartEngagement((NPCAvatar)franky.GetComponent("NPCAvatar"), EngagementMode.CUSTOM_INTRO_VO, inSpeech);
        }

        return true;
    }

    public void OnSnEvent(SnEvent inEvent)
    {
        // Both a finished and an unloaded clip continue the chain, so an unloaded dialog does not
        // leave the quest stuck.
        if (inEvent.mType == SnEventType.kFinished || inEvent.mType == SnEventType.kUnloaded)
        {
            if (inEvent.mClip != null)
            {
                string clipName = inEvent.mClip.name;
                // Chains are matched by clip name, so a dialog clip's name must equal its dialog
                // ID; each name is cleared before continuing, so a second event for the same clip
                // does nothing.
                if (clipName == mQuestIntroDlg)
                {
                    mQuestIntroDlg = "";
                    BeginQuest();
                }
                else if (clipName == mQuestStepEndDlg)
                {
                    // A normal engagement is told the step-end VO is over before the chain moves
                    // on.
                    if (EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL)
                    {    
                        EngagementMgr.pEngagementMgr.EndNpcVO(SnEventType.kNone);
                    }
                    
                    mQuestStepEndDlg = "";
                    End_EndQuestStepSpeech();
                }
                else if (clipName == mQuestEndDlg)
                {
                    mQuestEndDlg = "";
                    End_EndQuestSpeech();    
                }
            }
        }
    }
    
    /// <summary>
    /// Updates active tasks only; inactive ones wait for their offer.
    /// </summary>
    public void UpdateAllTasks()
    {
        LinkedListNode<Task> node = mTaskList.First;

        while (node != null)
        {
            Task task = node.Value;
            // The next node is saved first so a task that removes itself during Update does not
            // break the walk.
            node = node.Next;
        
            if (task.mbActive)
            {
                task.Update();
            }
        }
    }

}
