using System.Collections.Generic;
using UnityEngine;

public class LhLessonMenu : MonoBehaviour
{
	private static PersistString mTaskReward = new PersistString("LearningHouseRewardItem", "");
	public static string pTaskReward
	{
		get { return mTaskReward; }
		set { mTaskReward.pValue = value; }
	}
	
	// public references
	public Camera _MainCamera;
	public GameObject _Bunny;
	public Texture[] _ActIconList;          // array of icon textures for activities
	public AudioClip[] _ActVoList;          // array of VOs for activities
	public Texture[] _LessonIconList;       // array of icon textures for lessons
	public GameObject[] _HatMarkers;        // array of hat markers
	public Texture _HatNormalTexture;               // texture for unselected hat mat
	public Texture _HatHighlightTexture;        // texture for selected hat mat
	public GameObject[] _CardList;          // array of 3 game objects representing the card backs
	public GameObject[] _CardMarkers;           // array of markers where cards are displayed
	public Texture _CardMasteredTex;            // texture for card back if mastered
	public Texture _CardNormalTex;              // texture for card back if not mastered
	public GameObject _HatPrefab;               // prefab object for hat
	public GameObject _CardParticles;           // particle system for card burst
	public GameObject _PresentParticles;            // particle system for present burst
	public GameObject[] _Presents;              // array of present game objects
	public GameObject _DiscDecor;               // reward disc game object
	public GameObject _CenterMarker;            // marker for center screen
	public GameObject _PresentStartMarker;      // start location for present
	public GameObject _PresentEndMarker;            // end location for present
	public GameObject _BackpackMarker;          // fake for now, backpack display
	
	private CoIdleManager mIdleMgr;
	private List<GameObject> mHatList;  // list of hat objects
	private int mNumActivities;         // number of activities
	private int mCurLeftIdx;            // index into the Activities table for leftmost hat being displayed
	private int mHatsCreated;       // how many hats have been created
	private GameObject mRemoved;            // hat removed by scrolling
	private int mCurLessonScrollIdx;        // index into Lessons table of first lesson in 3 lesson cards that are displayed
	public AudioClip[] _LongIntroVO;                // long intro sound
	public AudioClip _ShortIntroVO;             // short form of intro sound
	public AudioClip[] _HelpVOs;                // help sounds
	public AudioClip _MasteredVO;               // lesson mastered VO
	public AudioClip _NotMasteredVO;
	public AudioClip _AllGamesVO;               // all lessons done VO
	public AudioClip _SndHatSelect;             // hat selected sound
	public AudioClip _SndCardSelect;                // card selected sound
	public AudioClip _SndPresent;               // sound for decoration swap
	public AudioClip _BackgroundMusic;          // background music
	
	protected UiLearningHouse mToolbarInterface;    // our toolbar interface script
	private UiButton mScrollCardLeft;       // card scroll left button object
	private UiButton mScrollCardRight;      // card scroll right button object
	private UiButton mScrollHatLeft;        // hat scroll left button object
	private UiButton mScrollHatRight;       // hat scroll right button object
	private int mMovingCards;               // count of how many cards we expect to be moving
	private int mDoneMovingCards;           // count of cards we are done moving
	private bool mDisplayCards = false;     // show the cards
	private bool mAwardPresent = false;     // award the present
	private bool mNewMastery = false;       // newly mastered lesson, active timer
	private int mCurrentPresent;            // current present object for animation
	public float mPresentTimer = 0.5f;          // timer to delay mastery swap
	private bool mPresentTimerActive = false;       // when the timer is active
	private GameObject mDecor;                  // mastery swap game object
	private float mDecorScale = 1.0f;       // scale factor for decor disc
	private AudioClip mDecorVo;                 // decor VO
	private string mDecorName;
	private string mDecorVoName;                // decor VO
	public float mDecorTimer = 0.3f;                // timer to delay decor animation
	private bool mDecorTimerActive = false;     // is the timer active
	private SplineControl mDecorSpline;         // spline control for decor
	private LhMagicBunny mBunny;                 // bunny animation script
	private int mHelpIdx=0;                 // index into array for looping through several help sounds
	private bool mInitialized = false;          // is this object initialized
	private bool mGlobalListingReady = false;
	private bool mIntro = true;             // is the intro to this object running
	private DecorManager mDecorManager;     // decor manager
	
	public bool pIntroPlaying
	{
		get { return mIntro; }
	}
	
	void Awake()
	{
		mHatList = new List<GameObject>();          // create the hat list
	}
	
	// Use this for initialization
	void Start ()
	{
		mToolbarInterface = (UiLearningHouse)(GameObject.Find("PfLearningHouseUi").GetComponent("UiLearningHouse"));
		mToolbarInterface.SetVisibility(false);
		
	    mIdleMgr = (CoIdleManager)GetComponent("CoIdleManager");
		mBunny = (LhMagicBunny)_Bunny.GetComponent("LhMagicBunny");
		mNewMastery = false;
		mIntro = true;
		HideCards();                // hide the cards until we reveal them
		mInitialized = false;
		mGlobalListingReady = false;
		CoGlobalListing.Init();
		MasteryData.Init();
		ProductData.Init();
		PresentData.Init();
		
		// The forced reset is configured for this level with a limit of 3. Its meaning is defined
		// in RsResourceManager.
		RsResourceManager.pForceResetLevel = "LearningHouse";
		RsResourceManager.pForceResetLimit = 3;
		
		// get the decor manager
		GameObject go = GameObject.Find("PfDecorManager");
		if (go != null)
		{
			mDecorManager = go.GetComponent(typeof(DecorManager)) as DecorManager;
		}
	}
	
	// handle server side data
	public void ServerDataReady()
	{
		// see if we already have the reward list
		if (LhStatics.pRewardsTable == null)
		{
			string path = "RS_DATA/TbRewards.xml";
			RsResourceManager.Load(path, new RsResourceEventHandler(this, "RewardListReady"));
		}
		else
		{
			LoadActivityList();
		}
	}
	
	public void LoadActivityList()
	{
		Debug.Log("LoadActivityList, RewardList done");
		
		// see if we already have the activity list
		if (LhStatics.pActivityTable == null)
		{
			// read the Activity list
			string path = "RS_CONTENT/TbLearningActivities.xml";
			RsResourceManager.Load(path, new RsResourceEventHandler(this, "ActivityListReady"));
		}
		else
		{
			ReadActivityList();
		}
	}
		
	// Update is called once per frame
	void Update ()
	{
		// While the system reports an update timeout, all per-frame work, including the data
		// readiness checks, is paused.
		if (WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.UPDATE_TIMEOUT)
		{
			return;
		}
		
		// if we haven't set up global listing, and it is ready, then do so and call the inventory init
		if (!mGlobalListingReady && CoGlobalListing.pIsReady)
		{
			mGlobalListingReady = true;
			// initialize the inventory data
			InventoryData.Init();
		}
		
		// have all data objects been acquired
		if (mInitialized == false && MasteryData.pIsReady &&
			ProductData.pIsReady && CoGlobalListing.pIsReady && InventoryData.pIsReady && PresentData.pIsReady)
		{
			// all data is ready, load the server side data
			mInitialized = true;
			ServerDataReady();
		}
		
		// if the present animation timer is running, update it
		if (mPresentTimerActive)
		{
			mPresentTimer -= Time.deltaTime;
			if (mPresentTimer <= 0.0f)
			{
				mPresentTimerActive = false;
				DecorSwap();            // swap master decoration
			}
		}
		
		// if the decorTimer is running, update it
		if (mDecorTimerActive)
		{
			mDecorTimer -= Time.deltaTime;
			if (mDecorTimer <= 0.0f)
			{
				mDecorTimerActive = false;
				DecorMove();
			}
		}
		
		// if the decor spline control is enabled check for move completion
		if (mDecorSpline != null && mDecorSpline.mEndReached)
		{
			// disable and destroy the decor
			mDecor.active = false;
			Object.Destroy(mDecor);
			mDecor = null;
            mIdleMgr.ResetIdles();
			
			EnableHatScroll();
			mIntro = false;
			mToolbarInterface.SetInteractive(true);
			EnableHatScroll();
			mBunny.ResetFidget();
		}
		
		// check for space key to skip intro
		if (Input.GetKeyDown(KeyCode.Space) && !WiiLoadingScreen.pActive)
		{
			Debug.Log("space key was pressed");
			if (mIntro)     // if we're in the intro, stop all VO
			{
				SnChannel.StopPool("VO_Pool");
			}
		}
	}
	
	// handle result of reading in lesson activities
	public void ActivityListReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
	{
		// if it loaded then parse it
		if (inEvent == RsResourceLoadEvent.COMPLETE)
		{
			Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
			byte[] fileData = inFile as byte[];
			UtDebug.Assert(fileData != null, "File data is null for " + inURL);
			if (fileData == null)
				return;
			
			UtStatus lRet = UtDataIO.TableCollectionResAssign(fileData, tables);
			UtDebug.Assert(lRet == UtStatus.SUCCESS, "File " + inURL + " parse failed with error " + lRet);
			
			// Needs the collection to hold a table named "tnLGActivityList". A parse failure only
			// asserts, and then this lookup throws.
			LhStatics.pActivityTable = tables["tnLGActivityList"];
			
			// read all lesson tables now
			string path = "RS_CONTENT/TbLGLessons.xml";
			RsResourceManager.Load(path, new RsResourceEventHandler(this, "LessonListReady"));
		}
	}
	
	// process reading in lesson list
	public void LessonListReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
	{
		// if it loaded then parse it
		if (inEvent == RsResourceLoadEvent.COMPLETE)
		{
			LhStatics.pLessonXML = new Dictionary<string, UtTable>();
			byte[] fileData = inFile as byte[];
			UtDebug.Assert(fileData != null, "File data is null for " + inURL);
			if (fileData == null)
				return;
			
			UtStatus lRet = UtDataIO.TableCollectionResAssign(fileData, LhStatics.pLessonXML);
			UtDebug.Assert(lRet == UtStatus.SUCCESS, "File " + inURL + " parse failed with error " + lRet);
			
			// The activity count must be set before SetUpMasteryStatus, which loops over it.
			mNumActivities = LhStatics.pActivityTable.GetRecordCount();
			
			SetUpMasteryStatus();
			
			ReadActivityList();
		}
	}
	
	// after all server side data is available, read the activity list
	private void ReadActivityList()
	{
		SnIChannel snSnd = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
		snSnd.pLoop = true;
				
		// get buttons
        mScrollCardLeft = (UiButton)mToolbarInterface.FindItem("CardScrollLt");
        mScrollCardRight = (UiButton)mToolbarInterface.FindItem("CardScrollRt");
        mScrollHatLeft = (UiButton)mToolbarInterface.FindItem("HatScrollLt");
        mScrollHatRight = (UiButton)mToolbarInterface.FindItem("HatScrollRt");

        HideCards();
		
		mNumActivities = LhStatics.pActivityTable.GetRecordCount();
		AudioClip snIntroVO = _ShortIntroVO;
		
		// see if this user has ever been here before
		// Get tutorial status using new data model.
		LhStatics.pReturningUser = ProductData.TutorialComplete("LearningHouse");
		// Set only by CardSelected before it loads a lesson scene. Reaching this branch means a
		// lesson just ended, and the static still holds that lesson's activity and lesson IDs.
		if (LhStatics.pLaunchedLesson)
		{
			LhStatics.pReturningUser = true;		// returning user now because they've done at least one lesson
			
			// add a record to specific tutorial for this lesson
			string tutorialKey = "A" + LhStatics.pActivityID +"L"+ CmLessonData.pLessonID;
            ProductData.AddTutorial(tutorialKey);
			
			// we've returned from a lesson, set up the left index so the lesson is the second displayed
			mCurLeftIdx = LhStatics.pActivityIndex - 1;
			if (mCurLeftIdx < 0)
				mCurLeftIdx = mNumActivities - 1;
			loadFirstHats();
			
			// update mastery status if we mastered a lesson
			UpdateMasteryData();
			
			HatSelected(LhStatics.pActivityIndex, true);	// show the cards
			LhStatics.pLaunchedLesson = false;
			snIntroVO = _NotMasteredVO;
		}
		else
		{
			LhStatics.pCurLessonScrollIdx = 0;
			mCurLeftIdx = 0;
			loadFirstHats();
			snIntroVO = _ShortIntroVO;
		}
		
		// Hat scrolling stays disabled until the intro VO chain, the not-mastered VO or the decor
		// flight ends, and each of those re-enables it.
		DisableHatScroll();	// disable scroll buttons for intro or mastery swap
		ShowHatScroll();
		
		RsResourceManager.DestroyLoadScreen();			// Make sure the loading screen is off.
		mToolbarInterface.SetVisibility(true);		
		mIntro = true;
		
		// if this is the first time in, play the long version of the intro
		if (!LhStatics.pReturningUser)
		{
			mBunny.ResetFidget();
			SnChannel.Play(_LongIntroVO[0], "VO_Pool", true, gameObject);
		}
		else
		{
			// see if we have a new mastery to handle
			if (mNewMastery)
			{
				mToolbarInterface.SetInteractive(false);
				// before we enable anything, we'll check to see if this is a task that has been assigned
				TaskManager.CheckForTaskCompletion("LearningGame", "Any", 0);
				GetCurrentDecor(-1);
				// Clear the task reward once it has been consumed, so the next mastery falls back
				// to the sequential reward list.
				pTaskReward = "";
			}
			else
			{
				mBunny.ResetFidget();
				SnChannel.Play(snIntroVO, "VO_Pool", true, gameObject);
			}
		}
	}
	
	// process reaction to reading in reward list
	public void RewardListReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
	{
		// if it loaded then parse it
		if (inEvent == RsResourceLoadEvent.COMPLETE)
		{
			Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
			byte[] fileData = inFile as byte[];
			UtDebug.Assert(fileData != null, "File data is null for " + inURL);
			if (fileData == null)
				return;
			
			UtStatus lRet = UtDataIO.TableCollectionResAssign(fileData, tables);
			UtDebug.Assert(lRet == UtStatus.SUCCESS, "File " + inURL + " parse failed with error " + lRet);
			
			LhStatics.pRewardsTable = tables["tnRewards"];
			
			// get the reward index from disk
			LhStatics.pRewardIndex = PresentData.pInstance.Index;

			// now load the activity list
			LoadActivityList();			
		}
	}
		
	// Get the current decor from the data based on index
	public void GetCurrentDecor(int desiredDecor)
	{
		// if we asked for a specific decor then save the index to it
		// Added a string reference to the specific reward we are looking for (Task reward);
		if (desiredDecor != -1)
		{
			LhStatics.pRewardIndex = desiredDecor;
			pTaskReward = "";
		}
		
		// Field indices are looked up by column name, so renaming a column in TbRewards breaks
		// every lookup below.
		int nTFUnlockType = LhStatics.pRewardsTable.GetFieldIndex("tfType");
		int nTFRewardItems = LhStatics.pRewardsTable.GetFieldIndex("tfRewardItems");
		int nTFVO = LhStatics.pRewardsTable.GetFieldIndex("tfDialog");
		int nTFUnlockVal = LhStatics.pRewardsTable.GetFieldIndex("tfUnlock");
		int nTFScale = LhStatics.pRewardsTable.GetFieldIndex("tfScale");
		
		// get the current decor using the decor index
		// Default to looking for the next decor if no task reward was set
		bool findNextDecor = true;
		int nUnlockType = 0;
		
		// Search for a specific task reward if set
		if(pTaskReward != "" && pTaskReward != null)
		{
			mDecorName = pTaskReward;
			int nItem = LhStatics.pRewardsTable.FindRecord(0, nTFRewardItems, pTaskReward);
			if(nItem != -1)
			{
				findNextDecor = false;
				nUnlockType = LhStatics.pRewardsTable.GetValue<int>(nTFUnlockType, nItem);
				mDecorScale = LhStatics.pRewardsTable.GetValue<float>(nTFScale, nItem);
				mDecorVoName = LhStatics.pRewardsTable.GetValue<string>(nTFVO, nItem);
			}
			else
			{
				findNextDecor = true;
			}
		}
		
		if(findNextDecor)
		{
			int numRecords = LhStatics.pRewardsTable.GetRecordCount();
			// The reward index wraps to 0 once it passes the table's end, so rewards cycle through
			// the table in order. It is saved after each advance so the next mastery picks up the
			// next row.
			if (LhStatics.pRewardIndex >= numRecords)
			{
				LhStatics.pRewardIndex = 0;
			}
            UiConsole.WriteLine("Get item at index " + LhStatics.pRewardIndex);
			nUnlockType = LhStatics.pRewardsTable.GetValue<int>(nTFUnlockType, LhStatics.pRewardIndex);
			mDecorName = LhStatics.pRewardsTable.GetValue<string>(nTFRewardItems, LhStatics.pRewardIndex);
			mDecorVoName = LhStatics.pRewardsTable.GetValue<string>(nTFVO, LhStatics.pRewardIndex);
			mDecorScale = LhStatics.pRewardsTable.GetValue<float>(nTFScale, LhStatics.pRewardIndex);

			// advance the decor index
			LhStatics.pRewardIndex++;

			// save the updated index
			PresentData.pInstance.Index = LhStatics.pRewardIndex;
			PresentData.Save();
		}
		
		Debug.Log("mDecorName: " + mDecorName);
		// add this item to our inventory
		InventoryData.AddItem(mDecorName);
		InventoryData.Save();
		
		// check unlock type
		if (nUnlockType == 1)
		{
			// a 1 means the unlock type is a sound, which we have used for the disc
			mDecor = (GameObject)Object.Instantiate(_DiscDecor, _DiscDecor.transform.position, _DiscDecor.transform.rotation);
			mDecor.name = "DecorReward";
			
			if (mDecorManager != null)
			{
				DecorManager.DecorItem item = mDecorManager.GetItem(mDecorName);
				// if the item was found then set the sound
				if (item != null)
				{
					mDecorVo = item._Sound;
					mBunny.ResetFidget();
					SnChannel.Play(_MasteredVO, "VO_Pool", true, gameObject);
				}
				else
				{
					Debug.LogError("ERROR: CreateDragObject - Failed to find decor item: " + mDecorName);
				}
			}
			else
			{
				Debug.LogError("ERROR: CreateDragObject - No decor manager defined!!");
			}
		}
		else
		{
			if (mDecorManager != null)
			{
				DecorManager.DecorItem item = mDecorManager.GetItem(mDecorName);
				// if the item was found then get the object
				if (item != null)
				{
					mDecor = (GameObject)Object.Instantiate(item._Object, _DiscDecor.transform.position, _DiscDecor.transform.rotation);
					mDecor.name = "DecorReward";
					mDecor.transform.localScale = new Vector3(mDecorScale,mDecorScale,mDecorScale);
					mDecorVo = item._Sound;
					mBunny.ResetFidget();
					SnChannel.Play(_MasteredVO, "VO_Pool", true, gameObject);
				}
				else
				{
					Debug.LogError("ERROR: CreateDragObject - Failed to find decor item: " + mDecorName);
				}
			}
			else
			{
				Debug.LogError("ERROR: CreateDragObject - No decor manager defined!!");
			}
		}
	}
	
	// called when asset bundle for decor object is ready
	public void DecorAssetBundleReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
	{
		// if it loaded then parse it
		if (inEvent == RsResourceLoadEvent.COMPLETE)
		{
			RsBundle bundle = (RsBundle)inFile;
			mDecor = (GameObject)Object.Instantiate(bundle.Load(mDecorName),
												_DiscDecor.transform.position,
												_DiscDecor.transform.rotation);
			mDecor.name = "DecorReward";
			mDecor.transform.localScale = new Vector3(mDecorScale,mDecorScale,mDecorScale);
			
			// load the decor VO
			LoadDecorVO();
		}
	}
	
	// load decor VO
	private void LoadDecorVO()
	{
		// The VO name is expected as "bundle/asset". A name with no '/' makes assetName[1] throw.
		string[] assetName = mDecorVoName.Split('/');
		string bundle = assetName[0];
		mDecorVoName = string.Copy(assetName[1]);
		string path = "RS_DATA/" + bundle;
		RsResourceManager.Load(path, new RsResourceEventHandler(this,"DecorVoAssetBundleReady"));
	}
	
	// called when asset bundle for decor VO is ready
	public void DecorVoAssetBundleReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
	{
		if (inEvent == RsResourceLoadEvent.COMPLETE)
		{
			RsBundle bundle = (RsBundle)inFile;
			mDecorVo = (AudioClip)bundle.Load(mDecorVoName);
			mBunny.ResetFidget();
				
			SnChannel.Play(_MasteredVO, "VO_Pool", true, gameObject);
		}
	}
	
	// load first 3 hats
	private void loadFirstHats()
	{
		mHatsCreated=0;
		GameObject hatObject;
		
		// create first hat
		hatObject = CreateNewHat(1, mCurLeftIdx, 1);
        mHatList.Insert(0, hatObject);
		mHatsCreated++;
				
		// create second hat
		hatObject = CreateNewHat(2, mCurLeftIdx+1, 2);
		mHatList.Insert(1, hatObject);
		mHatsCreated++;
				
		// create third hat
		hatObject = CreateNewHat(3, mCurLeftIdx+2, 3);
        mHatList.Insert(2, hatObject);
		mHatsCreated++;
	}
	
	// create a new hat
	private GameObject CreateNewHat(int markerIdx, int ActIndex, int startPos)
	{
		GameObject hatObject;
		Texture hatTexture;
		AudioClip hatVo;
		
		int tfIconIdx = LhStatics.pActivityTable.GetFieldIndex("tfIcon");
		int tfVoIdx = LhStatics.pActivityTable.GetFieldIndex("tfVO");
		int tfAvatarIdx = LhStatics.pActivityTable.GetFieldIndex("tfGuest");
		
		// if we need to wrap the list, do so
		if (ActIndex >= mNumActivities)
		{
			// Wrap only once. This assumes ActIndex is below twice the activity count, which holds
			// for callers passing mCurLeftIdx+0..3 only while there are at least 3 activities.
			ActIndex -= mNumActivities;
		}
		
		hatTexture = FindActTexture(LhStatics.pActivityTable.GetValue<string>(tfIconIdx, ActIndex));
		hatVo = FindActVO(LhStatics.pActivityTable.GetValue<string>(tfVoIdx, ActIndex));

		hatObject = (GameObject)Object.Instantiate(_HatPrefab, 
									    _HatMarkers[markerIdx].transform.position, 
									    _HatMarkers[markerIdx].transform.rotation);
		hatObject.name = "Hat0" + mHatsCreated;
		UtUtilities.SetObjectTexture(hatObject, 0, hatTexture);
		LhMagicHat hat = (LhMagicHat)hatObject.GetComponent("LhMagicHat");
        hat.SetPos(startPos);
        hat.pIdx = ActIndex;
		hat.SetTextures(_HatNormalTexture, _HatHighlightTexture);
		hat.SetVo(hatVo);
		hat.SetLocked(false);
        hat.MoveHat(_HatMarkers[markerIdx].transform.position, startPos);
		mHatsCreated++;
        return hatObject;
    }

    public void ScrollLeft()
    {
		if (WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.UPDATE_TIMEOUT)
		{
			return;
		}
		
		// disable scroll buttons
		DisableHatScroll();
		
        // turn off hat selected state
        LhStatics.pActivityIndex = -1;
        mIdleMgr.ResetIdles();

        // hide cards
        HideCards();

		// The three tracked hats shift one marker left (1,2,3 to 0,1,2). Marker 0 is the
		// off-screen exit.
		int[] markers = { 0, 1, 2 };
        for (int i=0; i<3; i++)
        {
            GameObject hatObject = mHatList[i];
            LhMagicHat hat = (LhMagicHat)hatObject.GetComponent("LhMagicHat");
            hat.MoveHat(_HatMarkers[markers[i]].transform.position, markers[i]);
        }

        GameObject aHatObject;

		// load new hat at new position
		int idx = mCurLeftIdx + 3;
		if (idx >= mNumActivities)
		{
			idx -= mNumActivities;
		}

        // The new hat spawns at marker 4, off screen right, and slides in to marker 3. mHatList
        // holds only the three hats that stay visible.
        aHatObject = CreateNewHat(4, idx, 4);

		LhMagicHat hat2 = (LhMagicHat)aHatObject.GetComponent("LhMagicHat");
        hat2.MoveHat(_HatMarkers[3].transform.position, 3);

        // increment left most index
		mCurLeftIdx++;
		if (mCurLeftIdx >= mNumActivities)
		{
			mCurLeftIdx = 0;
		}
		
		// destroy the previously removed hat, then remove hat[0]
		if (mRemoved != null)
		{
			Object.Destroy(mRemoved);
		}
        // The hat pushed off the left is kept until its move ends, when HatDoneMoving destroys it.
        // If another scroll starts before that, the older one is destroyed here so only one
        // removed hat is ever pending.
        mRemoved = mHatList[0];
		mHatList.RemoveAt(0);
        mHatList.Insert(2, aHatObject);
    }

    public void ScrollRight()
    {
		if (WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.UPDATE_TIMEOUT)
		{
			return;
		}
		
		// disable scroll buttons
		DisableHatScroll();
		
        // selected state
        LhStatics.pActivityIndex = -1;
        mIdleMgr.ResetIdles();

        // hide cards
        HideCards();

		// move and reposition hats that are being redisplayed
		int[] markers = { 2, 3, 4 };
        for (int i=0; i<3; i++)
        {
            GameObject hatObject = mHatList[i];
            LhMagicHat hat = (LhMagicHat)hatObject.GetComponent("LhMagicHat");
            hat.MoveHat(_HatMarkers[markers[i]].transform.position, markers[i]);
        }

        GameObject aHatObject;

        // load the new hat
		int idx = mCurLeftIdx - 1;
		if (idx < 0)
		{
			idx += mNumActivities;
		}

        aHatObject = CreateNewHat(0, idx, 0);

		LhMagicHat hat2 = (LhMagicHat)aHatObject.GetComponent("LhMagicHat");
        hat2.MoveHat(_HatMarkers[1].transform.position, 1);

		// decrement left most index to wrap around the end of the table
		mCurLeftIdx--;
		if (mCurLeftIdx < 0)
		{
			mCurLeftIdx = mNumActivities - 1;
		}

		// destroy the previously removed hat, then remove the rightmost hat
		if (mRemoved != null)
		{
        	Object.Destroy(mRemoved);
		}
        // Mirror of ScrollLeft. The rightmost of the three listed hats slides off and is freed
        // later, and the new hat becomes the leftmost list entry.
        mRemoved = mHatList[2];
		mHatList.RemoveAt(2);
        mHatList.Insert(0, aHatObject);
	}

	public void HatDoneMoving(GameObject hat)
	{
		if (hat == mRemoved)
		{
			Object.Destroy(hat);
			mRemoved = null;
		}
	}
	
	// check to see if the lesson has been auto selected
	public void MouseUpHat(int ActIndex)
	{
		if (WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.UPDATE_TIMEOUT)
		{
			return;
		}

		HatSelected(ActIndex, false);	// not a forced hat selection
	}
	
	public void HatSelected(int ActIndex, bool bForce)
	{
		if (WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.UPDATE_TIMEOUT)
		{
			return;
		}

		// do not handle hat selection during intro
		if (mIntro == true && bForce == false)
		{
			return;
		}

		// see if we're re-selecting the same one
		if (ActIndex == LhStatics.pActivityIndex && bForce == false)
		{
			return;		// don't handle a new index until a new one is selected
		}

		// disable scroll buttons
		DisableHatScroll();
		
		if (!bForce)
		{
			SnChannel.Play(_SndHatSelect, "SFX_Pool", true, gameObject);
		}

        LhStatics.pActivityIndex = ActIndex;

        // save activityID for sub-games to use
        int tfActivityID = LhStatics.pActivityTable.GetFieldIndex("tfActivityID");
        LhStatics.pActivityID = LhStatics.pActivityTable.GetValue<int>(tfActivityID, ActIndex);
		
        int tfLessonTable = LhStatics.pActivityTable.GetFieldIndex("tfLessonTable");
        string lessonTableName = LhStatics.pActivityTable.GetValue<string>(tfLessonTable, ActIndex);
		LhStatics.pLessonTable = LhStatics.pLessonXML[lessonTableName];
		
        int numLessons = LhStatics.pLessonTable.GetRecordCount();
        int tfIcon = LhStatics.pLessonTable.GetFieldIndex("tfIcon");
		int tfLessonID = LhStatics.pLessonTable.GetFieldIndex("tfLessonID");
		
		GetLessonStatus();
		
        // With one lesson, only the middle card is shown. With two or three lessons, cards fill
        // from the left, and the third is re-enabled inside the loop when there are three.
        if (numLessons == 1)
        {
			mScrollCardLeft.SetVisibility(false);
			mScrollCardRight.SetVisibility(false);
            _CardList[0].active = false;
            _CardList[2].active = false;
            // show _CardList[1] with proper lesson icons
            Texture lessonIcon = FindLessonTexture(LhStatics.pLessonTable.GetValue<string>(tfIcon, 0));
            UtUtilities.SetObjectTexture(_CardList[1], 1, lessonIcon);
			int lessonID = LhStatics.pLessonTable.GetValue<int>(tfLessonID, 0);
			SetCardTexture(1, lessonID);
            LhMagicCard card = (LhMagicCard)_CardList[1].GetComponent("LhMagicCard");
            card.InitCard(0);	// save the lesson index for selection
        }
        else
        {
            if (numLessons <= 3)
            {
				mScrollCardLeft.SetVisibility(false);
				mScrollCardRight.SetVisibility(false);
				_CardList[2].active = false;

                for (int i = 0; i < numLessons; i++)
                {
                    _CardList[i].active = true;
                    Texture lessonIcon = FindLessonTexture(LhStatics.pLessonTable.GetValue<string>(tfIcon, i));
                    UtUtilities.SetObjectTexture(_CardList[i], 1, lessonIcon);
                    LhMagicCard card = (LhMagicCard)_CardList[i].GetComponent("LhMagicCard");
                    card.InitCard(i);     // save the lesson index for selection
					int lessonID = LhStatics.pLessonTable.GetValue<int>(tfLessonID, i);
					SetCardTexture(i, lessonID);
                }
            }
            else
            {
                if (!bForce)
                {
                    LhStatics.pCurLessonScrollIdx = 0;
                }
                for (int i = 0; i < 3; i++)
                {
                    _CardList[i].active = true;
                    // With more than 3 lessons, the window starts at the saved scroll index, so a
                    // return from a lesson shows the same three cards.
                    Texture lessonIcon = FindLessonTexture(LhStatics.pLessonTable.GetValue<string>(tfIcon, i + LhStatics.pCurLessonScrollIdx));
                    UtUtilities.SetObjectTexture(_CardList[i], 1, lessonIcon);
                    LhMagicCard card = (LhMagicCard)_CardList[i].GetComponent("LhMagicCard");
                    card.InitCard(i + LhStatics.pCurLessonScrollIdx);     // save the lesson index for selection
					int lessonID = LhStatics.pLessonTable.GetValue<int>(tfLessonID, i + LhStatics.pCurLessonScrollIdx);
					SetCardTexture(i, lessonID);
				}
				mCurLessonScrollIdx = LhStatics.pCurLessonScrollIdx;
			}
        }

		// we want to delay showing the scroll card buttons until the cards arrive
		
        mDisplayCards = true;
        mAwardPresent = false;
		if (LhStatics.pLaunchedLesson)
		{
	        mIdleMgr.ResetIdles();		// if returning from a lesson, don't wait until a hat is tapped
        	ShowCards();
		}
		else
		{
			mBunny.TapHat();	// delay display until hat body animation plays
		}
    }

	public void SetCardTexture(int i, int lessonID)
	{
		// get the mastery status for this lesson
		if (MasteryData.IsMastered(LhStatics.pActivityID, lessonID))
		{
			UtUtilities.SetObjectTexture(_CardList[i], 0, _CardMasteredTex);
		}
		else
		{
			UtUtilities.SetObjectTexture(_CardList[i], 0, _CardNormalTex);
		}
	}
	
    public void ScrollCardLeft()
    {
        mIdleMgr.ResetIdles();
        // When already at the first lesson, only the button states are fixed up. The window needs
        // 3 valid rows, which CardScroll assumes whenever the buttons are visible.
        if (mCurLessonScrollIdx == 0)
        {
            mScrollCardLeft.Disable();
            mScrollCardRight.Enable();
            return;
        }

        int tfLessonID = LhStatics.pLessonTable.GetFieldIndex("tfLessonID");
        int tfIcon = LhStatics.pLessonTable.GetFieldIndex("tfIcon");

        mCurLessonScrollIdx--;

        for (int i = 0; i < 3; i++)
        {
            _CardList[i].active = true;
            Texture lessonIcon = FindLessonTexture(LhStatics.pLessonTable.GetValue<string>(tfIcon, i + mCurLessonScrollIdx));
            UtUtilities.SetObjectTexture(_CardList[i], 1, lessonIcon);
            LhMagicCard card = (LhMagicCard)_CardList[i].GetComponent("LhMagicCard");
            card.InitCard(i + mCurLessonScrollIdx);     // save the lesson index for selection

			int lessonID = LhStatics.pLessonTable.GetValue<int>(tfLessonID, i + mCurLessonScrollIdx);
			SetCardTexture(i, lessonID);
        }

        if (mCurLessonScrollIdx == 0)
        {
            mScrollCardLeft.Disable();
            mScrollCardRight.Enable();
        }

        int numRecords = LhStatics.pLessonTable.GetRecordCount();
        // Example with 5 lessons and index 1: 1+3 is less than 5, so right scrolling stays
        // enabled.
        if (mCurLessonScrollIdx + 3 < numRecords)
        {
            mScrollCardRight.Enable();
        }
    }

    public void ScrollCardRight()
    {
        mIdleMgr.ResetIdles();
        int numRecords = LhStatics.pLessonTable.GetRecordCount();
        int tfIcon = LhStatics.pLessonTable.GetFieldIndex("tfIcon");
        // The last window starts at count-3. Example with 5 lessons: index 2 shows rows 2 to 4,
        // and a further right scroll is refused.
        if (mCurLessonScrollIdx + 3 >= numRecords)
        {
            mScrollCardLeft.Enable();
            mScrollCardRight.Disable();
            return;
        }

        mCurLessonScrollIdx++;

		int tfLessonID = LhStatics.pLessonTable.GetFieldIndex("tfLessonID");

        for (int i = 0; i < 3; i++)
        {
            _CardList[i].active = true;
            Texture lessonIcon = FindLessonTexture(LhStatics.pLessonTable.GetValue<string>(tfIcon, i + mCurLessonScrollIdx));
            UtUtilities.SetObjectTexture(_CardList[i], 1, lessonIcon);
            LhMagicCard card = (LhMagicCard)_CardList[i].GetComponent("LhMagicCard");
            card.InitCard(i + mCurLessonScrollIdx);     // save the lesson index for selection

			int lessonID = LhStatics.pLessonTable.GetValue<int>(tfLessonID, i + mCurLessonScrollIdx);
			SetCardTexture(i, lessonID);
		}

        if (mCurLessonScrollIdx + 3 >= numRecords)
        {
            mScrollCardLeft.Enable();
            mScrollCardRight.Disable();
        }

        if (mCurLessonScrollIdx > 0)
        {
            mScrollCardLeft.Enable();
        }
    }

    // one of the cards was selected, handle this card
    public void CardSelected(int lesson)
    {
		if (WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.UPDATE_TIMEOUT)
		{
			return;
		}

		// if we are in the intro, ignore the selection
		if (mIntro == true)
		{
			return;
		}
		
        mBunny.StopFidget();

		// disable buttons
		DisableHatScroll();
        SnChannel.Play(_SndCardSelect, "SFX_Pool", true, gameObject);

		LhStatics.pLessonIndex = lesson;
		LhStatics.pLaunchedLesson = true;
		LhStatics.pCurLessonScrollIdx = mCurLessonScrollIdx;

        int tfScene = LhStatics.pActivityTable.GetFieldIndex("tfScene");
        LhStatics.pSceneName = LhStatics.pActivityTable.GetValue<string>(tfScene, LhStatics.pActivityIndex);

        int tfActivityID = LhStatics.pActivityTable.GetFieldIndex("tfActivityID");
        LhStatics.pActivityID = LhStatics.pActivityTable.GetValue<int>(tfActivityID, LhStatics.pActivityIndex);

		// set or update common data
		CmLessonData.pActivityID = LhStatics.pActivityID;

        int tfLessonName = LhStatics.pLessonTable.GetFieldIndex("tfLessonName");
        CmLessonData.pLessonDisplayName = LhStatics.pLessonTable.GetValue<string>(tfLessonName, LhStatics.pLessonIndex);

        int tfLessonID = LhStatics.pLessonTable.GetFieldIndex("tfLessonID");
        CmLessonData.pLessonID = LhStatics.pLessonTable.GetValue<int>(tfLessonID, LhStatics.pLessonIndex);

        int tfContentCaptureFile = LhStatics.pLessonTable.GetFieldIndex("tfContentCaptureFile");
        CmLessonData.pContentFile = LhStatics.pLessonTable.GetValue<string>(tfContentCaptureFile, LhStatics.pLessonIndex) + ".xml";

        int tfContentCaptureTable = LhStatics.pLessonTable.GetFieldIndex("tfContentCaptureTable");
        CmLessonData.pContentTableName = LhStatics.pLessonTable.GetValue<string>(tfContentCaptureTable, LhStatics.pLessonIndex);

        int tfAssetBundle = LhStatics.pLessonTable.GetFieldIndex("tfAssetBundle");
        CmLessonData.pAssetBundleName = LhStatics.pLessonTable.GetValue<string>(tfAssetBundle, LhStatics.pLessonIndex) + ".unity3d";

        int tfMinQuestionPerRound = LhStatics.pLessonTable.GetFieldIndex("tfMinQuestionPerRound");
        CmLessonData.pMinQuestionsPerRound = LhStatics.pLessonTable.GetValue<int>(tfMinQuestionPerRound, LhStatics.pLessonIndex);

        int tfExposure = LhStatics.pLessonTable.GetFieldIndex("tfExposure");
        int nExposure = LhStatics.pLessonTable.GetValue<int>(tfExposure, LhStatics.pLessonIndex);
        // A tfExposure value of exactly 1 marks an exposure lesson. Any other value does not.
        CmLessonData.pIsExposure = (nExposure == 1) ? true : false;

        CmLessonData.pPlayTutorial = false;
		string tutorialKey = "A" + LhStatics.pActivityID + "L" + CmLessonData.pLessonID;
		// The tutorial key has the form "A<activityID>L<lessonID>". It must match the key added on
		// return in ReadActivityList, or the tutorial replays on every visit.
		CmLessonData.pPlayTutorial = !ProductData.TutorialComplete(tutorialKey);
		
		// mastered will be reset on return per the lesson
		CmLessonData.pCurMastered = false;
		// set whether it has been mastered
		CmLessonData.pPrevMastered = LhStatics.pMasteryStatus[LhStatics.pActivityID][CmLessonData.pLessonID];
		CmLessonData.pSetByLessonMenu = true;

        // determine next scene to run
		#region LIST OF EXISTING GAMES

		List<string> knownScenes = new List<string>();
		knownScenes.Add("CnDucky");
		knownScenes.Add("CnKite");
		knownScenes.Add("CnLadyBug");
		knownScenes.Add("LbLunchbox");
		knownScenes.Add("SbSoundbox");
		knownScenes.Add("PnBunny");
		knownScenes.Add("PnCow");
		knownScenes.Add("PnMonkey");
		knownScenes.Add("SrStoryRetell");
		knownScenes.Add("JgJigsaw");
		knownScenes.Add("DtDots");
		knownScenes.Add("BuBug");
		knownScenes.Add("CrCrates");
		knownScenes.Add("CpCritter");
		knownScenes.Add("PtToy");
		knownScenes.Add("SqChest");

		#endregion

		// Only scenes in this list are loaded. Picking a card for any other scene leaves the menu
		// as it was after the select sound, with the hat scroll buttons disabled.
		if (knownScenes.IndexOf(LhStatics.pSceneName) != -1)
		{
            mIdleMgr.StopIdles();

			HideHatScroll();
			HideCards();
			mToolbarInterface.SetVisibility(false);
            RsResourceManager.LoadLevel(LhStatics.pSceneName);
        }
    }

    public void PlayHatTap()
    {
        // One bunny tap does one job. Showing cards takes priority over awarding a present, and
        // each flag is cleared before it is acted on.
        if (mDisplayCards)
        {
			mDisplayCards = false;
            ShowCards();
        }
        else if (mAwardPresent)
        {
            mAwardPresent = false;
            AwardPresent();
        }
    }
    private void ShowCards()
    {
        // Cards live on layer 11. OR-ing the bit in leaves every other layer's visibility as it
        // was.
        _MainCamera.cullingMask |= 1 << 11; // re-enable layer 11, where the cards are, so they can be displayed
        SnChannel.Play(_SndHatSelect, "SFX_Pool", true, gameObject);
        ParticleEmitter emitter = (ParticleEmitter)_CardParticles.GetComponent(typeof(ParticleEmitter));
        emitter.Emit();

		mMovingCards = 0;
		mDoneMovingCards = 0;
				
        for (int i = 0; i < 3; i++)
        {
            if (_CardList[i].active)
			{
				mMovingCards++;
			}
			
			LhMagicCard card = (LhMagicCard)_CardList[i].GetComponent("LhMagicCard");
            card.ShowCard(_CenterMarker.transform.position, _CardMarkers[i].transform.position);
        }
    }

    private void HideCards()
    {
        // This assigns the whole mask rather than clearing one bit, so every other layer is
        // switched back on each time cards are hidden.
        _MainCamera.cullingMask = ~(1 << 11); // show all layers but layer 11, where the cards are, so they don't display
		// if the scroll buttons are null, this is the first hide
		if (mScrollCardLeft != null)
		{
        	mScrollCardLeft.SetVisibility(false);
        	mScrollCardRight.SetVisibility(false);
		}
    }

	private void HideHatScroll()
	{
		if (mScrollHatLeft != null)
		{
        	mScrollHatLeft.SetVisibility(false);
        	mScrollHatRight.SetVisibility(false);
		}
	}
	
	private void ShowHatScroll()
	{
		if (mScrollHatLeft != null)
		{
        	mScrollHatLeft.SetVisibility(true);
        	mScrollHatRight.SetVisibility(true);
		}
	}
	
	private void DisableHatScroll()
	{
		if (mScrollHatLeft != null)
		{
        	mScrollHatLeft.Disable();
        	mScrollHatRight.Disable();
		}
	}
	
	private void EnableHatScroll()
	{
		if (mScrollHatLeft != null)
		{
        	mScrollHatLeft.Enable();
        	mScrollHatRight.Enable();
		}
	}
	
	// card has moved using a spline path
	private void DoneRevealCard()
	{
		mDoneMovingCards++;		// increment count of cards done moving

		// Finishing work runs once, when the last active card reports in. mMovingCards counts only
		// active cards, but ShowCard is called on inactive ones too. If one of those reports, the
		// count can pass the target and this equality never matches.
		if (mDoneMovingCards == mMovingCards)
		{
			// scroll buttons should wait until all cards are done moving
			if (!mIntro)
			{
				EnableHatScroll();
			}
			
            if (mIntro == true)
            {
				if (!LhStatics.pReturningUser)
				{
                	SnChannel.Play(_LongIntroVO[2], "VO_Pool", true, gameObject);
				}
            }

            ParticleEmitter emitter = (ParticleEmitter)_CardParticles.GetComponent(typeof(ParticleEmitter));
            emitter.ClearParticles();
			
			int numLessons = LhStatics.pLessonTable.GetRecordCount();
			if (numLessons > 3)
			{
				mScrollCardLeft.SetVisibility(true);
				mScrollCardRight.SetVisibility(true);
				// Button states are set only at the two ends. At a middle index, both keep
				// whatever state they already had.
				if (mCurLessonScrollIdx == 0)
				{
					mScrollCardLeft.Disable();
					mScrollCardRight.Enable();
				}
				else if (mCurLessonScrollIdx + 3 >= numLessons)
				{
					mScrollCardLeft.Enable();
					mScrollCardRight.Disable();
				}
			}
		}
	}

    private void AwardPresent()
    {
        mCurrentPresent = 0;
        _Presents[mCurrentPresent].transform.position = _PresentStartMarker.transform.position;
        _Presents[mCurrentPresent].transform.localScale = _PresentStartMarker.transform.localScale;
        _Presents[mCurrentPresent].active = true;
        LhMagicPresent present = (LhMagicPresent)_Presents[mCurrentPresent].GetComponent("LhMagicPresent");
        present.ShowPresent(_PresentStartMarker.transform.position, _PresentEndMarker.transform.position);
    }
	
    public void DoneRevealPresent()
    {
		// start timer to delay decor display until bunny action is almost done
		mPresentTimer = 0.5f;
		mPresentTimerActive = true;
	}

	// handle decoration
	public void DecorSwap()
	{
		// play sound for present reveal
		SnChannel.Play(_SndPresent, "SFX_Pool", true, gameObject);
		// trigger twinkle effect
		
		if (_PresentParticles == null)
        {
            Debug.Log("_PresentParticles is null");
        }
		GameObject burstObject = (GameObject)Object.Instantiate(_PresentParticles, 
										_PresentParticles.transform.position, 
										_PresentParticles.transform.rotation);
		burstObject.name = "decorSparkle" + LhStatics.pRewardIndex;
		ParticleEmitter emitter = (ParticleEmitter)burstObject.GetComponent(typeof(ParticleEmitter));
        emitter.Emit();
		
        _Presents[mCurrentPresent].active = false;

		// move decor from present start to end
		mDecor.transform.position = _PresentEndMarker.transform.position;
		mDecor.transform.localScale = new Vector3(mDecorScale,mDecorScale,mDecorScale);
        mDecor.active = true;
		
		// start timer to delay spline movement
		mDecorTimer = 0.3f;
		mDecorTimerActive = true;
	}
	
	public void DecorMove()
	{
		// The spline component is added at run time. Update watches mEndReached on it to finish
		// the reward sequence.
		mDecorSpline = (SplineControl)mDecor.AddComponent("SplineControl");
		mDecorSpline.SplineObject = GameObject.Find("PfLhDecorSpline").transform;
		mDecorSpline.Speed = 1.5f;
		mDecorSpline.Looping = false;
		
		SnChannel.Play(mDecorVo, "VO_Pool", true, gameObject);
	}
	
    // set up mastery data
    public void SetUpMasteryStatus()
    {
        LhStatics.pMasteryStatus = new LhActivityStatus();
        int activityID, lessonID;

        int tfActivityID = LhStatics.pActivityTable.GetFieldIndex("tfActivityID");

        for (int i = 0; i < mNumActivities; i++)
        {
            // Mastery status is keyed by activity ID, then by lesson ID, never by table row index.
            activityID = LhStatics.pActivityTable.GetValue<int>(tfActivityID, i);
            LhStatics.pMasteryStatus[activityID] = new LhLessonStatus();

            int tfLessonTable = LhStatics.pActivityTable.GetFieldIndex("tfLessonTable");
            string lessonTableName = LhStatics.pActivityTable.GetValue<string>(tfLessonTable, i);
            UtDebug.Assert(lessonTableName != null, "LESSON TABLE NAME IS NULL!!");

            UtTable lessonTable = null;
            // Need to make sure we can find the lesson table
            if (LhStatics.pLessonXML.TryGetValue(lessonTableName, out lessonTable))
            {
                int tfLessonID = lessonTable.GetFieldIndex("tfLessonID");
            
                int numLessonsPerActivity = lessonTable.GetRecordCount();
                for (int j = 0; j < numLessonsPerActivity; j++)
                {
                    lessonID = lessonTable.GetValue<int>(tfLessonID, j);
                    LhStatics.pMasteryStatus[activityID][lessonID] = false;
                }
            }
            else
            {
                Debug.LogError("ERROR: TABLE NOT FOUND: " + lessonTableName);
            }
            
        }
    }
	
    // read in lesson status
    public void GetLessonStatus()
    {
    }

    public void UpdateMasteryData()
    {
		int activityID = LhStatics.pActivityID;
		int lessonID = CmLessonData.pLessonID;
		
		// Only a new mastery is recorded. A lesson that isn't mastered this time leaves any
		// earlier mastery untouched.
		if (CmLessonData.pCurMastered)
        {
			mNewMastery = true;			// flag mastery to process in ReadActivityList
			LhStatics.pMasteryStatus[activityID][lessonID] = CmLessonData.pCurMastered;		// true
			MasteryData.AddLesson(activityID, lessonID);
            
            MasteryData.Save();
        }
		else
		{
			mNewMastery = false;
		}
    }

    // handle Sound Events
    public void OnSnEvent(SnEvent sndEvent)
    {
		if (WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.UPDATE_TIMEOUT)
		{
			return;
		}

        // STOPPED counts as finished, so skipping a VO with the space key still advances the intro
        // chain.
        if (sndEvent.mType == SnEventType.COMPLETE || sndEvent.mType == SnEventType.STOPPED)
        {
            // Long intro sequence for first-time users: VO 0, then 1 (forces the second activity's
            // hat), then 2 (after the cards land), then 3, then the short intro. Each step runs
            // only while mIntro is still set.
            if (sndEvent.mClip == _LongIntroVO[0])
            {
                if (mIntro == true)
                {
					EnableHatScroll();
					mScrollHatLeft.StartFlashing(1.0f, 10, false);
                    mScrollHatRight.StartFlashing(1.0f, 10, false);

					mBunny.ResetFidget();
                    SnChannel.Play(_LongIntroVO[1], "VO_Pool", true, gameObject);
                }
            }
            else if (sndEvent.mClip == _LongIntroVO[1])
            {
                if (mIntro == true)
                {
                    mScrollHatLeft.StopFlashing();
                    mScrollHatRight.StopFlashing();
					DisableHatScroll();
                    mBunny.ResetFidget();
                    HatSelected(1, true);    // force first selection
                }
            }
            else if (sndEvent.mClip == _LongIntroVO[2])
            {
                if (mIntro == true)
                {
                    mBunny.ResetFidget();
                    SnChannel.Play(_LongIntroVO[3], "VO_Pool", true, gameObject);
                }
            }
            else if (sndEvent.mClip == _LongIntroVO[3])
            {
                if (mIntro == true)
                {
					HideCards();
                    LhStatics.pActivityIndex = -1;      // reset activity index after the intro

                    mBunny.ResetFidget();
                    SnChannel.Play(_ShortIntroVO, "VO_Pool", true, gameObject);
                }
            }
            else if (sndEvent.mClip == _ShortIntroVO)
            {
                // The short intro is the last step of the intro. Only here is the first-visit
                // tutorial flag recorded and input handed to the player.
                if (mIntro == true)
                {
					LhStatics.pReturningUser = true;	// returning user
                    mToolbarInterface.SetInteractive(true);
					EnableHatScroll();
                    mIdleMgr.StartIdles();
                    mBunny.ResetFidget();
                    mIntro = false;

                    LhStatics.pActivityIndex = -1;      // reset activity index after the intro

					// set tutorial for this interface
					ProductData.AddTutorial("LearningHouse");
                }
            }
            else if (sndEvent.mClip == _MasteredVO)
            {
				// sequence a present and a present reveal
                mAwardPresent = true;
                mDisplayCards = false;
                mBunny.TapHat();            // play some animation to trigger showing the present
            }
            else if (sndEvent.mClip == _NotMasteredVO)
            {
                EnableHatScroll();
                mToolbarInterface.SetInteractive(true);
                mIdleMgr.StartIdles();
                mBunny.ResetFidget();
                mIntro = false;
            }
        }
    }

    // use this to process clicks from the toolbar
    public void ProcessClicked(UiItem item)
    {
        if (WiiFrameUpdate.pWiiSystemFlags == WiiSystemFlags.UPDATE_TIMEOUT)
        {
            return;
        }

        string btnName = item.GetName();

        if (btnName == "HelpBtn")
        {
            PlayHelp();
        }
        else if (btnName == "BackBtn")
        {
            HandleExit();
        }
    }
	
	public void HandleExit()
	{
        HideHatScroll();
        HideCards();
		// shut down idle manager
        mIdleMgr.StopIdles();
        mToolbarInterface.SetVisibility(false);
    	AvAvatar.pStartLocation = "PfMarker_LearningHouseExit";
        RsResourceManager.LoadLevel("Neighborhood");
	}

    public void PlayHelp()
    {
        mIdleMgr.ResetIdles();
        // Help clips are played in turn and wrap back to the first after the last.
        SnChannel.Play(_HelpVOs[mHelpIdx], "VO_Pool", -10, false, gameObject);
		mHelpIdx++;
		if (mHelpIdx >= _HelpVOs.Length)
		{
			mHelpIdx = 0;
		}
    }
	
	// get activity vo
    private AudioClip FindActVO(string strName)
    {
        int i = 0;
        for (; i < _ActVoList.Length && _ActVoList[i].name != strName; i++)
        {

        }
        // An unknown name falls back to the first entry in the list. These lookups require a
        // non-empty list, and each entry must be non-null.
        if (i >= _ActVoList.Length)
        {
            return _ActVoList[0];
        }
        return _ActVoList[i];
    }
	
	// get activity icon texture
    private Texture FindActTexture(string strName)
    {
        int i = 0;
        for (; i < _ActIconList.Length && _ActIconList[i].name != strName; i++)
        {

        }
        if (i >= _ActIconList.Length)
        {
            return _ActIconList[0];
        }
        return _ActIconList[i];
    }
	
	// get lesson icon texture
    private Texture FindLessonTexture(string strName)
    {
        int i = 0;
        for (; i < _LessonIconList.Length && _LessonIconList[i].name != strName; i++)
        {

        }
        if (i >= _LessonIconList.Length)
        {
            return _LessonIconList[0];
        }
        return _LessonIconList[i];
    }
}
