/*
 * Runs a two-round sorting activity: answer pictures sit in four clouds and are dragged onto one
 * of two baskets hung from balloons, and each drop is checked against the group the picture came
 * from. Start puts a click shield over the screen, then chains asynchronous callbacks by method
 * name: AssetBundleReady, then ContentManagerReady, then ContentFileReady, which calls
 * ReadItemContent to fill the baskets and clouds and play the long intro VO. OnSnEvent sequences
 * the voice clips by which clip just ended, using mPromptId and the intro and instruction flags.
 * Update animates the balloons and clouds, moves or returns the dragged item, judges drops, and
 * runs the idle and highlight timers. After four answers and their result VO the balloons rise,
 * and NextRound either loads the second round or lets the content manager decide between the done
 * and incomplete dialogs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ----------------------------------------------------------------------
//  Controller for the crates lesson
// ----------------------------------------------------------------------
public class UiCrMain : UiInterface
{
	// ------------------------------------------------------------------
	// Member variables                                                  
    // ------------------------------------------------------------------

	private const float IDLE_TIME = 35.0f;

    /// <summary>
    /// Both dialogs are components on the PfUiXsAppButtons object, fetched in Start; EndRound shows
    /// exactly one of them.
    /// </summary>
    protected UiXsDoneDB mDoneDB;
    protected UiXsIncompleteDB mIncompleteDB;

	// toolbar buttons
    private UiXsAppButtons mToolbarInterface;

    // done button item pointer
    private UiItem mDoneButton;

	/// <summary>
	/// Animates while directions play and is non-interactive during that time, so a click cannot
	/// restart the directions mid-clip.
	/// </summary>
	private UiAnim2D mSpeakerButton;

	/// <summary>
	/// Full-screen 800x600 button that EnableClickShield inserts on top of every other item to
	/// swallow input; DisableClickShield removes it again.
	/// </summary>
	private UiButton mClickShield;

	/// <summary>
	/// Index roles as used below: [0] is shown after a correct drop, [3] after a wrong one, and [1]
	/// and [2] alternate while blinking, with [2] as the resting basket look.
	/// </summary>
	public Texture[] _BasketTextures;

	//idle timer
	private float mIdleTimer = IDLE_TIME;
	/// <summary>
	/// Counts down only while true; ResetIdleTimer re-arms it to IDLE_TIME seconds.
	/// </summary>
	private bool mIdleTimerActive = false;

	//highlight timer
	private float mHighlightTimer = 0.55f;
	/// <summary>
	/// Blink period in seconds: HighlightTimerHandler swaps the basket texture each time the timer
	/// runs out.
	/// </summary>
	private float mHighlightTimerDuration = 0.55f;
	private bool mHighlightTimerActive = false;

	/// <summary>
	/// Sine phases for the idle bobbing in Update; mAng drives balloon pair 0/1, mAng2 drives pair
	/// 2/3, and each cloud and background balloon has its own phase.
	/// </summary>
	private double mAng = 0.0;
	private double mAng2 = 0.0;
	/// <summary>
	/// Resting Y of each background balloon, captured in Initialize so the bobbing offset never
	/// accumulates.
	/// </summary>
	private float[] mBgBaloonItemsPosY;
	private double[] mCloudAng = new double[4];
	private double[] mBgBaloonAng = new double[5];

    protected CmMCManyToMany mContent;
    protected RsBundle mAssets;
    protected List<string> mPromptVoNames;
    protected AudioClip[] mPromptVo;
	
	/// <summary>
	/// Cloud backgrounds; child 0 of each is its BtnCrCloud button, which in turn holds the answer
	/// picture.
	/// </summary>
	private UiItem [] mCloudItems;
	/// <summary>
	/// Start positions of the clouds, used to put them back after the balloon animation slides them
	/// sideways.
	/// </summary>
	private Vector2 [] mCloudItemCoords;
	/// <summary>
	/// Interleaved pairs: even slots are display balloons and odd slots are the baskets
	/// BtnCrBasket1 and BtnCrBasket2.
	/// </summary>
	private UiItem [] mBaloonItems;
	private UiItem [] mBgBaloonItems;
	/// <summary>
	/// Resting Y for display balloons ([0]) and baskets ([1]); Update overwrites both when a rise
	/// or descent stops, keeping the baskets 230 below the balloons in value.
	/// </summary>
	private float [] mBaloonsInitPosY = { -430, -200 };

	private UiRoundIndicator mRoundIndicatorManager;

    // CM interface
    private CmInterface mCM;
    private CmRK mCMRK;

	//Playing intro VO flag
	private bool mPlayingIntro = false;

	//Playing answer VO flag
	private bool mPlayingAnswer = false;

	/// <summary>
	/// Name of the cloud or basket last hovered; it is acted on only when _SelectedSFX finishes,
	/// and then cleared.
	/// </summary>
	private string mCurrentOverItemName = null;

	//VO clips
	public AudioClip _LongIntroVO;
	public AudioClip _ShortIntroVO;

	public AudioClip _WinVO;

	public AudioClip _BackgroundMusic;

	public AudioClip [] _LoseVOs;
	
	/// <summary>
	/// True while the round's instructions are running; it allows the prompt chain in OnSnEvent to
	/// move on from basket 1 to basket 2.
	/// </summary>
	private bool mPlayInstructions;
	/// <summary>
	/// Which of the four prompt clips (0-3) is expected to end next, so OnSnEvent can tell a
	/// chained prompt from one replayed by hovering.
	/// </summary>
	private int mPromptId;

	//Highlight item
	private UiItem mHighlightItem = null;

	//Trigger next round
	private bool mNextRound = false;
	
	/// <summary>
	/// Pixels per frame for the balloon animation: +5 descends the balloons and -5 raises them.
	/// </summary>
	private int mBaloonsSpeed;
	
	private bool mAnimateBaloons = false;
		

	//Used to avoid dragging and dropping items on the same frame
	private bool mPickedUpItemThisFrame = false;
	
	//Dragable item
	private UiItem mDragItem = null;
	
	// Scoring variables
	private int mCorrectAnswers = 0;
	/// <summary>
	/// Drops made this round; the fourth drop shields input, and the end of its result VO raises
	/// the balloons.
	/// </summary>
	private int mAnsweredQuestions = 0;
	
	private int mCurrentRoundNum = 0;
	private int mMinNumQuestionsPerRound;
	
	/// <summary>
	/// While true, Update eases the dragged item back to mItemInitPos instead of following the
	/// mouse.
	/// </summary>
	private bool mDropBack = false;
	private Vector2 mItemInitPos;
	private bool mPlaySFX = true;
	
	//Idle VO
	public AudioClip _IdleVO;
	
	//Help VOs
	public AudioClip [] _HelpVOs;
	
	//Instruction VOs
	public AudioClip [] _DirectionsVOs;
	

	// UI sounds
	public AudioClip _PickupSFX;
	public AudioClip _SelectedSFX;
	public AudioClip _CorrectSFX;
	public AudioClip _WrongSFX;
	public AudioClip _WinSFX;
	
	// Prompts
	private AudioClip [] mCurrentPromptVOs;
	
	/// <summary>
	/// Maps each answer's VO resource name to its group index (0 or 1). Names must be unique in a
	/// round, because Dictionary.Add throws on a repeated key.
	/// </summary>
	private Dictionary<string, int> mAnswers;
	
	// ------------------------------------------------------------------
	// Member functions                                                  
	// ------------------------------------------------------------------
	
	public UiCrMain()
	{

	}
	
	// ----------------------------------------------------------------------
	//  Initialize() - Called when the interface is initialized
	// ----------------------------------------------------------------------
	public override void Initialize()
	{
		Debug.Log("Initialize");
        base.Initialize();

		// Stays hidden until ReadItemContent has loaded the first round's content.
		SetVisibility(false);

		mCurrentRoundNum = 0;
				
		mSpeakerButton = (UiAnim2D) FindItem("BtnCrSpeaker");
		
		// Each BtnCrCloud button is moved under its CrCloudBkg item at local offset (5,5), and the
		// cloud's start position is recorded.
		mCloudItemCoords = new Vector2[4];
		mCloudItems = new UiItem[4];
		for(int i = 0; i < mCloudItems.Length; i++)
		{
			mCloudItems[i] = FindItem("CrCloudBkg" + (i + 1).ToString());
			UiItem tmpChild = FindItem("BtnCrCloud" + (i + 1).ToString());
			RemoveItem(tmpChild);
			
			tmpChild.SetPosition(5, 5);
			tmpChild.SetPosition(5, 5);
			
			mCloudItems[i].AddChildItem(tmpChild);
			mCloudItemCoords[i] = mCloudItems[i].GetPosition();
			mCloudItems[i].SetVisibility(false);
			tmpChild.SetVisibility(false);
		}
		
		// Loop step is 2 and idx counts 1,2, so the result is [0]=CrDisplayBaloon1,
		// [1]=BtnCrBasket1, [2]=CrDisplayBaloon2, [3]=BtnCrBasket2.
		mBaloonItems = new UiItem[4];
		int idx = 0;
		for(int i = 0; i < mBaloonItems.Length; i+=2)
		{
			++idx;
			
			mBaloonItems[i] = FindItem("CrDisplayBaloon" + idx.ToString());
			mBaloonItems[i + 1] = FindItem("BtnCrBasket" + idx.ToString());
		}
		
		mBgBaloonItemsPosY = new float[5];
		mBgBaloonItems = new UiItem[5];
		for(int i = 0; i < mBgBaloonItems.Length; i++)
		{
			mBgBaloonItems[i] = FindItem("CrBaloon" + (i + 1).ToString());
			mBgBaloonItemsPosY[i] = mBgBaloonItems[i].GetPosition().y;
		}
		
		// The round indicator is found in the scene by name, not among this interface's items.
		mRoundIndicatorManager = (UiRoundIndicator) GameObject.Find("PfRoundIndicator").GetComponent("UiRoundIndicator");
	}

    private void InitializeContent()
    {
        Debug.Log("InitializeContent");

        // Built-in defaults, used only when the lesson menu has not already set the lesson data.
        if( !CmLessonData.pSetByLessonMenu )
        {
            CmLessonData.pContentFile = "CratesContent.xml";
            CmLessonData.pContentTableName = "CratesContentShapes";
            CmLessonData.pMinQuestionsPerRound = 4;
            CmLessonData.pAssetBundleName = "ContentShapesColors.unity3d";
        }
    }

	public override void Start()
	{
		Debug.Log("Start");
        base.Start();

		mCorrectAnswers = 0;
		
        mDoneDB = (UiXsDoneDB) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
        mIncompleteDB = (UiXsIncompleteDB) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");
		
		//Start playing background sounds
		SnIChannel channel = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
		// Music loops on its own pool, so stopping the VO_Pool in PlayRoundInstructions leaves it
		// playing.
		channel.pLoop = true;
		
        mClickShield = AddButton(new Rect(0f, 0f, 800, 600), 1);

        mToolbarInterface = (UiXsAppButtons) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
        
		mToolbarInterface.SetInteractive(false);
        mToolbarInterface.SetVisibility(false);

        // Input and toolbar stay blocked through loading and the intro; the shield is removed once
        // the intro ends or is skipped.
        EnableClickShield();

        InitializeContent();

        //Load asset bundle
        string bundleURL = "RS_CONTENT/Assets/" + CmLessonData.pAssetBundleName;
        // The handler names AssetBundleReady as its callback, so renaming that method breaks
        // loading.
        RsResourceManager.Load(bundleURL, new RsResourceEventHandler(this, "AssetBundleReady"));
	}

	//Proceed with the activity after the asset bundle is loaded
	public void AssetBundleReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
	{
		// Progress and other events are ignored; the rest of setup starts only on COMPLETE.
		if(inEvent == RsResourceLoadEvent.COMPLETE)
		{
			mAssets = (RsBundle) inFile;
			Debug.Log("Loaded assets bundle: " + mAssets.name);

            // create and initialize the CM
            mCM = new CmInterface();
            // The content manager calls back to ContentManagerReady by name on this game object.
            mCM.InitCM(gameObject, "ContentManagerReady");
		}
	}

    public void ContentManagerReady()
    {
        mMinNumQuestionsPerRound = mCM.GetMinQuestionsPerRound();
        Debug.Log("mMinNumQuestionsPerRound: " + mMinNumQuestionsPerRound);

        // The two rounds here match NextRound, which ends the activity once mCurrentRoundNum
        // reaches 2.
        mRoundIndicatorManager.SetNumRounds(2);
		mRoundIndicatorManager.Initialize();
		
        mCM.BeginRound();

		LoadItemContent();
    }
	
	private void LoadItemContent()
	{
		Debug.Log("LoadItemContent");

        // load content file, if not loaded already
        mCM.LoadContentFile("ContentFileReady");
	}

	public void ContentFileReady()
	{
		ReadItemContent();
	}
	
	private void ReadItemContent()
	{
        // layout
        string[] layout = new string[] { "85x85" };

        string[] modes = new string[] {"Host"};

        Dictionary<string, object> optionalDataFields = new Dictionary<string, object>();
        // The indexing below assumes at most two groups of at most two answers, which fill the
        // four prompt slots and the four cloud slots.
        optionalDataFields.Add("NumCorrect", 2);
        optionalDataFields.Add("NumDistract", 0);
        optionalDataFields.Add("UseDisplay", true);
        optionalDataFields.Add("AllowDups", true);

        // get content
        mContent = mCM.GetContent<CmMCManyToMany>(2, true, "MCContentMany", modes, layout, optionalDataFields);
		
		// Rebuilt on every round, so the answer lookup holds only the current round's items.
		mAnswers = new Dictionary<string, int>();
		mAnsweredQuestions = 0;
		
		mRoundIndicatorManager.SetInProgress(mCurrentRoundNum);
		
		mCurrentPromptVOs = new AudioClip[4];
		
		// populate UI elements with bundle assets
		string soundPath;
		// Group i supplies prompt clips for slots 2i and 2i+1 and its picture goes into basket
		// mBaloonItems[2i+1]. For example, group 1 fills prompts 2 and 3 and basket BtnCrBasket2.
		for (int i = 0; i < mContent.pGroupList.Length; i++)
		{
			//Sound
			soundPath = mContent.pGroupList[i].pPrompt.pAudio["Host"][0];
			mCurrentPromptVOs[i*2] = (AudioClip)mAssets.Load(soundPath);
			
			soundPath = mContent.pGroupList[i].pPrompt.pAudio["Host"][1];
			mCurrentPromptVOs[i*2+1] = (AudioClip)mAssets.Load(soundPath);
			
			
			//Image

			UiItem tmpItem = new UiItem(this, (Texture) mAssets.Load(mContent.pGroupList[i].pDisplayArea.pImage["85x85"]), 25f, 80f, 20);
			
			mBaloonItems[i*2+1].AddChildItem(tmpItem);
			tmpItem.SetInteractive(false);
        }
		
		UiItem [] tmpChildrenItems = new UiItem[4];
		
        // Each answer picture is named by its VO resource. That one name later loads the clip on
        // hover and finds the group in mAnswers. Cloud slot i*2+j is moved back to its recorded
        // position and shown.
        for (int i = 0; i < mContent.pGroupList.Length; i++ )
        {
            // choices
            CmQuestionItem question = mContent.pGroupList[i];
            for (int j = 0; j < question.pAnswerList.Count; j++ )
            {
                CmAnswerItem choice = question.pAnswerList[j];
				
                // image: first key
                UiItem tmpChild = new UiItem(this, (Texture)mAssets.Load(choice.pImage["85x85"]), 35f, 20f, 20);
				RemoveItem(tmpChild);
				
				string answerResource = mContent.pGroupList[i].pAnswerList[j].pVo["Host"][0];
				tmpChild.SetName(answerResource);

				mAnswers.Add(answerResource, i);

				tmpChildrenItems[i *2+ j] = tmpChild;

				tmpChild.SetInteractive(false);
				
				int tmpCloudIndex = i*2+j;
				
				mCloudItems[tmpCloudIndex].SetPosition(mCloudItemCoords[tmpCloudIndex].x, mCloudItemCoords[tmpCloudIndex].y);
				mCloudItems[tmpCloudIndex].SetVisibility(true);
				mCloudItems[tmpCloudIndex].FindChildItemAt(0).SetVisibility(true);
            }
        }
		
		// Shuffles the pictures so a cloud's position does not give away which group an answer
		// belongs to.
		tmpChildrenItems = RandomizeCloudItemsOrder(tmpChildrenItems);
		
		for(int i = 0; i < mCloudItems.Length; i++)
		{
			// Child 0 of a cloud background is its BtnCrCloud button, so each picture ends up as
			// that button's child.
			mCloudItems[i].FindChildItemAt(0).AddChildItem(tmpChildrenItems[i]);
		}
		
		// Balloons descend until basket 1's display balloon reaches y = -130; see Update.
		moveBaloons(true);
		
		SetVisibility(true);
		
		mToolbarInterface.SetVisibility(true);
		mToolbarInterface.SetInteractive(true);

		RsResourceManager.DestroyLoadScreen();

		// When this clip ends, OnSnEvent calls PlayRoundInstructions.
		SnChannel.Play(_LongIntroVO, "VO_Pool", 0, true, gameObject);
		
		mPlayingIntro = true;
	}
	
	private UiItem [] RandomizeCloudItemsOrder(UiItem [] srcItems)
	{
		List<UiItem> tmpSource = new List<UiItem>();
		for(int i = 0; i < srcItems.Length; i++)
		{
			tmpSource.Add(srcItems[i]);
		}
		
		UiItem [] tmpDst = new UiItem[srcItems.Length];
		
		for(int i = 0; i < tmpDst.Length; i++)
		{
			// The integer Random.Range excludes its upper bound, so tmpId is always a valid index.
			// Removing the drawn item gives a shuffle without repeats; 4 items give 4 draws from
			// 4, 3, 2 and 1.
			int tmpId = UnityEngine.Random.Range(0, tmpSource.Count);
			
			tmpDst[i] = tmpSource[tmpId];
			
			tmpSource.RemoveAt(tmpId);
		}
		
		return tmpDst;
	}

	// ----------------------------------------------------------------------
	//  OnSnEvent() - Called when a sound event occurs
	// ----------------------------------------------------------------------
	public void OnSnEvent(SnEvent sndEvent)
	{
		// Complete, interrupted and aborted clips are all handled the same way, so the chain still
		// advances when a clip is cut off.
		if(sndEvent.mType == SnEventType.COMPLETE || sndEvent.mType == SnEventType.INTERRUPTED || sndEvent.mType == SnEventType.ABORTED)
		{
			if(sndEvent.mClip == _LongIntroVO)
			{
				PlayRoundInstructions();
				ResetIdleTimer();
			}
			else if(sndEvent.mClip == _SelectedSFX)
			{
				if(mCurrentOverItemName != null)
				{
					// Hovering a basket plays its first prompt with mPromptId 0 or 2. That lets
					// the chain add the basket's second prompt; without mPlayInstructions, the
					// second prompt's end only stops the highlight.
					if(mCurrentOverItemName == "BtnCrBasket1")
					{
						if(mPlayingAnswer)
							mHighlightItem.SetTexture(_BasketTextures[2]);
						
						if(mPlayInstructions)
							StopSpeakerAnim();
						SnChannel.Play(mCurrentPromptVOs[0], "VO_Pool", 5, true, gameObject);

						StartHighlight(mBaloonItems[1]);
						mPromptId = 0;
					}
					else if(mCurrentOverItemName == "BtnCrBasket2")
					{
						if(mPlayingAnswer)
							mHighlightItem.SetTexture(_BasketTextures[2]);
						
						if(mPlayInstructions)
							StopSpeakerAnim();
						SnChannel.Play(mCurrentPromptVOs[2], "VO_Pool", 5, true, gameObject);

						StartHighlight(mBaloonItems[3]);
						mPromptId = 2;
					}
					else if(mCurrentOverItemName == "BtnCrCloud1" || mCurrentOverItemName == "BtnCrCloud2" || mCurrentOverItemName == "BtnCrCloud3" || mCurrentOverItemName == "BtnCrCloud4")
					{
						// Hovering a cloud plays the VO named by its picture, but only while
						// nothing is being dragged.
						if(mPlayingAnswer)
							mHighlightItem.SetTexture(_BasketTextures[2]);
						
						StopHighlight();
						
						if(mDragItem == null)
						{
							if(mPlayInstructions)
								StopSpeakerAnim();

							SnChannel.Play((AudioClip)mAssets.Load(FindItem(mCurrentOverItemName).FindChildItemAt(0).GetName()), "VO_Pool", 5, true, gameObject);
						}
					}
				}
				
				mCurrentOverItemName = null;
			}
			else if(sndEvent.mClip == _CorrectSFX || sndEvent.mClip == _WrongSFX)
			{
				// Returns the basket to its resting texture once the correct or wrong sound ends.
				mHighlightItem.SetTexture(_BasketTextures[2]);
			}
			else if(sndEvent.mClip == _WinVO || sndEvent.mClip == _LoseVOs[0] || sndEvent.mClip == _LoseVOs[1])
			{
				mPlayingAnswer = false;
				
				// mNextRound makes Update call NextRound when the rising balloons stop.
				if(mAnsweredQuestions == 4)
				{
					Debug.Log("set next round");
					mAnsweredQuestions = 0;
				
					moveBaloons(false);
					mNextRound = true;
					
					mRoundIndicatorManager.SetComplete(mCurrentRoundNum);
				}
			}
			else if(sndEvent.mClip == _DirectionsVOs[0])
			{
				// Directions come in two parts: the end of part 0 starts part 1.
				SnChannel.Play(_DirectionsVOs[1], "VO_Pool", 5, true, gameObject);
			}
			else if(sndEvent.mClip == _DirectionsVOs[1])
			{
				// The first directions to finish after the intro remove the click shield and end
				// the intro state.
				if(mPlayingIntro)
				{
					StopSpeakerAnim();
					
					DisableClickShield();
					
					mPlayingIntro = false;
					mPlayInstructions = true;
				}

				SnChannel.Play(mCurrentPromptVOs[0], "VO_Pool", 5, true, gameObject);
				
				StartHighlight(mBaloonItems[1]);
			}
			else if(sndEvent.mClip == mCurrentPromptVOs[0] && mPromptId == 0)
			{
				// With instructions running, the chain goes prompt 0 to 1, then highlights basket
				// 2 and plays 2 to 3, and the end of 3 stops the speaker animation.
				SnChannel.Play(mCurrentPromptVOs[1], "VO_Pool", 5, true, gameObject);

                mPromptId = 1;
			}
			else if(sndEvent.mClip == mCurrentPromptVOs[2] && mPromptId == 2)
			{
				SnChannel.Play(mCurrentPromptVOs[3], "VO_Pool", 5, true, gameObject);

                mPromptId = 3;
			}
			else if(mPlayInstructions && sndEvent.mClip == mCurrentPromptVOs[1] && mPromptId == 1)
			{
				StartHighlight(mBaloonItems[3]);
				SnChannel.Play(mCurrentPromptVOs[2], "VO_Pool", 5, true, gameObject);

                mPromptId = 2;
			}
			else if(mPlayInstructions && sndEvent.mClip == mCurrentPromptVOs[3] && mPromptId == 3)
			{
				StopSpeakerAnim();
			}
			else if(sndEvent.mClip == mCurrentPromptVOs[1] || sndEvent.mClip == mCurrentPromptVOs[3])
			{
				// Reached outside the instruction chain, after a hovered basket's second prompt,
				// so only the blinking stops.
				StopHighlight();
			}
			else if(sndEvent.mClip == _IdleVO)
			{
				ResetIdleTimer();
			}
		}
	}

	// ----------------------------------------------------------------------
	//  ProcessMouseDown()
	// ----------------------------------------------------------------------
	public override void ProcessMouseDown(UiItem item)
	{
		// While something is being dragged, pressing a cloud only shows its selected state.
		if(mDragItem != null)
		{
			if(item.GetName().StartsWith("BtnCrCloud"))
			{
				item.SetState(UiItemState.STATE_SELECTED, true);
			}
		}
	}

	public override void ProcessHoverEnter(UiItem item)
	{
		string itemName = item.GetName();
		if(mDragItem != null)
		{
			if(itemName.StartsWith("BtnCrCloud"))
			{
				item.SetState(UiItemState.STATE_SELECTED, true);
			}
			else
				base.ProcessHoverEnter(item);
		}
		else
			base.ProcessHoverEnter(item);
		
		switch(itemName)
		{
			case "BtnCrCloud1":
			case "BtnCrCloud2":
			case "BtnCrCloud3":
			case "BtnCrCloud4":
			case "BtnCrBasket1":
			case "BtnCrBasket2":
				// The name is stored here but acted on when _SelectedSFX ends, in OnSnEvent.
				mCurrentOverItemName = itemName;
				
				if(mPlaySFX)
					SnChannel.Play(_SelectedSFX, "SFX_Pool", 0, true, gameObject);
				break;
		}
	}

	// ----------------------------------------------------------------------
	//  ProcessClicked()
	// ----------------------------------------------------------------------
	public override void ProcessClicked(UiItem item)
	{
		string itemName = item.GetName();
		
		base.ProcessClicked(item);
		
		// Any click counts as activity and restarts the idle countdown.
		ResetIdleTimer();

		switch (itemName)
		{
			case "BtnCrCloud1":
			case "BtnCrCloud2":
			case "BtnCrCloud3":
			case "BtnCrCloud4":
				
				// Clicking a cloud while already holding an item sends the held item back rather
				// than picking up a second one.
				if(mDragItem == null)
				{
					DragItem(item);
				}
				else
				{
					dropItemBack();
				}
				
				break;
			
			case "BtnCrSpeaker":
				
				PlayRoundInstructions();
				
				break;

			case "XsBtnHelp":
				
				// Help is not played over the feedback VO for an answer.
				if(!mPlayingAnswer)
				{
					int tmpId = UnityEngine.Random.Range(0, _HelpVOs.Length);

					if(mPlayInstructions)
						StopSpeakerAnim();
					SnChannel.Play(_HelpVOs[tmpId], "VO_Pool", 5, false, gameObject);
				}
				break;

			case "XsBtnBack":
			case "BtnDoneDB":
			case "BtnIncompleteDB":
				// On leaving, the timers are stopped and the interface is hidden and locked before
				// the LearningHouse level loads.
				mIdleTimerActive = false;
				
				SetInteractive(false);
				SetVisibility(false);
				mToolbarInterface.SetInteractive(false);
				mToolbarInterface.SetVisibility(false);
                mSpeakerButton.SetInteractive(false);

				RsResourceManager.LoadLevel("LearningHouse");
				
				break;
		}
	}
	
	private void moveBaloons(bool down)
	{
		ResetIdleTimer();
		
		// Update runs the motion and stops it once the limit for the current direction is reached.
		mAnimateBaloons = true;
		
		if(down)
			mBaloonsSpeed = 5;
		else
			mBaloonsSpeed = -5;
	}

	// ----------------------------------------------------------------------
	//  Update()
	// ----------------------------------------------------------------------
	public override void Update()
	{
		base.Update();
		
		if(mAnimateBaloons)
		{
			// While animating, each balloon item moves mBaloonsSpeed vertically and each cloud
			// moves 2.5 times that horizontally. For example, a descent from -430 at +5 needs 60
			// frames to reach -130.
			for(int i = 0; i < 4; i++)
			{
				Vector2 tmpBaloonPos = mBaloonItems[i].GetPosition();
				
				Vector2 tmpCloudPos = mCloudItems[i].GetPosition();
				
				mCloudItems[i].SetPosition(tmpCloudPos.x + (mBaloonsSpeed*2.5f), tmpCloudPos.y);
				
				
				if(i == 0)
				{
					// Only item 0 is tested. On the stopping frame, break leaves the balloon items
					// unmoved, and the new resting Y values become, for example, -130 and 100.
					if((mBaloonsSpeed > 0 && tmpBaloonPos.y >= -130) || (mBaloonsSpeed < 0 && tmpBaloonPos.y <= -430))
					{
						mAnimateBaloons = false;
						
						mBaloonsInitPosY[0] = tmpBaloonPos.y;
						mBaloonsInitPosY[1] = tmpBaloonPos.y + 230;
						
						DisableClickShield();
						
						if(mNextRound)
						{
							mNextRound = false;
							NextRound();
						}
						break;
					}
				}
				
				mBaloonItems[i].SetPosition(tmpBaloonPos.x, tmpBaloonPos.y + mBaloonsSpeed);
			}
		}
		else
		{
			// Each pair shares one phase, so a basket bobs in step with its balloon, up to 10
			// above or below its resting Y.
			mAng = (mAng + 0.01) % 360;
			float step = 10 * (float) Math.Sin(mAng);
			Vector2 tmpCloudPos = mBaloonItems[0].GetPosition();
			mBaloonItems[0].SetPosition(tmpCloudPos.x, mBaloonsInitPosY[0] + step);
			tmpCloudPos = mBaloonItems[1].GetPosition();
			mBaloonItems[1].SetPosition(tmpCloudPos.x, mBaloonsInitPosY[1] + step);
			
			mAng2 = (mAng2 + 0.007) % 360;
			step = 10 * (float) Math.Sin(90 + mAng2);
			tmpCloudPos = mBaloonItems[2].GetPosition();
			mBaloonItems[2].SetPosition(tmpCloudPos.x, mBaloonsInitPosY[0] + step);
			tmpCloudPos = mBaloonItems[3].GetPosition();
			mBaloonItems[3].SetPosition(tmpCloudPos.x, mBaloonsInitPosY[1] + step);
			
			for(int i = 0; i < 4; i++)
			{
				mCloudAng[i] = (mCloudAng[i] + 0.008) % 360;
				step = 10 * (float) Math.Sin(mCloudAng[i] + i*33);
				tmpCloudPos = mCloudItems[i].GetPosition();
				// Clouds bob around a fixed Y of 380, with the i*33 term putting the four out of
				// step.
				mCloudItems[i].SetPosition(tmpCloudPos.x, 380 + step);
			}
			
			for(int i = 0; i < 5; i++)
			{
				mBgBaloonAng[i] = (mBgBaloonAng[i] + 0.002) % 360;
				// Background balloons drift slowly by up to 40 around the Y captured in
				// Initialize.
				step = 40 * (float) Math.Sin(mBgBaloonAng[i] + i*16);
				tmpCloudPos = mBgBaloonItems[i].GetPosition();
				mBgBaloonItems[i].SetPosition(tmpCloudPos.x, mBgBaloonItemsPosY[i] + step);
			}
		}


		
		//Drag n Drop
		if(mDragItem != null)
		{
			if(mDropBack)
			{
				Vector2 initPos = mDragItem.GetPosition();
				// Moves a tenth of the remaining distance per frame. For example, 100 pixels away
				// becomes 90, then 81, until the truncated position stops changing.
				float stepX = initPos.x + (mItemInitPos.x - initPos.x)/10;
				float stepY = initPos.y + (mItemInitPos.y - initPos.y)/10;
				
				mDragItem.SetPosition(stepX, stepY);
				
				if((int) stepX == (int) initPos.x && (int) stepY == (int) initPos.y)
				{
					RemoveItem(mDragItem);
					
					// The name is split at its only 'd': "BtnCrCloud3" gives "3", so the cloud
					// index is 2.
					string[] itemSplit = mDragItem.GetName().Split('d');
					int cloudIndex = int.Parse(itemSplit[1]) - 1;
					
					mCloudItems[cloudIndex].AddChildItem(mDragItem);

					// Undoes DragItem: top-left registration, offset (5,5) inside the cloud, and
					// the picture shifted back by half the button texture.
					mDragItem.SetCenterReg(false);
					mDragItem.SetPosition(5, 5);
					
					UiItem tmpChild = mDragItem.FindChildItemAt(0);
					Vector2 tmpPos = tmpChild.GetPosition();
					tmpChild.SetPosition(tmpPos.x + mDragItem.GetTexture().width/2, tmpPos.y + mDragItem.GetTexture().height/2);
					
					mDragItem.SetInteractive(true);
					Screen.showCursor = true;
					mDragItem = null;
					mDropBack = false;
				}
			}
			else
			{
				// Unity's mouse Y counts from the bottom, so it is flipped to match the screen
				// position used here.
				mDragItem.SetToScreenPosition(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

			//Made it so that available basket's no longer lag behind the cursor (based on the Birds game)
			if(mPickedUpItemThisFrame)
			{
				// Skips drop handling on the frame of the pickup, so the same click is not also
				// read as a drop.
				mPickedUpItemThisFrame = false;
			}
			else 
			{
				//Process touched cubes
				if(Input.GetMouseButtonUp(0))
				{
					if(UiInterface.mClickProcessedFrame != Time.frameCount) // So it doesn't process clicks twice due to loader's assumption that a mouse must be down within the same bounds as a subsequent mouse up event
					{
						UiItem currRoll = GetMouseOverItem();
						
						// Releasing over no item sends the dragged item back to its cloud.
						if(currRoll == null){
							dropItemBack();
						}
						else
						{
						string currRollName = currRoll.GetName();
						
						string dropItemName = null;
						string expectedDropItemName = null;
						
						if(mDragItem != null)
						{
							dropItemName = mDragItem.FindChildItemAt(0).GetName();

							// Group 0 answers belong in BtnCrBasket1 and group 1 answers in
							// BtnCrBasket2.
							if(mAnswers[dropItemName] == 0)
								expectedDropItemName = "BtnCrBasket1";
							else
								expectedDropItemName = "BtnCrBasket2";

						}
						
						// Releasing over any item other than a basket does nothing, and the item
						// keeps following the mouse.
						switch(currRollName)
						{
							case "BtnCrBasket1":
							case "BtnCrBasket2":
								
								StopHighlight();
								mHighlightItem = currRoll;
								
								if(expectedDropItemName == currRollName)
								{
									CheckAnswer(true);
								}
								else
								{
									CheckAnswer(false);
								}
								
								
								// Runs after CheckAnswer, which needs the dragged item only
								// through mHighlightItem.
								DropDragItemAtBaloon();
								
								break;
						}
						}
					}
				}
			}
		}
	}
		
		
		//Skip the intro if the space bar is pressed
		if(Input.GetKeyDown(KeyCode.Space) && mPlayingIntro)
		{
			// Space skips the rest of the long intro only while it is still playing.
			SkipIntro();
		}

		if(mIdleTimerActive)
		{
			mIdleTimer -= Time.deltaTime;
			if(mIdleTimer <= 0)
				IdleTimerHandler();
		}
		
		if(mHighlightTimerActive)
		{
			mHighlightTimer -= Time.deltaTime;
			if(mHighlightTimer <= 0)
			{
				// Restarted before the handler runs, so the blink keeps a steady period until
				// StopHighlight.
				mHighlightTimer = mHighlightTimerDuration;
				HighlightTimerHandler();
			}
		}
	}
	
	private void CheckAnswer(bool bIsCorrect)
	{
		// Stays true until the win or lose VO ends; meanwhile it mutes the pickup sound and help,
		// and hover sounds reset the basket texture.
		mPlayingAnswer = true;
		
		mAnsweredQuestions++;

		// register attempt with cm, hard coded to 1st question & answer because they are the same for all
		
		// register question result with the cm
		if(bIsCorrect)
		{
			Debug.Log("Play Win Vo");
			
			// set the correct answer with the cm
			mCM.SetResultSuccess(mContent.pGroupList[0].pAnswerList[0].pRK);

			mCorrectAnswers++;
			
			if(mPlaySFX)
				SnChannel.Play(_CorrectSFX, "SFX_Pool", true, gameObject);
			SnChannel.Play(_WinVO, "VO_Pool", true, gameObject);
			
			StopHighlight();
			
			// mHighlightItem is the basket just dropped on, set in Update before this call.
			mHighlightItem.SetTexture(_BasketTextures[0]);
		}
		else
		{
			// set the incorrect answer with the cm
			mCM.SetResultFailure(mContent.pGroupList[0].pAnswerList[0].pRK);

			if(mPlaySFX)
				SnChannel.Play(_WrongSFX, "SFX_Pool", true, gameObject);
			
			// Picks one of the lose VOs at random; OnSnEvent recognises only indices 0 and 1 as
			// result clips.
			int tmpId = UnityEngine.Random.Range(0, _LoseVOs.Length);
			SnChannel.Play(_LoseVOs[tmpId], "VO_Pool", true, gameObject);
			
			StopHighlight();
			
			mHighlightItem.SetTexture(_BasketTextures[3]);
		}
		
		// Input stays blocked until the balloons finish rising after the result VO.
		if(mAnsweredQuestions == 4)
			EnableClickShield();
	}
	
	private void clearScene()
	{
		// Clears the pictures from all four cloud buttons and puts each button back under its
		// cloud, including buttons left hidden at top level by DropDragItemAtBaloon.
		for(int i = 0; i < 4; i++)
		{
			UiItem tmpItem = FindItem("BtnCrCloud" + (i+1).ToString());
			tmpItem.ClearChildItems();
			RemoveItem(tmpItem);
			mCloudItems[i].AddChildItem(tmpItem);
		}
		
		for(int i = 0; i < mBaloonItems.Length; i+=2)
		{
			// Odd slots are the baskets, so this removes the round's basket pictures.
			mBaloonItems[i + 1].ClearChildItems();
		}
	}
	
	private void dropItemBack()
	{
		// Only sets the flag; Update does the easing and the re-parenting.
		mDropBack = true;
	}
	
	private void DragItem(UiItem item)
	{
		mDragItem = item;
		string[] itemSplit = item.GetName().Split('d');
		int cloudIndex = int.Parse(itemSplit[1]) - 1;
		// The return point is the cloud position plus the (5,5) offset plus half the texture, that
		// is, the button's centre, since the item switches to centre registration.
		mItemInitPos = mCloudItems[cloudIndex].GetPosition();
		mItemInitPos.x += (5 + mDragItem.GetTexture().width/2);
		mItemInitPos.y += (5 + mDragItem.GetTexture().height/2);
		
		mDragItem.SetCenterReg(true);
		
		UiItem tmpChild = mDragItem.FindChildItemAt(0);
		Vector2 tmpPos = tmpChild.GetPosition();
		// The picture is shifted by half the texture so it does not jump when the parent's
		// registration moves to its centre.
		tmpChild.SetPosition(tmpPos.x - mDragItem.GetTexture().width/2, tmpPos.y - mDragItem.GetTexture().height/2);
		
		mDragItem.SetInteractive(false);
		mCloudItems[cloudIndex].RemoveChildItem(item);
		
		// Added as the last item, so it draws above the clouds and balloons.
		InsertItemAt(mDragItem, GetNumItems());
		
		Screen.showCursor = false;
		
		if(!mPlayingAnswer)
		{
			if(mPlaySFX)
				SnChannel.Play(_PickupSFX, "SFX_Pool", true);
		}

		// Consumed by Update on the next frame, which is when drop handling begins.
		mPickedUpItemThisFrame = true ;
	}
	
	private void DropDragItemAtBaloon()
	{
		UiItem tmpItem = mDragItem;
		
		string[] itemSplit = tmpItem.GetName().Split('d');
		int cloudIndex = int.Parse(itemSplit[1]) - 1;
		
		// The button is hidden and left at top level rather than returned to its cloud; clearScene
		// re-parents it for the next round.
		mDragItem = null;
		
		tmpItem.SetVisibility(false);
		tmpItem.SetCenterReg(false);
		tmpItem.SetPosition(5, 5);
		
		tmpItem.SetInteractive(true);
		Screen.showCursor = true;
	}
	
	private void ResetIdleTimer()
	{
		mIdleTimer = IDLE_TIME;
		mIdleTimerActive = true;
	}
	
	private void StartHighlight(UiItem item)
	{
		StopHighlight();
		
		mHighlightItem = item;
		mHighlightTimer = mHighlightTimerDuration;
		mHighlightTimerActive = true;
	}
	
	private void StopHighlight()
	{
		mHighlightTimerActive = false;
		
		if(mHighlightItem != null)
			mHighlightItem.SetTexture(_BasketTextures[2]);
	}
	
	private void HighlightTimerHandler()
	{
		if(mHighlightItem.GetTexture() == _BasketTextures[1])
			mHighlightItem.SetTexture(_BasketTextures[2]);
		else
			mHighlightItem.SetTexture(_BasketTextures[1]);
	}
	
	private void IdleTimerHandler()
	{
		mIdleTimerActive = false;
		
		SnIChannel voChannel = SnChannel.FindChannel("VO_Pool", "VOChannel");
		
		// If a VO is still playing, the idle prompt waits another full IDLE_TIME.
		if(voChannel.pAudioSource.isPlaying)
		{
			ResetIdleTimer();
		}
		else
		{
			// When this clip ends, OnSnEvent re-arms the idle timer.
			SnChannel.Play(_IdleVO, "VO_Pool", true, gameObject);
		}
	}
	
	private void EnableClickShield()
	{
		// Inserted last so it covers every item; it must be paired with DisableClickShield, which
		// removes it.
		InsertItemAt(mClickShield, GetNumItems());
		mToolbarInterface.SetInteractive(false);
	}
	
	private void DisableClickShield()
	{
		RemoveItem(mClickShield);
		mToolbarInterface.SetInteractive(true);
	}

	private void NextRound()
	{
		Debug.Log("NextRound " + mCurrentRoundNum);
		
		// Incremented before the check, so after round 0 it becomes 1 and loads more content, and
		// after round 1 it becomes 2 and ends.
		mCurrentRoundNum++;
		
		clearScene();
		
		if(mCurrentRoundNum < 2)
		{
			LoadItemContent();
			
			PlayRoundInstructions();
		}
		else
		{
			mSpeakerButton.SetInteractive(false);
			
			mIdleTimerActive = false;
			
			EndRound();
		}
	}

	private void EndRound()
	{
		mIdleTimerActive = false;
        
        // The content manager's result decides which dialog is shown.
        if( mCM.EndRound(true) )
        {
            Debug.Log("Completed (Mastered)");
            mDoneDB.Show(true);
        }
        else
        {
            Debug.Log("Not completed (Didn't Master)");
            mIncompleteDB.Show(true);
        }
	}
	
	private void SkipIntro()
	{
		// Skips the directions and goes straight to the first prompt and the first basket's
		// highlight.
		mPlayingIntro = false;

		Debug.Log("intro VO interrupted");
		DisableClickShield();
		
		StopSpeakerAnim();
		SnChannel.Play(mCurrentPromptVOs[0], "VO_Pool", true, gameObject);
		
		StartHighlight(mBaloonItems[1]);
		
		mPlayInstructions = true;
		
		ResetIdleTimer();
	}
	
	private void PlayRoundInstructions()
	{
		//Stop all VOs
		SnChannel.StopPool("VO_Pool");
		
		// Resets the prompt chain so that directions part 1 leads into prompt 0 again.
		mPromptId = 0;
		
		SnChannel.Play(_DirectionsVOs[0], "VO_Pool", 5, true, gameObject);

		PlaySpeakerAnim();
		
		StopHighlight();
		
		ResetIdleTimer();
	}
	
	private void PlaySpeakerAnim()
	{
        // While it animates the speaker cannot be clicked, and mPlayInstructions lets the prompt
        // chain continue past basket 1.
        mSpeakerButton.Play(0, 999999, 2f);
		mSpeakerButton.SetInteractive(false);
		mPlayInstructions = true;
	}
	
	private void StopSpeakerAnim()
	{
		// Re-enables the speaker so the instructions can be replayed, and ends the instruction
		// chain.
		mSpeakerButton.Stop();
		mSpeakerButton.SetInteractive(true);
		mPlayInstructions = false;
		
		StopHighlight();
	}
}
