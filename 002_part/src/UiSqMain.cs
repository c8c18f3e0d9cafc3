using System;
using System.Collections.Generic;
using UnityEngine;

public class UiSqMain : UiInterface
{
	//--------------------
	//Constants

	//The number of sequences in the sequence bundle is needed for some randomization at times
	const int MAX_SEQ_LENGTH = 8;
	
	public enum crabState{idle = 0, lose, sleepy, win, stopped};
	
	const int MAX_CRAB_STATES = 4;
	
	//Number of seconds we wait before moving to next round
	const float CORRECT_SEQ_TIME = 2.0f;
	
	//Number of seconds the user can be idle before the crab gets sleepy
	const float CRAB_IDLE_TIME = 10.0f;
	//NOTE: CRAB_IDLE_TIME needs to be long enough so that the intro goes completely thru
	
	//--------------------
	//This is a link to the DB in the footer
	protected UiXsDoneDB            mDoneDB; 
	
	//This is link to the DB in the footer for sessions that are incomplete
	protected UiXsIncompleteDB mIncompleteDB;

	//Audio for the multiple intros
	public AudioClip[] _LongIntrosVO;
	
	//Generic Hint VO
	public AudioClip[] _HelpVOs;

	public AudioClip[] _CorrectVOs;
	public AudioClip[] _WrongVOs;
	public AudioClip   _CorrectSeqVO;
	
	//Background Music
	public AudioClip _BackgroundMusic;

	//crab animation sfx
	public AudioClip[] _CrabWinSFX;
	public AudioClip[] _CrabLoseSFX;
	public AudioClip _CrabIdleSFX;
	public AudioClip _CrabSleepSFX;
	public AudioClip _FallSFX;
	public AudioClip _PickUpSFX;
	public AudioClip _PutDownSFX;

	//I know I should do these as ImageSkins, but Uiimages don't support width and height changes yet
	public Texture _SlotStill; 
	public Texture _SlotHi;
	public Texture _SquareCorrect;
	public Texture _SquareHi;
	public Texture _SquareIncorrect;
	public Texture _SquareStill;

	AudioClip   mCurrentCorrectVO; //Holds the current VO for tossing around in events
	AudioClip   mCurrentWrongVO; //"
    AudioClip   mCurrentItemVO; //"
	AudioClip   mPromptVO; //"
	
	AudioClip[] mItemVOs;
	
	GameObject mBackground;
	GameObject mJewels;
	GameObject mCrab;
	crabState mCrabState;
	string[] mCrabAnimNames = {"Idle", "Lose", "Sleepy", "Win"};

	protected CoIdleManager mIdleMgr; //Placeholder for the Idle Manager

	bool mPlayingIntro; //Are we in the middle of the intro thats playing
	
	UiXsAppButtons mToolbarInterface; //This is the footer area toolbar
	
	UiItem  mDragItem; //The item we are dragging
	bool    mPickedUpItemThisFrame;

	UiItem		mDoneButton; //The done button
	
	UiAnim2D        mSpeakerButton; //The button that plays the possibly nagging speaker animation
	
	//--------------------
	//The UiItems for the Destination and Source slots
	UiItem[] mDestSlots;
	UiItem[] mSrcSlots;
	//--------------------
	//The text boxes as required by UiItems
	UiText[] mDestTexts;
	UiText[] mSrcTexts;
	//--------------------
	//Indexes to the data found in the CmSequence object for destination and pool items
	int[] mDestItems;
	int[] mSrcItems;
	
	
	//We need to manage the round indicator, its not being done for us
	UiRoundIndicator mRoundIndicatorManager;
	int mRoundNum;
	
	//For managing flow of VO sounds during the feedbacks
	int mSoundToPlay; //Index to the mItemVOs array

	//Used when restoring things to their src positions
	Vector2[] mSrcPositions;
	
	//We use this for remembering the original texture when enlarging slot or square buttons on mouse over events
	Texture mSavedTexture;

	//A placeholder for a shield to protect us from user input where appropriate
    UiButton mClickShield;
	
	//---------------
	//Timers
	float mCorrectTimer = CORRECT_SEQ_TIME;
	float mCrabIdleTimer = CRAB_IDLE_TIME;
	bool mCorrectTimerActive;
	bool mCrabIdleTimerActive;

	//placeholder to the current sequence object in the Assets object
	CmSequence mSequence;
	
	//here is the holder of the .unity3d assets
	protected RsBundle mAssets;
	
	//and our connection to the ContentManager
	CmInterface mCM;
	
	//An index for keeping track to the word this is for (should be the same as the round number)
	int mCurrentQuestionNum;
	int mMinNumQuestionsPerRound;
	int mNumberOfAttemps;
	bool mStartNextRound;

	public override void Initialize()
	{
		base.Initialize(); //do not lose this base method

		SetVisibility(false);
		
		mDoneButton = FindItem("BtnSqDone");

		mSpeakerButton = (UiAnim2D)FindItem("BtnSqSpeaker");

		mBackground = GameObject.Find("SqBackground");
		mJewels = GameObject.Find("SqBackgroundJewels");
		mCrab = GameObject.Find("SqChestCrab");

		//Turn off the background, too
		mBackground.SetActiveRecursively(false);
		mJewels.SetActiveRecursively (false);
		mCrab.SetActiveRecursively (false);


		
		mDestSlots = new UiItem[MAX_SEQ_LENGTH];
		mSrcSlots = new UiItem[MAX_SEQ_LENGTH];
		
		mDestTexts = new UiText[MAX_SEQ_LENGTH];
		mSrcTexts = new UiText[MAX_SEQ_LENGTH];
		
		mDestItems = new int[MAX_SEQ_LENGTH];
		mSrcItems = new int[MAX_SEQ_LENGTH];
		
		mSrcPositions = new Vector2[MAX_SEQ_LENGTH];
		
		
		for (int i = 0; i < MAX_SEQ_LENGTH; i++)
		{
			mDestSlots[i] = FindItem("SqDestSlot"+(i+1));
			mSrcSlots[i] = FindItem("SqSrcSlot"+(i+1));
			
			mDestTexts[i] = (UiText)FindItem("SqDestText"+(i+1));
			mSrcTexts[i] = (UiText)FindItem("SqSrcText"+(i+1));
			
			// Start positions are recorded once here and used whenever a tile is returned.
			mSrcPositions[i] = mSrcSlots[i].GetPosition();;
			// Source tiles use priority 8; while dragged a tile is raised to 7, which is assumed
			// here to draw above.
			mSrcSlots[i].SetPriority(8);
		}

		mRoundIndicatorManager = (UiRoundIndicator)GameObject.Find("PfRoundIndicator").GetComponent("UiRoundIndicator");
		
	}
	
	void InitializeContent()
	{
		// Defaults apply only when the game is launched without the lesson menu.
		if( CmLessonData.pSetByLessonMenu == false ) 
		{
			CmLessonData.pContentFile = "ChestContent.xml"; 
			CmLessonData.pContentTableName = "ChestContentAtoH"; 
			CmLessonData.pAssetBundleName = "ContentLetters.unity3d";
			CmLessonData.pMinQuestionsPerRound = 3;
			CmLessonData.pTargetMasteryPercentage = 10.0f;
		}  
	}
	
	public override void Start()
	{
		base.Start(); //do not lose this base method
		
		//This is our pointer to the DB in the footers
		mDoneDB = (UiXsDoneDB) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
		mIncompleteDB = (UiXsIncompleteDB) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");

		mIdleMgr = (CoIdleManager) this.GetComponent("CoIdleManager");
		
		//Start playing the background music
		SnIChannel bgmusic = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
		bgmusic.pLoop = true;
		
		//this will be a clickshield
        mClickShield = AddButton(new Rect(0, 0, 800, 600), UiItem.ANCHOR_TYPE.TOP_LEFT);

		
		//This is acquiring the handle to the toolbar, which will be our pseudo interface
		mToolbarInterface = (UiXsAppButtons) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
        mToolbarInterface.SetInteractive(false);
        mToolbarInterface.SetVisibility(false);

        EnableClickShield();
		
		InitializeContent();
		
		string assetBundleName = "RS_CONTENT/Assets/" + CmLessonData.pAssetBundleName;
		RsResourceManager.Load(assetBundleName, new RsResourceEventHandler(this, "AssetBundleReady"));
	}

	//Preload Loaded Asset files
    public void AssetBundleReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
    {
        if (inEvent == RsResourceLoadEvent.COMPLETE)
        {
        	//IMPT: getting our .unity3d files from the RsResourceManager files
        	mAssets = (RsBundle)inFile;
        	
        	Debug.Log("Loaded assets bundle: " + mAssets.name);
			mCM = new CmInterface();
			mCM.InitCM(gameObject, "ContentManagerReady");
        }
    }

	//IMPT: because it can throw a wrench in some things that happen prior to the content loading event completing
	public void ContentManagerReady()
	{
		mMinNumQuestionsPerRound = mCM.GetMinQuestionsPerRound();
		
		Debug.Log ("mMinNumQuestionsPerRound: " + mMinNumQuestionsPerRound );
		mRoundIndicatorManager.SetNumRounds(mMinNumQuestionsPerRound);
		mRoundIndicatorManager.Initialize();

        mCM.BeginRound();
        
		LoadItemContent();
	}

	//-------------------
	//Loading and Unpacking methods

	void LoadItemContent()
	{
		mCM.LoadContentFile("LoadItemContentFileReady");
	}
	
	//This method is called after the content xml file is loaded
	public void LoadItemContentFileReady()
	{
		ReadItemContent();
	}
	
	void ReadItemContent()
	{
		//Select items to preload
        string[] itemPreloadList = {"50x50"};

        string[] preloadLNames = {"Host"};

        Dictionary<string,object> paramCatalog = new Dictionary<string,object>();
        paramCatalog.Add("MaxSeqLength", MAX_SEQ_LENGTH);
		CmSeqContent seqContent = this.mCM.GetContent<CmSeqContent>(1, false, "SeqContent", preloadLNames, itemPreloadList, paramCatalog  );
		
		//NOTE: always going to be the first sequence we need
		mSequence = seqContent.pSeqList[0];

		//Setting up initial Source and Destination slots
		InitialSlotSetUp();
		
		mRoundIndicatorManager.SetInProgress(mRoundNum);
		
		mIdleMgr.StartIdles(); //Start up once the round begins
		mCrabIdleTimer = CRAB_IDLE_TIME;
		mCrabIdleTimerActive = true;
		
		//Take down the loading screen
		SetVisibility(true);
		
		//IMPT: it is here I need to enable the background because it gets hidden in the Loadscreen
		mBackground.SetActiveRecursively(true);
		mJewels.SetActiveRecursively (true);
		mCrab.SetActiveRecursively(true);
		
		//Reveal the toolbar
		mToolbarInterface.SetVisibility(true);
        mToolbarInterface.SetInteractive(true);

		//Take down the final loading screen
		RsResourceManager.DestroyLoadScreen(); 
		
		// Random.Range with ints excludes the upper bound, so any intro index is valid.
		int randomIndex = UnityEngine.Random.Range(0, _LongIntrosVO.Length);
		SnChannel.Play(_LongIntrosVO[randomIndex], "VO_Pool", 0, true, gameObject);
		mPlayingIntro = true;
	}
	
	void InitialSlotSetUp()
	{
		int destSlotsUsed = 0;
		int srcSlotsUsed = 0;
		
		mDoneButton.Disable();

		//Set up the box containers for the sequence, but make everything invisible at the start
		for (int i = 0; i < MAX_SEQ_LENGTH; i++)
		{
			mSrcItems[i] = -1;
			mDestItems[i] = -1;
			
			mSrcSlots[i].SetVisibility(false);
			mDestSlots[i].SetVisibility(false);

			mSrcTexts[i].SetText("");
			mDestTexts[i].SetText("");

            ResetSrcItem(i);
		}
		
		//This array keeps track of the word VO for each item
		mItemVOs = new AudioClip[mSequence.pSeq.Count];
		
		// Only the first "Host" clip of the prompt and of each item is used.
		List<string> sequenceAudio = mSequence.pPrompt.pAudio["Host"];
		mPromptVO = (AudioClip)mAssets.Load(sequenceAudio[0]);
		
		//Load in the Destination and Source slots with the sequence objects
		for (int i = 0; i < mSequence.pSeq.Count; i++)
		{
			// Each item the player places gets a source tile and leaves an empty destination slot.
			// DISPLAYED items fill their destination slot directly, so destination and sequence
			// indexes stay aligned.
			CmSeqItem item = mSequence.pSeq[i];
			
			sequenceAudio = item.pVo["Host"];
			mItemVOs[i] = (AudioClip)mAssets.Load(sequenceAudio[0]);
			
			
			// Source tiles are packed in order of appearance, so a source index is not a sequence
			// index; mSrcItems maps between them.
			if (item.pDisplayType != CmSeqItem.slotType.DISPLAYED)
			{
				mSrcItems[srcSlotsUsed] = i;
				mSrcTexts[srcSlotsUsed].SetText(item.pText[0]);
				mSrcSlots[srcSlotsUsed].SetVisibility(true);
				
				srcSlotsUsed++;
				
				mDestSlots[destSlotsUsed].SetTexture(_SlotStill);
				
			}
			else //pDisplayType == CmSeqItem.slotType.DISPLAYED
			{
				mDestItems[destSlotsUsed] = i;
				mDestTexts[destSlotsUsed].SetText(item.pText[0]);
				
				mDestSlots[destSlotsUsed].SetTexture(_SquareStill);
				
			}
			
			mDestSlots[destSlotsUsed].SetVisibility(true);
			destSlotsUsed++;
		}
		
		
		//Added here to make sure that the source items do not get active in the play queue after preloading started
        DisableClickShield();
	}
	
	void PlayRoundInstructions()
	{
		SnChannel.Play(mPromptVO, "VO_Pool", true, gameObject);
		//speaker animating while the VO is on
		PlaySpeakerAnim();
	}

	//-------------------
	//Sound Notification Event Handler
	
	public void OnSnEvent(SnEvent sndEvent)
	{
		if (sndEvent.mType == SnEventType.STOP || sndEvent.mType == SnEventType.MANUALLY_STOPPED || sndEvent.mType == SnEventType.MUTED)
		{
			// Only the first three intro clips are recognised here, so _LongIntrosVO needs at
			// least three entries. An intro beyond the third would never clear mPlayingIntro or
			// lower the click shield.
			if (sndEvent.mClip == _LongIntrosVO[0] || sndEvent.mClip == _LongIntrosVO[1] || sndEvent.mClip == _LongIntrosVO[2])
			{
				Debug.Log ("intro VO ended");
				mPlayingIntro = false;

				//Put down the click shield
				DisableClickShield();
				
				//Begin the instructions
				PlayRoundInstructions();
				
				//Resetting the crab's idle timer
				ResetIdleTimer();
			}

			else if (sndEvent.mClip == mCurrentCorrectVO)
			{
				EndCorrectVO();
			}

			else if (sndEvent.mClip == mCurrentWrongVO)
			{
				EndWrongVO();
			}

			else if (sndEvent.mClip == mCurrentItemVO)
			{
				EndItemVO();
			}

			else if (sndEvent.mClip == mPromptVO)
			{
				StopSpeakerAnim();
			}

		}
	}
	
	//-------------------
	//This is how you override mouse events processed by UiInterface
	public override void ProcessHoverEnter(UiItem item)
	{
		//Do not forget to include this base method
		base.ProcessHoverEnter(item);
		
		bool playSound = false;
		int index;
		int itemIndex = 0;

		string name = item.GetName();
		mSavedTexture = null;

		//for now we can not just look at the name of the item, we need to process how they clicked on it
		//on the Destination List?
		if (name.IndexOf("SqDestSlot") != -1)
		{
			index = GetDestIndexFromName(name);
			itemIndex = mDestItems[index];
			// We are going to Save the Texture in all cases
			mSavedTexture = item.GetTexture();

			//currently over a square
			if (mSequence.pSeq[index].pDisplayType != CmSeqItem.slotType.DISPLAYED)
			{
				//does the slot have an item attached already?
				if (mDestItems[index] == -1)
				{
					//nothing has been placed there yet, it is empty
					item.SetTexture(_SlotHi);
				}
				else
				{
					item.SetTexture(_SquareHi);
					playSound = true;
				}
			}
			else //over a DISPLAYED box
			{
				mSavedTexture = item.GetTexture();
				playSound = true;
			}
		}
		//or on the Source List?
		else if (name.IndexOf("SqSrcSlot") != -1)
		{
			index = GetSrcIndexFromName(name);
			itemIndex = mSrcItems[index];

			//If we are currently over a src square
			if (playSound == false)
			{
				mSavedTexture = item.GetTexture();
				item.SetTexture(_SquareHi);
				playSound = true;
			}
		}
		
		//Play the sound that goes with the item. SFX_Pool gets preference because it is higher in the priority
		if (playSound == true && mDragItem == null)
		{
			// The -10 priority lets other VO calls take precedence over hover voices.
			SnChannel.Play(mItemVOs[itemIndex], "VO_Pool", -10, false, gameObject);
		}
	}
	
	public override void ProcessHoverExit(UiItem item)
	{
		//Do not forget to include this base method
		base.ProcessHoverExit(item);
		
		if (mSavedTexture != null)
		{
			item.SetTexture(mSavedTexture);
			mSavedTexture = null;
		}
	}
	
	public override void ProcessClicked(UiItem item)
	{
		//Do not forget to include this base method
		base.ProcessClicked(item);


		Debug.Log ("item name: " + item.GetName() );

		ResetIdleTimer();
		PlayCrabAnim();
		
		//All openning UI are full screen so we do not need to find out where the user clicked to issue an appropriate response
		string name = item.GetName();
		int i;
		int index;
		
        switch (name)
        {
			case "BtnSqDone"://when the Done button is clicked
				//Do only if the DONE button is enabled
				CheckIfSequenceIsCorrect();
				break;

			case "BtnSqSpeaker": //when the speaker button is clicked, it must repeat the VO
				PlayRoundInstructions();
				break;
				
			case "XsBtnHelp": //When the Help button is clicked
				//Play something
				i = UnityEngine.Random.Range(0, _HelpVOs.Length);
				SnChannel.Play(_HelpVOs[i], "VO_Pool", true, gameObject);
				break;
				
			case "XsBtnBack":
			case "BtnDoneDB":
			case "BtnIncompleteDB":
				
				mIdleMgr.StopIdles();
				mCrabIdleTimerActive = false;

				//make sure the Mg items become hidden
				SetVisibility(false);

				mBackground.SetActiveRecursively(false);
				mJewels.SetActiveRecursively (false);
				mCrab.SetActiveRecursively (false);
				
				//Hide the toolbar
				mToolbarInterface.SetVisibility(false);
				
				//Go back to LearningHouse
				RsResourceManager.LoadLevel("LearningHouse");
				break;
                
            default:
				//pick up or drop items dropping items only apply if we have an item to pick up

				if (mDragItem == null)
				{
					PickUpItem(item);
				}
				else if (mDragItem != null)
				{
					//drop the item
					if (name.IndexOf("SqDestSlot") == -1)
					{
						DropItemOnBackGround();
					}
					else
					{
						index = GetDestIndexFromName(name);
						if (mSequence.pSeq[index].pDisplayType != CmSeqItem.slotType.DISPLAYED)
						{
							DropItemOnSlot(index);
						}
						else
						{
							DropItemOnBackGround();
						}
					}
					
						
				}
				
                break;
        }
	}
	
	//-------------
	//Methods for sorting out slot and item events

	void PickUpItem(UiItem item)
	{
		int index;
		string name = item.GetName();
		
		if ( name.IndexOf("SqSrcSlot") != -1)
		{
			DragItem(item);
		}
		else if ( name.IndexOf("SqDestSlot") != -1)
		{
			index = GetDestIndexFromName(item.GetName());
			
			if ( mSequence.pSeq[index].pDisplayType != CmSeqItem.slotType.DISPLAYED )
			{	//it is either a labeled or a normal square item
				if (mDestItems[index] != -1)
				{
					//remove the item from the Destination Slot
					UiItem tmp = GetSrcItemFromDestIndex(index);
					
					//the slot becomes empty, returning to "HI" mode by default
					mDestSlots[index].SetTexture(_SlotHi);
					//just in case we move away from it before trying to drop the dragitem
					mSavedTexture = _SlotStill;
					mDestTexts[index].SetText("");

					
					//if it is a standard box, it shows its text, otherwise it just resets.
					if (mSequence.pSeq[index].pDisplayType == CmSeqItem.slotType.LABELED)
					{
						//Make sure the label is on the screen
						mDestTexts[index].SetText(mSequence.pSeq[index].pText[0]);
					}
					
					mDestItems[index] = -1;
					
					//Pick up the item so it can be moved somewhere else
					if (tmp != null)
					{
						DragItem(tmp);
					}
					
					//Turn off the done button
					mDoneButton.Disable();
				}
			}
		}
	}
	
	void DragItem(UiItem item)
	{
		mDragItem = item;

		mDragItem.SetCenterReg(true);//Center reg, so the item is following the mouse
		mDragItem.FindChildItemAt(0).SetCenterReg(true);
		mDragItem.SetInteractive(false);
		mDragItem.SetVisibility(true);
		mDragItem.SetPriority(7);

		mPickedUpItemThisFrame = true;
	}
	
	void DropItemOnBackGround()
	{
		int srcIndex;
		
		//Figure out which source square we were dragging from
		srcIndex = GetSrcIndexFromName(mDragItem.GetName());
		
		//Return the square back to its original position
		mDragItem.SetCenterReg(false);//return Center reg, so the item appears back at its original position
		mDragItem.FindChildItemAt(0).SetCenterReg(false);
		mDragItem.SetPosition(mSrcPositions[srcIndex].x, mSrcPositions[srcIndex].y);
		mDragItem.SetInteractive(true);
		mDragItem = null;
	}
	
	void DropItemOnSlot(int slotIndex)
	{
		int srcIndex;
		UiItem tmp = null;
		
		//Figure out which source square we were dragging from
		srcIndex = GetSrcIndexFromName(mDragItem.GetName());
		
		//this wont have been hidden yet
		mDestSlots[slotIndex].SetTexture(_SquareHi);
		//just in case we move away from it before trying to drop the dragitem
		mSavedTexture = _SquareStill;
		
		//Find what might already be occupying the slot we are to drop on, and if there is something there remember it
		if (mDestItems[slotIndex] != -1) 
		{
			tmp = GetSrcItemFromDestIndex(slotIndex);
		}
		
		//Update the Destination Slot references
		mDestItems[slotIndex] = mSrcItems[srcIndex];
		mDestTexts[slotIndex].SetText(mSrcTexts[srcIndex].GetText());

		//Make the Source Slot invisible, so it only appears to be back in their original positions on a empty drop
		mDragItem.SetVisibility(false);
		mDragItem = null;
		
		//We dropped onto an item that was already occupying the slot
		//that item goes back to "dragitem" mode (but not moving it yet)
		if (tmp != null)
		{
			DragItem(tmp);
		}
		
		// Turn on the Done button when the sequence is ready to be examined (checked)
		if (CanWeGo() == true) mDoneButton.Enable();
	}
	
	public override void Update()
	{
		
		base.Update();

		//Check to see if the crab is no longer moving after being active
		if( mCrabState != crabState.stopped && mCrab.animation.isPlaying == false)
		{
			PlayCrabAnim();
		}


		if(mDragItem != null)
		{
			//Adjust the item position to follow the mouse cursor
			mDragItem.SetToScreenPosition(Input.mousePosition.x, (Screen.height-Input.mousePosition.y) );
			
			//Check for item picked up, and prevent accidental drop
			if (mPickedUpItemThisFrame == true) //This just prevents accidents that can occur by clicking too quickly
			{
				mPickedUpItemThisFrame = false;
			}
			else if (Input.GetMouseButtonUp(0) && mClickProcessedFrame != Time.frameCount && GetMouseOverItem() == null)
			{
				//Drop the item in a space where there are no UIItems
				DropItemOnBackGround();
			}
		}

		if(Input.GetKeyDown(KeyCode.Space))
		{
			Debug.Log ("space key was pressed");
			if(mPlayingIntro == true)
			{
				SkipIntro();
			}
		}

		// The next round starts from Update, one frame after the correct timer sets the flag.
		if(mStartNextRound == true)
		{
			mStartNextRound = false;
			NextRound();

		}

		//Correct timer
		if(mCorrectTimerActive == true)
		{
			mCorrectTimer -= Time.deltaTime;
			if(mCorrectTimer <= 0)
			{
				mCorrectTimerActive = false;
				CorrectTimerHandler();
			}

		}
		
		//Crab Idle Timer
		if(mCrabIdleTimerActive == true)
		{
			mCrabIdleTimer -= Time.deltaTime;
			if(mCrabIdleTimer <= 0)
			{
				// The idle timer restarts rather than stopping, so the crab goes sleepy again
				// every CRAB_IDLE_TIME seconds without input.
				mCrabIdleTimer = CRAB_IDLE_TIME;
				CrabIdleHandler();
			}
		}

	}
	
	//-------------------
	//Helper methods that need to be called in many places
	
	void PlaySpeakerAnim()
	{
		//Turn off interaction with this button
		mSpeakerButton.Play(0, 999999, 2.0f);
		mSpeakerButton.SetInteractive(false);
	}
	
	void StopSpeakerAnim()
	{
		//Stopping the animation
		mSpeakerButton.Stop();
		mSpeakerButton.SetInteractive(true);
	}
	
	void NextRound()
	{
		ResetIdleTimer();
		
		// The lesson ends once the number of finished sequences reaches the minimum questions per
		// round.
		mCurrentQuestionNum++;
		
		//Game doesn't authoratively end until the mCurrentQuestionNum is at least equal to the the number of rounds
		//of the lesson
		if( mCurrentQuestionNum < mMinNumQuestionsPerRound )
		{
			//Reset all of our tries for the current round
			mNumberOfAttemps = 0;
			mRoundNum++;

			LoadItemContent();
		}
		else
		{
			EndRound();
		}
	}
	
	void EndRound()
	{
		mIdleMgr.StopIdles();
		mCrabIdleTimerActive = false;
		mCrabState = crabState.stopped;
		mCrab.animation.Stop();
		
		// All sound stops so no pending VO event can trigger more gameplay after the round ends.
		SnChannel.StopAll();
		
		// EndRound returns whether the lesson was mastered, which chooses the done or incomplete
		// dialog.
		if (mCM.EndRound(true))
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
	
	//Sets the "Done button to be enabled"
	bool CanWeGo()
	{
		bool check = true;
		// Only the first pSeq.Count slots are checked; positions beyond the sequence stay at -1
		// from setup.
		for (int i = 0; i < mSequence.pSeq.Count; i++)
		{
			if (mDestItems[i] == -1)
			{
				check = false;
				
				break;
			}
		}
		
		return check;
	}
	
	//After the Done button is clicked, are the items all in their correct element order
	void CheckIfSequenceIsCorrect()
	{
		//Blocks everything
		EnableClickShield();
		
		mIdleMgr.ResetIdles();
		mNumberOfAttemps++;
 
		bool seqIsCorrect = true;
		
		//Check the match by comparing the list order from the XML file
		for (int i = 0; i < mSequence.pSeq.Count; i++)
		{
			// A destination is correct only when it holds the sequence item whose index equals its
			// own position, so the order in pSeq is the answer key.
			bool itemIsCorrect = (mDestItems[i] == i);

			// Every slot is still visited after a miss so each one gets its correct or incorrect
			// texture.
			seqIsCorrect &= (itemIsCorrect == true);

			//Square is matched correctly
			if(itemIsCorrect == true)
			{
				mDestSlots[i].SetTexture(_SquareCorrect);
			}
			//NOTE: not setting to specific stills and let the other methods handle that so we are not overwriting state changes set by other methods
			else
			{
				mDestSlots[i].SetTexture(_SquareIncorrect);
			}
		}
		
		//Shows VO message depending on the whole sequence being correct or not
		if (seqIsCorrect == true)
		{
			//Mark a result correct only on the first attempt
			if(mNumberOfAttemps == 1)
			{
				// The result is keyed by the first sequence item's pRK.
				mCM.SetResultSuccess(mSequence.pSeq[0].pRK);
			}
			mCrabState = crabState.win;

			int i = UnityEngine.Random.Range(0, _CorrectVOs.Length);
			mCurrentCorrectVO = _CorrectVOs[i];
			SnChannel.Play(mCurrentCorrectVO, "VO_Pool", true, gameObject);

			
		}
		else
		{
			//Mark a result incorrect only on the first attempt
			if(mNumberOfAttemps == 1)
			{
				mCM.SetResultFailure(mSequence.pSeq[0].pRK);
			}
			mCrabState = crabState.lose;
			
			int i = UnityEngine.Random.Range(0, _WrongVOs.Length);
			mCurrentWrongVO = _WrongVOs[i];
			SnChannel.Play(mCurrentWrongVO, "VO_Pool", true, gameObject);

		}

		//Update our round indicator under 2 conditions
		if(seqIsCorrect == true || mNumberOfAttemps > 2)
		{
			mRoundIndicatorManager.SetComplete(mRoundNum);
		}

		PlayCrabAnim();
	}
	
	//Methods to take care of the event handling when VO ends
	
	void EndCorrectVO()
	{
		//Remove all the item textures
		for (int i = 0; i < mSequence.pSeq.Count; i++)
		{
			mDestSlots[i].SetTexture(_SquareStill);
		}
		
		mSoundToPlay = 1;
		mDestSlots[0].SetTexture(_SquareCorrect);
		mCurrentItemVO = mItemVOs[0];
		SnChannel.Play(mCurrentItemVO, "VO_Pool", true, gameObject);
	}
	
	void EndWrongVO()
	{
		ResetIdleTimer();
		
		Debug.Log ("#+#+#+#+#+#+# EndWrongVO, mNumberOfAttemps is " + mNumberOfAttemps );
		// Attempts one and two send back only the misplaced tiles. The third wrong check fills in
		// the answer and moves on after CORRECT_SEQ_TIME.
		if (mNumberOfAttemps < 3)
		{
			//Wrong, so only match again the incorrectly chosen items
			for (int i = 0; i < mSequence.pSeq.Count; i++)
			{
				if (mDestItems[i] != i)
				{
					DetachItem(i);
					
					//Detach the letters in the displayed
					if(mNumberOfAttemps == 2)
					{
						mSequence.pSeq[i].pDisplayType = CmSeqItem.slotType.LABELED;
						mDestTexts[i].SetText(mSequence.pSeq[i].pText[0]);
						mDestTexts[i].SetDisabled(true);
					}
				}
			}
			
			mDoneButton.Disable();
			DisableClickShield();
		}
		else
		{
			SnChannel.Play(_CorrectSeqVO, "VO_Pool", true, gameObject);
			//Wrong after 3 attempts, so do not let the player continue
			//The correct answer is displayed in a slot marked by styling it as "displayed" from a CmSeqItem.slotType.LABELED
			for (int i = 0; i < mSequence.pSeq.Count; i++)
			{
				//Setting all the destination slots to the correct answer
				mDestTexts[i].SetText(mSequence.pSeq[i].pText[0]);
				mDestSlots[i].SetTexture(_SquareCorrect);
				// Marking every slot as holding its own index keeps the destination state
				// consistent with the displayed answer.
				mDestItems[i] = i;
			}

			mCorrectTimer = CORRECT_SEQ_TIME;
			mCorrectTimerActive = true;
			
		}
	}
	
	void EndItemVO()
	{
		//if there is more to do after this round, drop the current texture when no longer playing
		mDestSlots[mSoundToPlay - 1].SetTexture(_SquareStill);
		
		// Each letter's voice is played in turn, highlighting its slot; after the last one the
		// next round begins.
		if (mSoundToPlay < mSequence.pSeq.Count)
		{
			mDestSlots[mSoundToPlay].SetTexture(_SquareCorrect);
			mCurrentItemVO = mItemVOs[mSoundToPlay];
			mSoundToPlay++;
			
			SnChannel.Play(mCurrentItemVO, "VO_Pool", true, gameObject);
			
		}
		else
		{
			//Round over, so continue on
			mCurrentItemVO = null;

			NextRound();
		}
	}
	
	void DetachItem(int index)
	{
		//Send the item where it belongs in the src list and available for dragging
		int srcIndex = GetSrcIndexFromDestIndex(index);
		ResetSrcItem(srcIndex);
		mSrcSlots[srcIndex].SetVisibility(true);
		
		
		//clears out the mDestItems value for later
		mDestItems[index] = -1;
		//IMPT: Always go back to an empty box
		mDestSlots[index].SetTexture(_SlotStill);
		
		mDestTexts[index].SetText("");
	}
	
	//This resolves the need to restore an item to its "still" state
	void ResetSrcItem(int index)
	{
		mSrcSlots[index].SetCenterReg(false);
		mSrcSlots[index].FindChildItemAt(0).SetCenterReg(false);
		mSrcSlots[index].SetPosition(mSrcPositions[index].x, mSrcPositions[index].y);
		mSrcSlots[index].SetInteractive(true);
	}
	
	//Methods for timers
	void ResetIdleTimer()
	{
		// Once the round has ended the crab stays stopped, and clicks no longer restart idles.
		if(mCrabState != crabState.stopped)
		{
			mIdleMgr.ResetIdles();
			mCrabIdleTimer = CRAB_IDLE_TIME;  //at CRAB_IDLE_TIME seconds, the crab reverts to "sleepy" state if nothing is clicked on by the user
			mCrabIdleTimerActive = true;
			mCrabState = crabState.idle;
		}	
	}
	
	//Correct Timer Handler methods
	void CorrectTimerHandler()
	{
		mCorrectTimerActive = false;
		mStartNextRound = true;
	}
	
	//Crab Idle Handler methods
	void CrabIdleHandler()
	{
		//Alter the crab state
		mCrabState = crabState.sleepy;
	}

	void PlayCrabAnim()
	{
		if(mCrabState != crabState.stopped)
		{
			// The names array follows the crabState values idle, lose, sleepy, win; stopped has no
			// entry and is filtered out above.
			mCrab.animation.Play(mCrabAnimNames[(int)mCrabState]);
			
			//Make sound effects for each category
			int randIndex;
			switch(mCrabState)
			{
				case crabState.idle:
					//idle sfx
					SnChannel.Play(_CrabIdleSFX, "SFX_Pool", true, gameObject);
					break;
				case crabState.sleepy:
					//sleep sfx
					SnChannel.Play(_CrabSleepSFX, "SFX_Pool", true, gameObject);
					break;
				case crabState.win:
					//win sfx
					randIndex = UnityEngine.Random.Range(0, _CrabWinSFX.Length);
					SnChannel.Play(_CrabWinSFX[randIndex], "SFX_Pool", true, gameObject);
					//Go back to idle
					mCrabState = crabState.idle;
					break;
				case crabState.lose:
					//lose sfx
					randIndex = UnityEngine.Random.Range(0, _CrabLoseSFX.Length);
					SnChannel.Play(_CrabLoseSFX[randIndex], "SFX_Pool", true, gameObject);
					//Go back to idle
					mCrabState = crabState.idle;
					break;
			}
		}
	}



    //--------------------
    //Helper Methods for Xml data unpacking

	int	GetDestIndexFromName(string itemName)
	{
		// Slot names are "SqDestSlot" plus a 1-based number; the prefix is 10 characters, so
		// "SqDestSlot3" parses to 3 and yields index 2. Renaming the prefix breaks this offset.
		return int.Parse(itemName.Substring(10)) - 1;	
	}

	int	GetSrcIndexFromName(string itemName)
	{
		// Same rule for "SqSrcSlot", whose prefix is 9 characters: "SqSrcSlot5" gives index 4.
		return int.Parse(itemName.Substring(9)) - 1;	
	}

	/// <summary>
	/// Destination items are matched to source slots by the sequence index they carry, so a
	/// destination value of -1 would match any unused source slot.
	/// </summary>
	UiItem GetSrcItemFromDestIndex(int index)
	{
		for (int i = 0; i < MAX_SEQ_LENGTH; i++)
		{
			if (mSrcItems[i] == mDestItems[index])
			{
				return mSrcSlots[i];	
			}
		}
		
		return null;
	}
	
	int GetSrcIndexFromDestIndex(int index)
	{
		for (int i = 0; i < MAX_SEQ_LENGTH; i++)
		{
			if (mSrcItems[i] == mDestItems[index])
			{
				return i;
			}
		}
		
		// Returns -1 when no source slot holds this item; callers index arrays with the result.
		return -1;
	}



	void SkipIntro()
	{
		Debug.Log ("intro VO interrupted");
		// Stopping the VO pool ends the intro, and its stop event runs the usual after-intro
		// steps.
		SnChannel.StopPool("VO_Pool");
	}

    //----------------
    //Click shield methods

    void EnableClickShield()
    {
		//Put shield over app controls and slots on the sequence panel
		InsertItemAt(mClickShield, GetNumItems());

		mToolbarInterface.SetInteractive(false);
    }

    void DisableClickShield()
    {
		RemoveItem(mClickShield);

		mToolbarInterface.SetInteractive(true);
    }

}
