/*
 * Runs one dress-up sorting game: each question places random critters on stage, scatters hat, bow
 * and shoe items, pre-fills some item types on every critter, and the player drags items from
 * three boxes onto critters until each critter wears the missing types. Start and the content
 * manager callbacks (InitialContentReady, then LoadItemContentFileReady) build each question in
 * InitialSlotSetUp, and Update moves the curtains and the held item and resolves drops. OnSnEvent
 * drives progress off sound completions: intro end lifts the click shield, answer sounds lead to
 * the next question or a retry. mCritterSlots and mSceneItems are shared by index, so critter
 * hotspots must be added before any item.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiCpMain : UiInterface
{
	const int IDLE_TIME = 15000;
	
	
	
	protected UiXsDoneDB mDoneDB;
	protected UiXsIncompleteDB mIncompleteDB;
	public AudioClip[] _LongIntrosVO;			// AudioClip of Intro
	public AudioClip[] _PromptVOs;				// AudioClip of Prompts
	public AudioClip[] _CorrectVOs;
	public AudioClip[] _IdleVOs;
	public AudioClip[] _HelpVOs;
	
	public AudioClip _PickupSFX;
	public AudioClip _PutDownSFX;
	public AudioClip _RecycleSFX;
	public AudioClip _WrongBinSFX;
	public AudioClip _WrongAnswerSFX;
	public AudioClip _CorrectAnswerSFX;
	public AudioClip _CurtainCloseFX;
	public AudioClip _CurtainOpenFX;
	public AudioClip _BackgroundMusic;
	
	public Texture[] _CritterTextures;
	public Texture[] _ItemTextures;
	
	public Texture _CritterSpotlight;
	public AudioClip[] _WrongVOs;				// AudioClip for the wrong answer
	public AudioClip[] _WrongFinishVOs;			// AudioClip for when player runs out of attempts
	
	
	private AudioClip mCurrentCorrectVO;
	private AudioClip mCurrentIdleVO;
	private AudioClip mCurrentPromptVO;
	private AudioClip mCurrentWrongVO;
	
	private UiButton mClickShield;

	private CoIdleManager mIdleMgr;			// Manages idles
	
	/// <summary>
	/// Row n-1 holds the x,y pairs for a stage of n critters, so between 1 and 10 critters can be
	/// laid out; for 3 critters the second critter uses (330, 300).
	/// </summary>
	private int[][] mCritterPositions = new int[][]{new int[] {  320, 200},
													new int[] {  260, 180,  420, 180},
													new int[] {  170, 300,  330, 300,  490, 300},
													new int[] {  330,  90,  260, 180,  420, 180,  330, 300},
													new int[] {  330,  90,  260, 180,  420, 180,  170, 300,  490, 300},
													new int[] {  330,  90,  260, 180,  420, 180,  170, 300,  330, 300,  490, 300},
													new int[] {  160,  90,  330,  90,  490,  90,  260, 180,  420, 180,  170, 300,  330, 300},
													new int[] {  160,  90,  330,  90,  490,  90,  260, 180,  420, 180,  170, 300,  330, 300,  490, 300},
													new int[] {  160,  90,  330,  90,  490,  90,  100, 180,  260, 180,  420, 180,  580, 180,  170, 300,  330, 300},
													new int[] {  160,  90,  330,  90,  490,  90,  100, 180,  260, 180,  420, 180,  580, 180,  170, 300,  330, 300,  490, 300}
													};
	/// <summary>
	/// Margin in pixels added on every side of a critter's click area, and added back when an item
	/// is fitted to a critter in DropItemOnCritter.
	/// </summary>
	private int mHotSpotOrigin = 15;
	
	CmInterface		mCM;
	CmRK			mCMRK;
	/// <summary>
	/// Zero-based index of the current question; also the round indicator slot to mark.
	/// </summary>
	int				mCurrentQuestionNum;
	UiRoundIndicator		mRoundIndicatorManager;
	int				mMinNumQuestionsPerRound;
	int				mNumberOfTypes;
	int				mQuantityMin;
	int				mQuantityMax;
	int				mItemQuantityMin;
	int				mItemQuantityMax;
	/// <summary>
	/// Wrong answers given on the current question, from 0 up to 3; reset in NextRound.
	/// </summary>
	int				mNumberOfAttemps;
	/// <summary>
	/// Question kind 0 to 6, picked in ReadItemContent; it chooses the prompt VO, which types are
	/// pre-filled, and which slots CheckIfSequenceIsCorrect requires.
	/// </summary>
	int				mQuestionId;
	bool			mPlayingIntro;
	
	int				mNumOfCritters;
	
	private UiXsAppButtons mToolbarInterface;
	private UiItem mDoneButton;
	private UiAnim2D mSpeakerButton;
	private UiAnim2D mLightsAnim;
	
	// Used to prevent placing item in wrong slot on mouse up at the end of a drag
	private bool mPickedUpItemThisFrame = false;
	
	// Curtain	
	private UiItem mCurtainLeft;
	private UiItem mCurtainRight;
	
	/// <summary>
	/// Set while the curtains slide open or closed; Update moves them 10 pixels per frame and
	/// clears the flag at the end point.
	/// </summary>
	bool mCurtainOpen;
	bool mCurtainClose;
	
	/// <summary>
	/// Set by OnSnEvent after an answer resolves; Update calls NextRound once the curtains are
	/// shut, or at once if no close was started.
	/// </summary>
	bool mNextRound;
	
	/// <summary>
	/// The item currently following the mouse, or null when nothing is held; most click and drop
	/// branches test it first.
	/// </summary>
	private UiItem		mDragItem;
	
	// Stores all the possible critter slots
	private UiItem[] mCritterSlots;
	
	// Stores all the items in the scene
	private List<UiItem> mSceneItems;
	/// <summary>
	/// Hides the whole interface and toolbar until content is loaded, and caches the curtains, done
	/// button, speaker and lights animation that later methods use.
	/// </summary>
	public override void Initialize()
	{
		Debug.Log("Initialize");
		
		base.Initialize();
		
		// Disable whole interface so that everything is invisible	
		SetVisibility(false);
		
		// Set up curtains
		mCurtainLeft = FindItem("CpCurtainLeft");
		mCurtainRight = FindItem("CpCurtainRight");
		mDoneButton = FindItem( "BtnCpDone" );
		mSpeakerButton = (UiAnim2D)FindItem("BtnCpSpeaker");
        mLightsAnim = (UiAnim2D)FindItem("AniCpLights");
		mLightsAnim.SetVisibility(false);
		mToolbarInterface = (UiXsAppButtons)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
		mToolbarInterface.SetInteractive(false);
		mToolbarInterface.SetVisibility(false);
	}
	
	public override void Start()
	{
		Debug.Log("Start");
		
		base.Start();
		
		mDoneDB = (UiXsDoneDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
		mIncompleteDB = (UiXsIncompleteDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");
		
		// Set up idle manager
		mIdleMgr = (CoIdleManager)GetComponent("CoIdleManager");
		
		// Start music
		SnIChannel backgroundMusic = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
		backgroundMusic.pLoop = true;
		
		// Add click shield (to be removed after intro)
		mClickShield = AddButton( new Rect( 0, 0, 800, 600 ), 1 );
		// The shield is created and taken straight out of the item list; EnableClickShield puts it
		// back on top whenever input must be blocked.
		RemoveItem(mClickShield);
		
		GameObject RoundIndicatorMgrObj = GameObject.Find("PfRoundIndicator");
		mRoundIndicatorManager = (UiRoundIndicator)RoundIndicatorMgrObj.GetComponent("UiRoundIndicator");
		
		// Input stays blocked through loading and the intro; it is lifted when the intro VO ends
		// or is skipped.
		EnableClickShield();
		InitializeContent();
	}
	
	/// <summary>
	/// Loads fallback lesson values when the game was not opened from the lesson menu, then starts
	/// the content manager, naming InitialContentReady as the method to call back when ready.
	/// </summary>
	private void InitializeContent()
	{
		Debug.Log("InitializeContent");
		
		// If game is not initialized from the main menu, load defaults
		if( CmLessonData.pSetByLessonMenu == false )
		{
			CmLessonData.pContentFile = "CritterContent.xml";
			CmLessonData.pContentTableName = "CrittersContent1to5";

			CmLessonData.pMinQuestionsPerRound = 3;
			CmLessonData.pTargetMasteryPercentage = 10;
		}
		
		mCM = new CmInterface();
		mCM.InitCM( gameObject, "InitialContentReady" );		
	}
	
	/// <summary>
	/// Content manager callback: sizes the round indicator to the minimum number of questions per
	/// round, begins the round, and requests the item content file.
	/// </summary>
	public void InitialContentReady()
	{
		Debug.Log("InitialContentReady");
		
		// Content Mgr
		mMinNumQuestionsPerRound = mCM.GetMinQuestionsPerRound();
		Debug.Log("mMinNumQuestionsPerRound: " + mMinNumQuestionsPerRound);
		
		// Round Indicator Mgr
		mRoundIndicatorManager.SetNumRounds( mMinNumQuestionsPerRound );
		mRoundIndicatorManager.Initialize();
		
		// Content Mgr
		mCM.BeginRound();
		
		// Schedule item content load on content mgr callback
		LoadItemContent();
	}
	
	/// <summary>
	/// Runs once at start and again from NextRound, so the content read and stage setup are
	/// repeated for every question.
	/// </summary>
	private void LoadItemContent()
	{
		Debug.Log("LoadItemContent");
		mCM.LoadContentFile( "LoadItemContentFileReady" );
	}
	
	public void LoadItemContentFileReady()
	{
		Debug.Log("LoadItemContentFileReady");
		
		// Now that we have the item content values, update our interface with these values
		ReadItemContent();
	}
	
	/// <summary>
	/// Content file callback target: reads the numeric parameters for one question, picks the
	/// question kind from how many item types are asked for, builds the stage, reveals the
	/// interface and plays the intro VO set.
	/// </summary>
	private void ReadItemContent()
	{
		string[] layout = new string[] { "85x85" };
		string[] modes = new string[] { "Host" };
		
		Debug.Log("ReadItemContent");
		CmBasicContent content = mCM.GetContent<CmBasicContent>( 1, false, "BasicContent", layout, modes, null );
		mCMRK = content.pBasicList[0].pRK;
		
		mNumberOfTypes = (int)content.pBasicList[0].pParamList["NumberOfTypes"];
		mQuantityMin = (int)content.pBasicList[0].pParamList["QuantityMin"];
		mQuantityMax = (int)content.pBasicList[0].pParamList["QuantityMax"];
		mItemQuantityMax = (int)content.pBasicList[0].pParamList["ItemQuantityMax"];
		mItemQuantityMin = (int)content.pBasicList[0].pParamList["ItemQuantityMin"];
		
		Debug.Log("NumberOfTypes: " + mNumberOfTypes);
		mQuestionId = 0;
		
		// Random.Range with int bounds excludes the maximum, so one type gives 0 to 2 and two
		// types give 3 to 5; any other value keeps 0.
		switch(mNumberOfTypes) {
			case 1:
				mQuestionId = Random.Range(0,3);
				break;
			case 2:
				mQuestionId = Random.Range(3,6);
				break;
			case 3:
				mQuestionId = 6;
				break;
		}
		
		// Indexes the prompt list directly by question kind, so _PromptVOs needs at least 7
		// entries.
		mCurrentPromptVO = _PromptVOs[mQuestionId];
		
		Debug.Log("QuantityMin: " + mQuantityMin);
		Debug.Log("QuantityMax: " + mQuantityMax);
		Debug.Log("ItemQuantityMax: " + mItemQuantityMax);
		Debug.Log("ItemQuantityMin: " + mItemQuantityMin);
		
		InitialSlotSetUp();
		
		SetVisibility(true);
		
		mToolbarInterface.SetVisibility(true);
		mToolbarInterface.SetInteractive(true);
		
		// Remove load screen
		RsResourceManager.DestroyLoadScreen();
		
		// Play intro
		SnChannel.Play(_LongIntrosVO, "VO_Pool", 0, true, gameObject);
		
		// We've started playing the intro
		mPlayingIntro = true;
	}
	
	/// <summary>
	/// Builds one question's stage; both the critter count and the item count are random and
	/// inclusive of their maximums.
	/// </summary>
	private void InitialSlotSetUp() {
		mRoundIndicatorManager.SetInProgress(mCurrentQuestionNum);
		
		int critter;
		int currTexture		= 0;
		
		// The + 1 makes QuantityMax reachable; for example min 2 and max 4 give 2, 3 or 4
		// critters.
		mNumOfCritters		= Random.Range(mQuantityMin,mQuantityMax + 1);
		int numOfItems		= Random.Range(mItemQuantityMin,mItemQuantityMax + 1);
		
		// Three slots per critter: index 3k holds the hat on critter k, 3k+1 the bow and 3k+2 the
		// shoes. A null slot means that type is not worn.
		mCritterSlots = new UiItem[mNumOfCritters * 3];
		// For every critter k the loop below adds the spotlight at 3k, the sprite at 3k+1 and the
		// click area at 3k+2; later code finds critter k's click area as mSceneItems[k * 3 + 2].
		mSceneItems = new List<UiItem>();
		
		
		for(int i = 0; i < mNumOfCritters; i++) {
			// Picks one of 10 critter kinds; the kind indexes _CritterTextures and the offset
			// tables in DropItemOnCritter.
			critter = Random.Range( 0, 10 );
			
			int pos = i*2;
			// The spotlight is centred under the critter: with the critter at x 320, a 100-wide
			// critter and a 60-wide spotlight, x is 320 + 50 - 30 = 340, and y is the critter's
			// bottom edge less 20.
			UiItem currSpot = AddItem(_CritterSpotlight, mCritterPositions[mNumOfCritters -1][pos] + _CritterTextures[critter].width/2 - _CritterSpotlight.width/2 , mCritterPositions[mNumOfCritters -1][pos + 1] + _CritterTextures[critter].height - 20, 45);
			currSpot.SetName("spotlight" + i);
			currSpot.SetInteractive(false);
			currSpot.SetVisibility(false);
			
			UiItem currSprite = AddItem(_CritterTextures[critter], mCritterPositions[mNumOfCritters -1][pos], mCritterPositions[mNumOfCritters -1][pos + 1], 20);
			currSprite.SetInteractive(false);
			
			// The click area is the critter texture grown by mHotSpotOrigin on each side: at (320,
			// 200) with a 100x120 texture it is (305, 185, 130, 150).
			Rect rect = new Rect( (int)( mCritterPositions[mNumOfCritters -1][pos] - mHotSpotOrigin ), (int)( mCritterPositions[mNumOfCritters -1][pos + 1] - mHotSpotOrigin ), _CritterTextures[critter].width + ( mHotSpotOrigin * 2 ), _CritterTextures[critter].height + ( mHotSpotOrigin * 2 ) );
			UiItem currArea = AddItem(rect, 15);
			// Encodes kind and stage index as critter|kind|index; hover, drop and setup code split
			// on '|' to read them back.
			currArea.SetName("critter|" + critter + "|" + i);
			currArea.SetInteractive(false);
			
			mSceneItems.Add(currSpot);
			mSceneItems.Add(currSprite);
			mSceneItems.Add(currArea);
		}
		
		for(int i = 0; i < numOfItems; i++) {
			// Loose decoration items are placed at random, independent of the critter slots, and
			// are never counted as worn.
			int x = Random.Range( 100, 500 );
			int y = Random.Range( 100, 350 );
			currTexture = Random.Range(0, _ItemTextures.Length);
			
			UiItem currItem = AddItem(_ItemTextures[currTexture], x, y, 40);
			
			// Texture index 0 to 9 is a bow, 10 to 20 a hat and 21 or above shoes; the box buttons
			// draw from 0 to 8, 10 to 19 and 21 to 30.
			if(currTexture < 10) {
				currItem.SetName("bow");
			} else if(currTexture < 21) {
				currItem.SetName("hat");
			} else {
				currItem.SetName("shoes");
			}
			
			mSceneItems.Add(currItem);
			
			// If any corner of the item lies inside a critter's click area, the item is moved just
			// right of that area; only the first overlapping critter is handled and the new spot
			// is not rechecked.
			Rect itemRect = currItem.GetRenderRectOnScreen();
			for(int j = 0; j < mNumOfCritters; j++) {
				UiItem currCritter = mSceneItems[j * 3 + 2];
				Rect critRect = currCritter.GetRenderRectOnScreen();
				
				Vector2 allPoints1 = new Vector2(itemRect.x,itemRect.y);
				Vector2 allPoints2 = new Vector2(allPoints1.x + itemRect.width,allPoints1.y);
				Vector2 allPoints3 = new Vector2(allPoints1.x + itemRect.width,allPoints1.y + itemRect.height);
				Vector2 allPoints4 = new Vector2(allPoints1.x,allPoints1.y + itemRect.height);
				if(critRect.Contains(allPoints1) || critRect.Contains(allPoints2) || critRect.Contains(allPoints3) || critRect.Contains(allPoints4)) {
					// The new x is 1 to 6 pixels past the area's right edge, and y lies within 30
					// pixels of the area's vertical centre.
					currItem.SetPosition(critRect.x + critRect.width + 1  + Random.Range(0f,5f), Random.Range(critRect.y + critRect.height/2 - 30, critRect.y + critRect.height/2 + 30));
					break;
				}
			}
		}
		
		
		// These types are pre-filled on every critter, leaving the others for the player: kind 0
		// leaves the hat, 1 the bow, 2 the shoes, 3 hat and bow, 4 hat and shoes, 5 bow and shoes,
		// and kind 6 pre-fills nothing.
		string[] questionString = null;
		switch(mQuestionId) {
			case 0:
				questionString = new string[]{"bow","shoes"};
				break;
			case 1:
				questionString = new string[]{"hat","shoes"};
				break;
			case 2:
				questionString = new string[]{"bow","hat"};
				break;
			case 3:
				questionString = new string[]{"shoes"};
				break;
			case 4:
				questionString = new string[]{"bow"};
				break;
			case 5:
				questionString = new string[]{"hat"};
				break;
		}
			
		for(int i = 0; questionString != null && i < questionString.Length; i++) {
			int offset = 0;
			int length = 10;
			switch(questionString[i]) {
				case "hat":
					offset = 10;
					break;
				case "bow":
					length = 9;
					break;
				case "shoes":
					offset = 21;
					break;
			}
			// Pre-filling reuses the player's drag path: AddItem picks the new item up and
			// DropItemOnCritter fits it into that critter's slot, playing the pickup and put-down
			// sounds each time.
			for(int j = 0; j < mNumOfCritters; j++) {
				AddItem(offset, length, questionString[i]);
				UiItem currItem = mSceneItems[j * 3 + 2];
				string[] critInfo = currItem.GetName().Split('|');
				DropItemOnCritter(currItem, int.Parse(critInfo[1]), int.Parse(critInfo[2]));
			}
			
		}
		
		// randomly fill up any of the blank slots
		for(int i = 0; i < 3; i++) {
			int itemOffSet = 0;
			int itemLength = 10;
			string typeString = "hat";
			
			// Only critter 0's three slots are tested, so a type is topped up only when it was not
			// pre-filled; index 0 means hat, 1 bow and 2 shoes.
			if(mCritterSlots[i] == null) {
				switch(i) {
					case 0:
						itemOffSet = 10;
						typeString = "hat";
						break;
					case 1:
						itemLength = 9;
						typeString = "bow";
						break;
					case 2:
						itemOffSet = 21;
						typeString = "shoes";
						break;
				}
				
				// Scans critters in order with a coin flip each and stops after numToFill
				// placements; for example 4 critters may give numToFill 2, placed on the first two
				// critters that win the flip.
				int numToFill = Random.Range(0,mNumOfCritters);
				for(int j = 0, k = 0; k < mNumOfCritters && j < numToFill; k++) {
					if(Random.Range(0,2) != 0){
						AddItem(itemOffSet, itemLength, typeString);
						UiItem currItem = mSceneItems[k * 3 + 2];
						string[] critInfo = currItem.GetName().Split('|');
						DropItemOnCritter(currItem, int.Parse(critInfo[1]), int.Parse(critInfo[2]));
						j++;
					}
				}
			}
		}
		
		// Starts the curtain opening that Update animates.
		mCurtainOpen = true;
		SnChannel.Play(_CurtainOpenFX, "SFX_Pool", 0, true, gameObject);
	}
	
	/// <summary>
	/// Removes every item this question added; mSceneItems itself is replaced on the next
	/// InitialSlotSetUp.
	/// </summary>
	private void clearScene() {
		for(int i = 0; i < mSceneItems.Count; i++) {
			RemoveItem(mSceneItems[i]);
		}
	}
	
	/// <summary>
	/// Lights a critter's spotlight while the pointer is over its click area, or over an item worn
	/// by that critter while something is being dragged.
	/// </summary>
	public override void ProcessHoverEnter(UiItem item)
	{
		base.ProcessHoverEnter( item );
		
		string[] itemInfo = item.GetName().Split('|');
		bool critterSpot = false;
		switch(itemInfo[0]) {
			case "critter":
				critterSpot = true;
				break;
			case "hat":
			case "bow":
			case "shoes":
				if(mDragItem != null) {
					for(int i=0; i < mCritterSlots.Length; i++) {
						if(mCritterSlots[i] == item) {
							// A slot index maps to its critter's click area: slot 7 belongs to
							// critter 7/3 = 2, whose area is mSceneItems[8].
							itemInfo = mSceneItems[((i/3) * 3 + 2)].GetName().Split('|');
							critterSpot = true;
							break;
						}
					}
				}
				break;
		}
		
		if(critterSpot) {
			UiItem tempSpot = FindItem("spotlight" + itemInfo[2]);
			if(tempSpot != null)
				tempSpot.SetVisibility(true);
		}
	}
	
	/// <summary>
	/// Mirror of ProcessHoverEnter: hides the same spotlight when the pointer leaves.
	/// </summary>
	public override void ProcessHoverExit(UiItem item)
	{
		base.ProcessHoverExit( item );
		
		string[] itemInfo = item.GetName().Split('|');
		bool critterSpot = false;
		switch(itemInfo[0]) {
			case "critter":
				critterSpot = true;
				break;
			case "hat":
			case "bow":
			case "shoes":
				if(mDragItem != null) {
					for(int i=0; i < mCritterSlots.Length; i++) {
						if(mCritterSlots[i] == item) {
							itemInfo = mSceneItems[((i/3) * 3 + 2)].GetName().Split('|');
							critterSpot = true;
							break;
						}
					}
				}
				break;
		}
		
		if(critterSpot) {
			UiItem tempSpot = FindItem("spotlight" + itemInfo[2]);
			if(tempSpot != null)
				tempSpot.SetVisibility(false);
		}
	}
	
	/// <summary>
	/// Routes clicks by item name; the box buttons and worn items start a drag only when nothing is
	/// already held.
	/// </summary>
	public override void ProcessClicked( UiItem item )
	{
		base.ProcessClicked( item );
		
		string Name = item.GetName();
		Debug.Log("item name: " + Name);
		
		
		// Emulate any idle activity so that idles don't fire off when the user is active
		mIdleMgr.ResetIdles();
		
		int offset = 0;
		int length = 10;
		
		switch(Name) {
			// Generate random hat or artifact
			case "BtnCpLeftBox":
				if(mDragItem != null)
					return;
				
				offset = 10;
				AddItem(offset, length, "hat");
				break;
			case "BtnCpCenterBox":
				if(mDragItem != null)
					return;
				
				length = 9;
				AddItem(offset, length, "bow");
				break;
			case "BtnCpRightBox":
				if(mDragItem != null)
					return;
				
				offset = 21;
				AddItem(offset, length, "shoes");
				break;
			case "hat":
			case "bow":
			case "shoes":
				// Picking up a worn item frees its slot first, so it no longer counts toward the
				// answer.
				if(mDragItem == null) {
					for(int i=0; i < mCritterSlots.Length; i++) {
						if(mCritterSlots[i] == item) {
							mCritterSlots[i] = null;
							break;
						}
					}
					DragItem(item);
				}
				break;
			
			// Check if the sequence is correct
			case "BtnCpDone":
				CheckIfSequenceIsCorrect();
				break;
				
			// Play Instructions
			case "BtnCpSpeaker":
				PlayRoundInstructions();
				break;
			
			// Help Button
			case "XsBtnHelp":
				int helpIndex = Random.Range(0,_HelpVOs.Length);
				SnChannel.Play(_HelpVOs[helpIndex], "VO_Pool", true, gameObject);
				break;
				
			// Back to doll house
			case "XsBtnBack":
			case "BtnDoneDB":
				QuitGame();
				break;
				
			case "BtnIncompleteDB":
				Debug.Log("Got back or ok btn");
				mIdleMgr.StopIdles();
				SetVisibility(false);
				mToolbarInterface.SetVisibility(false);
				RsResourceManager.LoadLevel("LearningHouse");
				break;
		}
	}
	
	/// <summary>
	/// Critter click areas take the mouse only while an item is held, so they cannot catch clicks
	/// meant for items at other times.
	/// </summary>
	private void activateCriters(bool state) {
		for(int i = 0; i < mNumOfCritters; i++) {
			UiItem critter = mSceneItems[i * 3 + 2];
			critter.SetInteractive(state);
		}
	}
	
	/// <summary>
	/// Draws a random texture from [offset, offset + len), creates the item at the mouse, records
	/// it in mSceneItems so clearScene removes it, and picks it up.
	/// </summary>
	private void AddItem(int offset, int len, string itemName) {
		int rand 	= Random.Range(offset, offset + len);
		UiItem item = new UiItem(this, _ItemTextures[rand], Input.mousePosition.x, Input.mousePosition.y, 40);
		item.SetName(itemName);
		mSceneItems.Add(item);
		DragItem(item);
	}
	
	/// <summary>
	/// Animates the curtains, moves the held item with the mouse, resolves drops on mouse release,
	/// and lets Space skip the intro.
	/// </summary>
	public override void Update()
	{
		base.Update();
		
		if(mCurtainOpen) {
			Vector2 cPos = mCurtainLeft.GetPosition();
			cPos.x = cPos.x - 10;
			mCurtainLeft.SetPosition(cPos.x, cPos.y);
			// Only the left curtain's position ends the slide; starting at x 0 it reaches -410
			// after 41 frames, and the right curtain moves the same distance the other way.
			if(cPos.x <= -410) {
				mCurtainOpen = false;
			}
			
			cPos = mCurtainRight.GetPosition();
			cPos.x = cPos.x + 10;
			mCurtainRight.SetPosition(cPos.x, cPos.y);
		}
		
		if(mCurtainClose) {
			Vector2 cPos = mCurtainLeft.GetPosition();
			cPos.x = cPos.x + 10;
			mCurtainLeft.SetPosition(cPos.x, cPos.y);
			
			if(cPos.x >= 0) {
				mCurtainClose = false;
				if(mNextRound) {
					NextRound();
				}
			}
			
			cPos = mCurtainRight.GetPosition();
			cPos.x = cPos.x - 10;
			mCurtainRight.SetPosition(cPos.x, cPos.y);
		} else if(mNextRound) {
			NextRound();
		}
			
		// Have the currently selected item follow the mouse
		if(mDragItem != null)
		{
			// Input.mousePosition counts y from the bottom of the screen, so it is flipped to
			// screen coordinates.
			mDragItem.SetToScreenPosition( Input.mousePosition.x,
											Screen.height - Input.mousePosition.y );
			
			// If the user just clicked on the item on the frame previous,
			// just clear the flag.
			if( mPickedUpItemThisFrame )
			{
				// Skips the first frame after a pickup so the release of the same click does not
				// drop the item at once; a release in a frame whose click the base interface
				// already processed is also ignored.
				mPickedUpItemThisFrame = false;
			}
			else if( Input.GetMouseButtonUp(0) && ( UiInterface.mClickProcessedFrame != Time.frameCount ) )
			{
				Debug.Log("GetMouseButtonUp");
				// Did the user just release the mouse? then drop the dragitem in the appropriate position
				UiItem item = GetMouseOverItem();
				// Nothing under the pointer: the item is dropped where it is.
				if(item == null) {
					DropDragItemAtPos(mDragItem.GetPosition());
				} else {
					string[] itemInfo = item.GetName().Split('|');
					switch(itemInfo[0]) {
						case "critter":
							DropItemOnCritter(item, int.Parse(itemInfo[1]), int.Parse(itemInfo[2]));
							break;
						case "BtnCpRecycleBin":
							RemoveItem(mDragItem);
							mDragItem = null;
							Screen.showCursor = true;
							SnChannel.Play(_RecycleSFX, "SFX_Pool", true);
							break;
						case "hat":
						case "bow":
						case "shoes":
							// Dropping on a worn item means dropping on its critter; a loose item
							// that fills no slot leaves the drag going.
							for(int i=0; i < mCritterSlots.Length; i++) {
								if(mCritterSlots[i] == item) {
									string[] critInfo = mSceneItems[((i/3) * 3 + 2)].GetName().Split('|');
									DropItemOnCritter(mSceneItems[((i/3) * 3 + 2)], int.Parse(critInfo[1]), int.Parse(critInfo[2]));
									
									// When the drop displaced nothing, the spotlight lit by the
									// hover is turned off here.
									if(mDragItem == null) {
										ProcessHoverExit(mSceneItems[((i/3) * 3 + 2)]);
									}
									break;
								}
							}
							break;
						case "BtnCpLeftBox":
							// Each box takes back only its own type; a wrong box plays a sound and
							// the item stays held.
							if(mDragItem.GetName() == "hat") {
								RemoveItem(mDragItem);
								mDragItem = null;
								Screen.showCursor = true;
							} else {
								SnChannel.Play(_WrongBinSFX, "SFX_Pool", true);
							}
							break;
						case "BtnCpCenterBox":
							if(mDragItem.GetName() == "bow") {
								RemoveItem(mDragItem);
								mDragItem = null;
								Screen.showCursor = true;
							} else {
								SnChannel.Play(_WrongBinSFX, "SFX_Pool", true);
							}
							break;
						case "BtnCpRightBox":
							if(mDragItem.GetName() == "shoes") {
								RemoveItem(mDragItem);
								mDragItem = null;
								Screen.showCursor = true;
							} else {
								SnChannel.Play(_WrongBinSFX, "SFX_Pool", true);
							}
							break;
					}
				}
				
				// Any branch that ended the drag also turns critter click areas back off.
				if(mDragItem == null) {
					activateCriters(false);
				}
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Space)) {
			Debug.Log("space key was pressed");
			if(mPlayingIntro) {
				SkipIntro();
			}
		}
	}
	
	
	/// <summary>
	/// Fits the held item into the slot of its type on the given critter and drops it there; if
	/// that slot was taken, the previous item is picked up so the player now holds it.
	/// </summary>
	private void DropItemOnCritter(UiItem critter, int critterType, int critterId) {
	// HOR BOW OFFSET
			int[] bowOffSet = new int[]{	36,
											36,
											 30,
											 30,
											 42,
											 42,
											 42,
											 33,
											 32,
											 32};
	// HOR SHOE OFFSET
			int[] shoeOffSet = new int[]{	 42,
												42,
												 30,
												 30,
												 44,
												 44,
												 44,
												 36,
												 34,
												 34};
												 
		float offSetX = 0;
		float offSetY = 0;
		// Turns the critter's stage index into the index of its hat slot; bow and shoes follow at
		// +1 and +2.
		critterId = critterId * 3;
		UiItem itemToReplace = null;
		
		switch(mDragItem.GetName()) {
			// HORIZONTAL HAT OFFSET
			//		(width of critter pic - (hotspot offset * 2))/2
			case "hat":
				if(mCritterSlots[critterId] != null) {
					itemToReplace = mCritterSlots[critterId];
				}
				Rect crittPos = critter.GetRenderRectOnScreen();
				// The click area is the texture width plus twice the margin, so this is half the
				// critter texture width; with the centre registration set in DragItem, the hat
				// sits centred on the critter.
				offSetX = (crittPos.width - ((mHotSpotOrigin * 2)))/2;
				
				// VERTICAL HAT OFFSET : 0
				offSetY = 0;
				
				mCritterSlots[critterId] = mDragItem;
				break;
			case "bow":
				critterId++;
				if(mCritterSlots[critterId] != null) {
					itemToReplace = mCritterSlots[critterId];
				}
				// HORIZONTAL BOW OFFSET 				
				offSetX = bowOffSet[critterType];
				offSetY = 50;
				
				mCritterSlots[critterId] = mDragItem;
				break;
			case "shoes":
				critterId += 2;
				if(mCritterSlots[critterId] != null) {
					itemToReplace = mCritterSlots[critterId];
				}
				// HORIZONTAL SHOE OFFSET
				offSetX = shoeOffSet[critterType];
				offSetY = 122;
				
				mCritterSlots[critterId] = mDragItem;
				break;
		}
		
		// Adding mHotSpotOrigin back cancels the margin of the click area; for example a kind 4
		// critter at (260, 180) has its area at (245, 165), and its bow lands at (245 + 42 + 15,
		// 165 + 50 + 15) = (302, 230).
		Vector2 itemPos = critter.GetPosition();
		itemPos.x += (offSetX + mHotSpotOrigin);
		itemPos.y += (offSetY + mHotSpotOrigin);
		DropDragItemAtPos(itemPos);
		
		// The replaced item is picked up only after the new one is placed, so mDragItem ends up
		// holding the old item.
		if(itemToReplace != null) {
			DragItem(itemToReplace);
		}
	}

	// Pick up the item to drag
	private void DragItem( UiItem item )
	{		
		mDragItem = item;
		
		// Set it to be centered at the mouse pointer (makes it easier to drag and keeps
		// things consistent when in selection mode versus dragging mode)
		mDragItem.SetCenterReg( true );	
		
		// Have hit detection on the drag item disabled
		// (this will prevent the user from clicking on rollovers
		// that are positioned beneath the currently selected item
		mDragItem.SetInteractive( false );
		
		// Remove from scene and put at very end
		RemoveItem( mDragItem );
		// Moving it to the end of the list puts it last in the interface's item order.
		InsertItemAt( mDragItem, GetNumItems() );
		
		Screen.showCursor = false;
		
		SnChannel.Play(_PickupSFX, "SFX_Pool", true);
		
		// The flag makes Update skip the release of the click that started this drag.
		mPickedUpItemThisFrame = true;
		activateCriters(true);
	}
	
	// Drop the item at the indicated position
	private void DropDragItemAtPos( Vector2 pos )
	{
		// Mark as deselected
		UiItem item = mDragItem;
		// Cleared first, so code after the drop sees that nothing is held.
		mDragItem = null;
		
		// Restore sort order based on zorder value
		RemoveItem( item );
		// Reinserted four places from the end, so the last four items in the list stay after the
		// dropped item.
		InsertItemAt( item, GetNumItems() - 4 );
		
		// Restore hit detection on the drag item
		item.SetPosition( pos.x, pos.y );
		item.SetInteractive( true );
		
		Screen.showCursor = true;
		
		SnChannel.Play(_PutDownSFX, "SFX_Pool", true);
		activateCriters(false);
	}

	// Enables/disables the click shield
	private void EnableClickShield()
	{
		// Placed last in the item list so it covers the 800x600 area it was made with.
		InsertItemAt( mClickShield, GetNumItems() );
		
		// Disable click events on other parts of the UI while the click shield is active
		mToolbarInterface.SetInteractive(false);
	}
	
	private void DisableClickShield()
	{
		RemoveItem( mClickShield );
		
		// Re-enable click events on other parts of the UI
		mToolbarInterface.SetInteractive(true);
	}
	
	/// <summary>
	/// Starts the current prompt and disables the speaker button until OnSnEvent sees the prompt
	/// finish.
	/// </summary>
	private void PlayRoundInstructions()
	{
		SnChannel.Play( mCurrentPromptVO, "VO_Pool", true, gameObject);
		PlaySpeakerAnim();
	}
	
	// Called by sound mgr when a sound event occurs
	public void OnSnEvent( SnEvent sndEvent )
	{
		// Completed, interrupted and timed-out sounds all count as finished, so skipped VOs still
		// advance the game.
		if( ( sndEvent.mType == SnEventType.COMPLETE ) ||
			( sndEvent.mType == SnEventType.INTERRUPT ) ||
			( sndEvent.mType == SnEventType.TIMEOUT ) )
		{
			Debug.Log("sound: " + sndEvent.mClip.name);
			
			// The intro set counts as over when its fifth clip ends, so _LongIntrosVO needs at
			// least 5 entries.
			if( sndEvent.mClip == _LongIntrosVO[4] )
			{
				Debug.Log("intro VO ended");
				
				// We're done playing the intro
				mPlayingIntro = false;
				
				// Remove click shield
				DisableClickShield();
				
				PlayRoundInstructions();
				
				// Play idles
				mIdleMgr.StartIdles();
			}
			else if( sndEvent.mClip == mCurrentPromptVO )
			{
				StopSpeakerAnim();
			}
			else if( sndEvent.mClip == _WrongAnswerSFX )
			{
				// A count of 3 means the third wrong answer: the wrong-finish set plays, and its
				// first clip ending moves on to the next question.
				if(mNumberOfAttemps == 3){
					SnChannel.Play(_WrongFinishVOs, "VO_Pool", 0, true, gameObject);
				} else {
					SnChannel.Play(mCurrentWrongVO, "VO_Pool", true, gameObject);
				}
			}
			else if( sndEvent.mClip == _CorrectAnswerSFX ){
				mLightsAnim.Stop();
				mLightsAnim.SetVisibility(false);
			}
			else if ( sndEvent.mClip == mCurrentCorrectVO || (sndEvent.mClip == _WrongFinishVOs[0])){
				if(mCurrentQuestionNum + 1 < mMinNumQuestionsPerRound) {
					mCurtainClose = true;
				}
				mNextRound = true;
				
				SnChannel.Play(_CurtainCloseFX, "SFX_Pool", 0, true, gameObject);
			}
			else if( sndEvent.mClip == mCurrentWrongVO ){
				// reenable done button after VO is completed
				mDoneButton.Enable();
				// After a wrong VO the player may try again.
				DisableClickShield();
			}
			else if( sndEvent.mClip == mCurrentIdleVO )
			{
				mIdleMgr.ResetIdles();
			}
		}
	}
	
	/// <summary>
	/// Checks only that each critter's required slots are filled, not which texture fills them; the
	/// first empty slot found sets item to the missing type (0 hat, 1 bow, 2 shoes), which picks
	/// the wrong VO.
	/// </summary>
	private void CheckIfSequenceIsCorrect() {
		bool isCorrect = true;
		
		int item = 0;
		
		
		Debug.Log("Is Correct? " + isCorrect);
		
		// i steps through hat-slot indices, one per critter; i+1 and i+2 are that critter's bow
		// and shoes slots.
		for(int i = 0; i < mCritterSlots.Length; i+=3) {
			if(mQuestionId == 0) {
				if(mCritterSlots[i] == null) {
					item = 0;
					isCorrect = false;
					break;
				}
			} else if(mQuestionId == 1) {
				if(mCritterSlots[i+1] == null) {
					item = 1;
					isCorrect = false;
					break;
				}
			} else if(mQuestionId == 2) {
				if(mCritterSlots[i+2] == null) {
					item = 2;
					isCorrect = false;
					break;
				}
			} else if(mQuestionId == 3) {
				if(mCritterSlots[i] == null) {
					item = 0;
					isCorrect = false;
					break;
				} else if(mCritterSlots[i+1] == null) {
					item = 1;
					isCorrect = false;
					break;
				}
			} else if(mQuestionId == 4) {
				if(mCritterSlots[i] == null) {
					item = 0;
					isCorrect = false;
					break;
				} else if(mCritterSlots[i+2] == null) {
					item = 2;
					isCorrect = false;
					break;
				}
			} else if(mQuestionId == 5) {
				if(mCritterSlots[i + 1] == null) {
					item = 1; 
					isCorrect = false;
					break;
				} else if(mCritterSlots[i+2] == null) {
					item = 2;
					isCorrect = false;
					break;
				}
			} else if(mQuestionId == 6) {
				if(mCritterSlots[i] == null) {
					item = 0;
					isCorrect = false;
					break;
				} else if(mCritterSlots[i+1] == null) {
					item = 1;
					isCorrect = false;
					break;
				} else if(mCritterSlots[i+2] == null) {
					item = 2;
					isCorrect = false;
					break;
				}
			}
		}
		
		if(isCorrect) {
			mCM.SetResultSuccess( mCMRK );
			mRoundIndicatorManager.SetComplete( mCurrentQuestionNum );
			
			mCurrentCorrectVO = _CorrectVOs[Random.Range(0,_CorrectVOs.Length)];
			SnChannel.Play(_CorrectAnswerSFX, "SFX_Pool", true, gameObject);
			SnChannel.Play(mCurrentCorrectVO, "VO_Pool", true, gameObject);
			
		} else {
			// Trace: the first wrong answer goes from 0 to 1 and the second from 1 to 2, each
			// recording a failure and playing a hint VO; the third goes from 2 to 3, marks the
			// question done, and ends with the wrong-finish VOs.
			if(mNumberOfAttemps <= 1) {
				mCM.SetResultFailure( mCMRK );
			}
			
			if(mNumberOfAttemps < 2) {
				mNumberOfAttemps++;
				mCurrentWrongVO = _WrongVOs[item];
				SnChannel.Play(_WrongAnswerSFX, "VO_Pool", true, gameObject);
			} else if (mNumberOfAttemps == 2) {
				// Reaching 3 tells OnSnEvent to play the finish VOs instead of a hint.
				mNumberOfAttemps++;
				mRoundIndicatorManager.SetComplete( mCurrentQuestionNum );
				SnChannel.Play(_WrongAnswerSFX, "VO_Pool", true, gameObject);
			}
		}
		
		// Input stays blocked until OnSnEvent lifts it after the wrong VO or NextRound starts the
		// next question.
		mDoneButton.Disable();
		EnableClickShield();
	}
	
	/// <summary>
	/// Clears the stage and advances; while questions remain it resets attempts and reloads
	/// content, which builds a new stage, otherwise it ends the round.
	/// </summary>
	private void NextRound() {
		Debug.Log("NextRound");
		mNextRound = false;
		mLightsAnim.Stop();
		mLightsAnim.SetVisibility(false);
		clearScene();
		mCurrentQuestionNum++;
		if(mCurrentQuestionNum < mMinNumQuestionsPerRound) {
			mDoneButton.Enable();
			DisableClickShield();
			mNumberOfAttemps = 0;
			LoadItemContent();
			PlayRoundInstructions();
		} else {
			mIdleMgr.StopIdles();
			EndRound();
		}
	}
	
	/// <summary>
	/// The content manager's EndRound result decides whether the completed or incomplete dialog is
	/// shown; their buttons are handled in ProcessClicked.
	/// </summary>
	void EndRound()
	{
		Debug.Log( "Round Over" );
		
		if (mCM.EndRound(true) == true) {
			Debug.Log("Completed (Mastered)");
			mDoneDB.Show(true);
		} else {
			Debug.Log("Not completed (Didn't Master)");
			mIncompleteDB.Show(true);
		}
	}
	
	/// <summary>
	/// Same steps as the end of the intro in OnSnEvent: lifts the shield, plays the prompt and
	/// starts idles.
	/// </summary>
	private void SkipIntro() {
		mPlayingIntro = false;
		Debug.Log( "intro VO interrupted" );
		DisableClickShield();
		PlayRoundInstructions();
		mIdleMgr.StartIdles();
	}
	
	/// <summary>
	/// Loops the speaker animation and disables the button so the prompt cannot be restarted while
	/// it plays.
	/// </summary>
	private void PlaySpeakerAnim()
	{
		mSpeakerButton.Play( 0, 999999, 2.0f );
		mSpeakerButton.SetInteractive( false );
	}

	private void StopSpeakerAnim()
	{
		mSpeakerButton.Stop();
		mSpeakerButton.SetInteractive( true );
	}
	
	/// <summary>
	/// Hides this game and its toolbar before loading the LearningHouse level.
	/// </summary>
	private void QuitGame() {
		Debug.Log("Quitting game");
		SetVisibility(false);
		mToolbarInterface.SetVisibility(false);
		RsResourceManager.LoadLevel("LearningHouse");
	}
}
