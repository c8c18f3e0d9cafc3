/*
 * Runs one bug-sorting activity: it loads question settings through CmInterface, spawns bugs of
 * chosen colors and shapes, shows the wanted counts on a notepad, and lets the player drag bugs
 * between play and a 20-slot box. Start begins loading and InitialContentReady opens the round;
 * each LoadItemContent call leads through LoadItemContentFileReady to ReadItemContent, which
 * clears the last question and builds a new one. Done checks the box against the notepad, and
 * sound events then either reopen input or call NextRound. Drags report back through AddBugToPlay,
 * AddBugToBox and RemoveBug.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiBuMain : UiInterface
{
	private const int IDLE_TIME = 15000;
	private const float FLASH_TIME = 0.15f;
	
	private const int NUM_COLORS = 5;
	private const int NUM_SHAPES = 5;
	/// <summary>
	/// Cap on bugs in play; ChooseDistracters trims distracters so the total stays at or below it.
	/// </summary>
	private const int MAX_BUGS = 25;
	/// <summary>
	/// Number of box slots; mSlotsInBox and mSlotsUse are sized by it and share indices.
	/// </summary>
	private const int MAX_BUGS_IN_BOX = 20;
	
	private enum GamePlayState
	{
		ROUND_START_1,
		ROUND_FINISH_1,
		ROUND_START_2,
		ROUND_FINISH_2,
		ROUND_START_3,
		ROUND_FINISH_3
	}
	
	protected UiXsDoneDB mDoneDB = null;
	protected UiXsIncompleteDB mIncompleteDB = null;
	
	public AudioClip[] _LongIntrosVO;
	public AudioClip[] _ShortIntrosVO;
	public AudioClip[] _IdleVOs;
	public AudioClip[] _HelpVOs;
	public AudioClip[] _WinVOs;
	public AudioClip[] _WrongVOs;
	public AudioClip _Wrong3VO;
	public AudioClip _WrongColorVO;
	public AudioClip _WrongShapeVO;
	public AudioClip _WrongColorShapeVO;
	public AudioClip _PromptVO;
	
	public AudioClip _BackgroundMusic;
	public AudioClip _CorrectSFX;
	public AudioClip _WrongSFX;
	public AudioClip _PickUpBoxSFX;
	public AudioClip _PickUpLeavesSFX;
	public AudioClip _PutDownBoxSFX;
	public AudioClip _PutDownLeavesSFX;
	
	public GameObject[] _BugList;
	public GameObject[] _NoteList;
	public Texture[] _ColorBlotches;
	public Texture[] _BugColors;
	
	private AudioClip mWrongFeedbackVO;
	private AudioClip mCurrentCorrectVO;
	private AudioClip mCurrentIdleVO;
	private Color mSavedColor;
	
	private GameObject mNotepadBox;
	private bool mNotepadHi;
	
	private GameObject mBuBackgroung;
	private GameObject mPolySurface1;
	private GameObject mPolySurface2;
	private GameObject mPolySurface3;
	
	private List<BuBugBehavior> mBugsInPlay;
	private List<BuBugBehavior> mBugsInBox;
	/// <summary>
	/// Slot centres in box x/z coordinates; e.g. slot 5 is column 1, row 1: (-12.5+0.75+1.5,
	/// 0.6+1.2) = (-10.25, 1.8).
	/// </summary>
	private Vector2[] mSlotsInBox;
	/// <summary>
	/// True where a slot holds a bug; set by AddBugToBox, cleared by RemoveBugFromBox and
	/// CleanUpQuestion.
	/// </summary>
	private bool[] mSlotsUse;
	/// <summary>
	/// One entry per notepad type; a color or shape of -1 means that attribute is not checked.
	/// </summary>
	private BuBugTypeDescription[] mBugTypeList;
	private GameObject[] mNoteIcons;
	private UiItem[] mNoteColors;
	private UiText[] mNoteText;
	
	private bool mPlayingIntro;
	/// <summary>
	/// Set after a drop so the next ProcessClicked call returns early once and clears it.
	/// </summary>
	public bool pIgnoreClick;
	
	private UiXsAppButtons mToolbarInterface;
	private UiItem mDoneButton;
	private UiAnim2D mSpeakerButton;
	protected UiRoundIndicator mRoundIndicatorManager;
	
	private bool mDisableClicks = true;
	private GamePlayState mGameState;
	
	private int mRoundNum;
	
	//Gameplay parameters, set from content
	public float BugMinHeight;
	public float BugMaxHeight;
	/// <summary>
	/// Done presses on the current question; NextRound resets it to 0 only when another question
	/// follows.
	/// </summary>
	private int mNumberOfAttemps;
	private int mNumberOfAttributes;
	private int mNumberOfTypes;
	private int mQuantityMin;
	private int mQuantityMax;
	private int mDistracters;
	
	private float mFlashTimer = FLASH_TIME;
	private bool mFlashTimerActive = false;
	
	private CoIdleManager mIdleMgr = null;
	
	private CmInterface mCM = null;
	private CmRK mCMRK = default(CmRK);
	/// <summary>
	/// Questions finished this round; 0 marks the first question, which plays the intro instead of
	/// the prompt.
	/// </summary>
	private int mCurrentQuestionNum;
	
	private int mMinNumQuestionsPerRound;
	
	public UiBuMain()
	{
	}
	
	/// <summary>
	/// Finds the toolbar, buttons, notepad items and the level's scene objects, and lays out the
	/// box's slots: 4 across and 5 down over the box's 6x6 area from x -12.5, z 0, so slot 1 is
	/// one cell right of slot 0 and slot 4 one cell below it.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		
		mToolbarInterface = (UiXsAppButtons)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
		mRoundIndicatorManager = (UiRoundIndicator)GameObject.Find("PfRoundIndicator").GetComponent("UiRoundIndicator");
		mIdleMgr = (CoIdleManager)GetComponent("CoIdleManager");
		mDoneButton = FindItem("BtnBuDone");
		mSpeakerButton = (UiAnim2D)FindItem("BtnBuSpeaker");
		
		mNoteColors = new UiItem[3];
		mNoteText = new UiText[3];
		for(int i=0; i<3; i++)
		{
			mNoteColors[i] = FindItem("BuNoteColor"+(i+1));
			mNoteText[i] = (UiText)FindItem("BuNoteText"+(i+1));
		}
		
		mBuBackgroung = GameObject.Find("BuBackground");
		mNotepadBox = GameObject.Find("BuNotepadBox");
		mPolySurface1 = GameObject.Find("polySurface1");
		mPolySurface2 = GameObject.Find("polySurface2");
		mPolySurface3 = GameObject.Find("polySurface3");
		// Saved so the flash and StopSpeakerAnim can restore the notepad's colour.
		mSavedColor = mNotepadBox.renderer.material.color;
		
		mSlotsInBox = new Vector2[MAX_BUGS_IN_BOX];
		mSlotsUse = new bool[MAX_BUGS_IN_BOX];
		for(int i=0; i<MAX_BUGS_IN_BOX; i++)
		{
			mSlotsInBox[i] = new Vector2(-12.5f + 0.75f + 1.5f*(i%4), 0.6f + 1.2f*(i/4));
		}
		
		SetVisibility(false);
		SetBackgroundVisibility(false);
	}
	
	public override void Start()
	{
		Debug.Log("Start");
		base.Start();
		
		//XsDone stuff
		mDoneDB = (UiXsDoneDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
		mIncompleteDB = (UiXsIncompleteDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");
		SnIChannel background = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
		background.pLoop = true;
		
		// The toolbar stays inert until the first question is built.
		EnableClickShield();
		
		InitializeContent();
	}
	
	private void InitializeContent()
	{
		if(!CmLessonData.pSetByLessonMenu)
		{
			CmLessonData.pContentFile = "BugCatcherContent.xml";
			CmLessonData.pContentTableName = "BugCatcherContent1to10";
			CmLessonData.pMinQuestionsPerRound = 3;
			CmLessonData.pTargetMasteryPercentage = 10f;
		}
		
		mCM = new CmInterface();
		// The string names the method that continues loading, so InitialContentReady must keep
		// that name; LoadItemContent does the same with LoadItemContentFileReady.
		mCM.InitCM(gameObject, "InitialContentReady");
	}
	
	public void InitialContentReady()
	{
		mMinNumQuestionsPerRound = mCM.GetMinQuestionsPerRound();
		Debug.Log("mMinNumQuestionsPerRound: "+mMinNumQuestionsPerRound);
		// The indicator gets one step per question.
		mRoundIndicatorManager.SetNumRounds(mMinNumQuestionsPerRound);
		mRoundIndicatorManager.Initialize();
		mCM.BeginRound();
		LoadItemContent();
	}
	
	private void LoadItemContent()
	{
		mCM.LoadContentFile("LoadItemContentFileReady");
	}
	
	public void LoadItemContentFileReady()
	{
		ReadItemContent();
	}
	
	private void ReadItemContent()
	{
		string[] smReqColParams = {"85x85"};
		string[] smReqParams = {"Host"};
		
		Dictionary<string, object> paramList = default(Dictionary<string, object> );
		CmBasicContent CBC = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", smReqColParams, smReqParams, paramList); 
		
		// Only the first content entry is used: its key is kept for SetResultSuccess and
		// SetResultFailure, and its parameters, each cast straight to int, set up the question.
		mCMRK = CBC.pBasicList[0].pRK;
		
		mNumberOfAttributes = (int)CBC.pBasicList[0].pParamList["NumberOfAttributes"];
		mNumberOfTypes = (int)CBC.pBasicList[0].pParamList["NumberOfTypes"];
		mQuantityMin = (int)CBC.pBasicList[0].pParamList["QuantityMin"];
		mQuantityMax = (int)CBC.pBasicList[0].pParamList["QuantityMax"];
		mDistracters = (int)CBC.pBasicList[0].pParamList["Distracters"];
		
    	Debug.Log("NumberOfAttributes: "+mNumberOfAttributes);
    	Debug.Log("NumberOfTypes: "+mNumberOfTypes);
    	Debug.Log("QuantityMin: "+mQuantityMin);
    	Debug.Log("QuantityMax: "+mQuantityMax);
    	Debug.Log("Distracters: "+mDistracters);
		
		// This must come before the new lists, because it destroys the previous question's bugs
		// and sets both lists to null.
		CleanUpQuestion();
		mBugsInPlay = new List<BuBugBehavior>();
		mBugsInBox = new List<BuBugBehavior>();
		// ChooseBugs fills mBugsInPlay and mBugTypeList, which ShowNoteBook and DisplayBugs then
		// read.
		ChooseBugs();
		ShowNoteBook();
		DisplayBugs();
		
		// On the first question the UI is revealed and the intro plays; when it ends, OnSnEvent
		// plays the prompt.
		if(mCurrentQuestionNum == 0)
		{
			SetVisibility(true);
			SetBackgroundVisibility(true);
			mToolbarInterface.SetVisibility(true);
			mToolbarInterface.SetInteractive(true);
			RsResourceManager.DestroyLoadScreen();
			SnChannel.Play(_ShortIntrosVO, "VO_Pool", 5, true, gameObject);
			mPlayingIntro = true;
		}
	
		DisableClickShield();
		mDoneButton.Enable();
		mSpeakerButton.Enable();
		
		//don't play on first round, because there are 2 speeches
		if(mCurrentQuestionNum > 0)
		{
			PlayRoundInstructions();
		}
	}
	
	private void SetUpContent()
	{
		
	}
	
	public void AddBugToPlay(BuBugBehavior theBug)
	{
		// Called when a bug is dropped outside the box; it re-enables the controls that RemoveBug
		// disabled for the drag.
		mBugsInPlay.Add(theBug);
		mToolbarInterface.SetInteractive(true);
		mDoneButton.Enable();
		mSpeakerButton.Enable();
		pIgnoreClick = true;
		
		SnChannel.Play(_PutDownLeavesSFX, "SFX_Pool", true);
	}
	
	public void RemoveBugFromPlay(BuBugBehavior theBug)
	{
		mBugsInPlay.Remove(theBug);
		
		SnChannel.Play(_PickUpLeavesSFX, "SFX_Pool", true);
	}
	
	public bool AddBugToBox(BuBugBehavior theBug, Vector2 mousePos)
	{
		// Each slot's hit area is one cell: width 1.5 (slot 0 to slot 1) and height 1.2 (slot 0 to
		// slot 4).
		Rect newRect = new Rect(0, 0, Vector2.Distance(mSlotsInBox[1], mSlotsInBox[0]), Vector2.Distance(mSlotsInBox[4], mSlotsInBox[0]));
		bool result = false;
		
		// Slots are tested in order and the first one under mousePos wins; if that slot is taken
		// the bug goes to the lowest free slot, and if none is free the loop goes on with result
		// false.
		for(int i=0; i<MAX_BUGS_IN_BOX; i++)
		{
			newRect.x = mSlotsInBox[i].x-newRect.width/2;
			newRect.y = mSlotsInBox[i].y-newRect.width/2;
			if(newRect.Contains(mousePos))
			{
				if(mSlotsUse[i])
				{
					for(int j=0; j<MAX_BUGS_IN_BOX && !result; j++)
					{
						if(!mSlotsUse[j])
						{
							i = j;
							result = true;
						}
					}
				}
				else
				{
					result = true;
				}
			}
			
			if(result)
			{
				// Box x maps to world x and box y to world z, at height 5.
				theBug.gameObject.transform.position = new Vector3(mSlotsInBox[i].x, 5, mSlotsInBox[i].y);
				mSlotsUse[i] = true;
				theBug.SetSlotID(i);
				mBugsInBox.Add(theBug);
				break;
			}
		}
		
		if(result)
		{
			mToolbarInterface.SetInteractive(true);
			mDoneButton.Enable();
			mSpeakerButton.Enable();
			pIgnoreClick = true;
			SnChannel.Play(_PutDownBoxSFX, "SFX_Pool", true);
		}
		// False means the bug was not placed in any slot.
		return result;
	}
	
	public void RemoveBugFromBox(BuBugBehavior theBug)
	{
		mBugsInBox.Remove(theBug);
		// The slot is freed by the bug's stored id before the id is reset to 0.
		mSlotsUse[theBug.GetSlotID()] = false;
		theBug.SetSlotID(0);
		
		SnChannel.Play(_PickUpBoxSFX, "SFX_Pool", true);
	}
	
	public void RemoveBug(BuBugBehavior theBug)
	{
		// Called as a drag starts: detaches the bug from whichever list holds it, then disables
		// the controls until AddBugToPlay or AddBugToBox re-enables them.
		if(mBugsInPlay.IndexOf(theBug) != -1)
		{
			RemoveBugFromPlay(theBug);
		}
		else if(mBugsInBox.IndexOf(theBug) != -1)
		{
			RemoveBugFromBox(theBug);
		}
		//move bug behind box while it is being dragged
		theBug.gameObject.transform.position = new Vector3(theBug.gameObject.transform.position.x, 15, theBug.gameObject.transform.position.z);
		
		mToolbarInterface.SetInteractive(false);
		mDoneButton.Disable();
		mSpeakerButton.Disable();
	}
	
	private void PlayRoundInstructions()
	{
		SnChannel.Play(_PromptVO, "VO_Pool", 5, true, gameObject);
		PlaySpeakerAnim();
	}
	
	public void OnSnEvent(SnEvent sndEvent)
	{
		// Completed, looped and stopped playback are all handled alike, so a clip cut short counts
		// as ended.
		if(sndEvent.mType == SnEventType.PlaybackComplete || sndEvent.mType == SnEventType.PlaybackLooped || sndEvent.mType == SnEventType.PlaybackStopped)
		{
			// The end of the intro clip at index 3 marks the current round on the indicator, lifts
			// the click shield, plays the prompt and starts idle prompts.
			if(sndEvent.mClip == _ShortIntrosVO[3])
			{
				Debug.Log("intro VO ended");
				Debug.Log("sndEvent.mClip: "+sndEvent.mClip.name);
				mRoundIndicatorManager.SetInProgress(mRoundNum);
				mPlayingIntro = false;
				DisableClickShield();
				PlayRoundInstructions();
				mIdleMgr.StartIdles();
			}
			else if(sndEvent.mClip == _PromptVO)
			{
				StopSpeakerAnim();
			}
			else if(sndEvent.mClip == mCurrentCorrectVO)
			{
				NextRound();
			}
			else if(sndEvent.mClip == mWrongFeedbackVO ||
					sndEvent.mClip == _WrongVOs[0] ||
					sndEvent.mClip == _WrongVOs[1] ||
					sndEvent.mClip == _Wrong3VO)
			{
				// After a third wrong answer the question is given up; after the first or second,
				// input comes back for another try.
				if(mNumberOfAttemps == 3)
				{
					NextRound();
				}
				else
				{
					DisableClickShield();
					mDoneButton.Enable();
					mSpeakerButton.Enable();
				}
			}
		}
	}
	
	private void PlaySpeakerAnim()
	{
		// Loops the speaker animation and starts the notepad flash, which Update drives until the
		// prompt ends and StopSpeakerAnim runs.
		mSpeakerButton.Play(0, 999999, 2f);
		mSpeakerButton.SetInteractive(false);
		mFlashTimer = FLASH_TIME;
		mFlashTimerActive = true;
	}
	
	private void StopSpeakerAnim()
	{
		mFlashTimerActive = false;
		mNotepadHi = false;
		// Restores the saved colour in case the flash stopped on yellow.
		mNotepadBox.renderer.material.color = mSavedColor;
		mSpeakerButton.Stop();
		mSpeakerButton.SetInteractive(true);
	}
	
	private void NextRound()
	{
		// mRoundNum advances with mCurrentQuestionNum. E.g. with 3 questions per round, the third
		// call makes mCurrentQuestionNum 3 and ends the round.
		mRoundNum++;
		mRoundIndicatorManager.SetInProgress(mRoundNum);
		
		mCurrentQuestionNum++;
		
		if(mCurrentQuestionNum < mMinNumQuestionsPerRound)
		{
			mNumberOfAttemps = 0;
			LoadItemContent();
		}
		else
		{
			mIdleMgr.ResetIdles();
			EndRound();
		}
	}
	
	private void EndRound()
	{
		// The result of EndRound(true) picks the done or incomplete dialog; their buttons in
		// ProcessClicked leave the level.
		if(mCM.EndRound(true))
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
	
	private void ChooseBugs()
	{
		mWrongFeedbackVO = _WrongColorShapeVO;
		//choose to sort by color, shape or color and shape
		if(mNumberOfAttributes == 2)
		{
			mWrongFeedbackVO = _WrongColorShapeVO;
			ChooseColorShapes();
		}
		else if(UnityEngine.Random.Range(0, 2) == 1)
		{
			mWrongFeedbackVO = _WrongColorVO;
			ChooseColors();
		}
		else
		{
			mWrongFeedbackVO = _WrongShapeVO;
			ChooseShapes();
		}
		
		ChooseDistracters();
	}
	
	private void ChooseColors()
	{
		int i;
		int bugCount;
		bool okay;
		int newRand = 0;
		int shapeRand;
		
		mBugTypeList = new BuBugTypeDescription[mNumberOfTypes];
		int[] usedColors = new int[mNumberOfTypes];
		
		for(i=0; i<mNumberOfTypes; i++)
		{
			okay = false;
			// Redraws until the value is not yet in usedColors, so no two types share a color.
			while(!okay)
			{
				newRand = UnityEngine.Random.Range(0, NUM_COLORS);
				if(Array.IndexOf(usedColors, newRand) == -1)
				{
					okay = true;
				}
			}
			usedColors[i] = newRand;
			// The int overload of Range excludes its max, so counts run from mQuantityMin to
			// mQuantityMax - 1; e.g. 3 and 6 give 3, 4 or 5.
			bugCount = UnityEngine.Random.Range(mQuantityMin, mQuantityMax);
			mBugTypeList[i] = new BuBugTypeDescription(newRand, -1, bugCount);
			
			Debug.Log("bug count: "+bugCount);
			
			shapeRand = 1;
			// Only color is sorted here, so each bug of this type gets a random shape.
			for(int j=0; j<bugCount; j++)
			{
				shapeRand = UnityEngine.Random.Range(0, NUM_SHAPES);
				mBugsInPlay.Add(CreateBug(newRand, shapeRand, mBugsInPlay.Count));
			}
		}
	}
	
	private void ChooseShapes()
	{
		int i;
		int bugCount;
		bool okay;
		int newRand = 0;
		int colorRand;
		
		mBugTypeList = new BuBugTypeDescription[mNumberOfTypes];
		int[] usedShapes = new int[mNumberOfTypes];
		
		for(i=0; i<mNumberOfTypes; i++)
		{
			okay = false;
			while(!okay)
			{
				newRand = UnityEngine.Random.Range(0, NUM_COLORS);
				if(Array.IndexOf(usedShapes, newRand) == -1)
				{
					okay = true;
				}
			}
			usedShapes[i] = newRand;
			bugCount = UnityEngine.Random.Range(mQuantityMin, mQuantityMax);
			// Color -1 marks the type as shape-only; its bugs get random colors.
			mBugTypeList[i] = new BuBugTypeDescription(-1, newRand, bugCount);
			
			Debug.Log("bug count: "+bugCount);
			
			colorRand = 1;
			for(int j=0; j<bugCount; j++)
			{
				colorRand = UnityEngine.Random.Range(0, NUM_COLORS);
				mBugsInPlay.Add(CreateBug(colorRand, newRand, mBugsInPlay.Count));
			}
		}
	}
	
	private void ChooseColorShapes()
	{
		int i;
		int bugCount;
		bool okay;
		int newRand = 0;
		int shapeRand;
		
		mBugTypeList = new BuBugTypeDescription[mNumberOfTypes];
		int[] usedColors = new int[mNumberOfTypes];
		
		for(i=0; i<mNumberOfTypes; i++)
		{
			okay = false;
			while(!okay)
			{
				newRand = UnityEngine.Random.Range(0, NUM_COLORS);
				if(Array.IndexOf(usedColors, newRand) == -1)
				{
					okay = true;
				}
			}
			usedColors[i] = newRand;
			// The shape is drawn with no uniqueness check; the unique color keeps types apart.
			shapeRand = UnityEngine.Random.Range(0, NUM_SHAPES);
			bugCount = UnityEngine.Random.Range(mQuantityMin, mQuantityMax);
			mBugTypeList[i] = new BuBugTypeDescription(newRand, shapeRand, bugCount);
			
			Debug.Log("bug count: "+bugCount);
			
			for(int j=0; j<bugCount; j++)
			{
				mBugsInPlay.Add(CreateBug(newRand, shapeRand, mBugsInPlay.Count));
			}
		}
	}
	
	private void ChooseDistracters()
	{
		int colorRand;
		int shapeRand;
		
		// E.g. 20 target bugs and 8 distracters: the cap lowers distracters to 25 - 20 = 5.
		// Distracters are fully random and may match a notepad type.
		if(mDistracters + mBugsInPlay.Count > MAX_BUGS)
		{
			mDistracters = MAX_BUGS - mBugsInPlay.Count;
		}
		
		for(int i=0; i<mDistracters; i++)
		{
			colorRand = UnityEngine.Random.Range(0, NUM_COLORS);
			shapeRand = UnityEngine.Random.Range(0, NUM_SHAPES);
			mBugsInPlay.Add(CreateBug(colorRand, shapeRand, mBugsInPlay.Count));
		}
	}
	
	private BuBugBehavior CreateBug(int colorIndex, int shapeIndex, int bugID)
	{
		// Prefab by shape, start position by bug id; the id suffix on the name lets the root-path
		// Find below reach this bug's own MainRoot child.
		GameObject newBug = (GameObject)UnityEngine.Object.Instantiate(_BugList[shapeIndex], BuBugBehavior.GetStartLocation(bugID), Quaternion.identity);
		newBug.name = newBug.name+bugID;
		newBug.transform.position = new Vector3(newBug.transform.position.x, UnityEngine.Random.Range(BugMinHeight, BugMaxHeight), newBug.transform.position.z);
		string nameSuffix = "/"+newBug.name+"/MainRoot";
		GameObject bodyObj = GameObject.Find(nameSuffix);
		
		bodyObj.renderer.materials[0].SetTexture("_MainTex", _BugColors[colorIndex]);
		
		BuBugBehavior newBugBehave = (BuBugBehavior)newBug.GetComponent("BuBugBehavior");
		newBugBehave.SetBugProperties(colorIndex, shapeIndex, bugID);
		
		return newBugBehave;
	}
	
	private GameObject CreateNoteIcon(int colorIndex, int shapeIndex, Vector3 pos)
	{
		GameObject newNoteIcon;
		
		// Color -1 gives an untextured grey shape; shape -1 gives null because ShowNoteBook shows
		// a color blotch instead; otherwise the shape is textured with the type's color.
		if(colorIndex == -1)
		{
			newNoteIcon = (GameObject)UnityEngine.Object.Instantiate(_NoteList[shapeIndex], pos, Quaternion.identity);
			string nameSuffix = "/"+newNoteIcon.name+"/MainRoot";
			GameObject bodyObj = GameObject.Find(nameSuffix);
			bodyObj.renderer.materials[0].SetTexture("_MainTex", null);
			bodyObj.renderer.materials[0].SetColor("_Color", Color.grey);
		}
		else if(shapeIndex == -1)
		{
			newNoteIcon = null; //use text icon instead
		}
		else
		{
			newNoteIcon = (GameObject)UnityEngine.Object.Instantiate(_NoteList[shapeIndex], pos, Quaternion.identity);
			newNoteIcon.name = newNoteIcon.name+colorIndex;
			string nameSuffix = "/"+newNoteIcon.name+"/MainRoot";
			GameObject bodyObj = GameObject.Find(nameSuffix);
			bodyObj.renderer.materials[0].SetTexture("_MainTex", _BugColors[colorIndex]);
		}
		
		return newNoteIcon;
	}
	
	private void ShowNoteBook()
	{
		int i;
		float[] colValues = {10.68f, 8f, 6.43f};
		float colX = 6.5f;
		float rowZ = 3.3f;
		Vector3 pos;
		
	    // The notepad has three rows (three color items, text items and x positions), so
	    // mNumberOfTypes must be at most 3.
	    mNoteIcons = new GameObject[mNumberOfTypes];
		for(i=0; i<mNumberOfTypes; i++)
		{
			if(mBugTypeList[i].GetShape() == -1)
			{
				mNoteColors[i].SetTexture(_ColorBlotches[mBugTypeList[i].GetColor()]);
				mNoteColors[i].SetVisibility(true);
				mNoteIcons[i] = null;
			}
			else
			{
				// Row i's icon sits at x colValues[i], y 6.5, z 3.3.
				pos = new Vector3(colValues[i], colX, rowZ);
				mNoteIcons[i] = CreateNoteIcon(mBugTypeList[i].GetColor(), mBugTypeList[i].GetShape(), pos);
			}
			// Each row's text is the number of bugs of that type the box must hold.
			mNoteText[i].SetText(mBugTypeList[i].GetNumDesired().ToString());
			mNoteText[i].SetVisibility(true);
		}
	}
	
	private void DisplayBugs()
	{
		for(int i=0; i<mBugsInPlay.Count; i++)
		{
			mBugsInPlay[i].StartBug();
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		if(Input.GetKeyDown(KeyCode.Space))
		{
			Debug.Log("space key was pressed");
			if(mPlayingIntro)
			{
				SkipIntro();
			}
		}
		
		// While the prompt plays, the notepad colour toggles every FLASH_TIME seconds.
		if(mFlashTimerActive)
		{
			mFlashTimer -= Time.deltaTime;
			if(mFlashTimer < 0)
			{
				FlashTimerHandler();
			}
		}
	}
	
	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);
		
		Debug.Log("item name: "+item.GetName());
		
		// Every click, even an ignored one, resets idle prompts.
		ResetIdleTimer();
		
		if(pIgnoreClick)
		{
			pIgnoreClick = false;
			return;
		}
		
		string itemName = item.GetName();
		int randNum;
		
		switch(itemName)
		{
			case "BtnBuDone":
				CheckNotepadConditions();
				break;
			
			case "BtnBuSpeaker":
				//play instructions
				PlayRoundInstructions();
				break;
				
			case "XsBtnHelp":
				//play help audio
				randNum = UnityEngine.Random.Range(0, _HelpVOs.Length);
				SnChannel.Play(_HelpVOs[randNum], "VO_Pool", true, gameObject);
				break;
			
			// Back or either end dialog stops idles and destroys the question's objects before the
			// hub level loads.
			case "XsBtnBack":
			case "BtnDoneDB":
			case "BtnIncompleteDB":
				Debug.Log("Got back or ok btn");
				mIdleMgr.StopIdles();
				CleanUpQuestion();
				SetVisibility(false);
				SetBackgroundVisibility(false);
				mToolbarInterface.SetVisibility(false);
				RsResourceManager.LoadLevel("LearningHouse");
				break;
			
			default:
				break;
		}
	}
	
	private void CheckNotepadConditions()
	{
		bool result = false;
		BuBugTypeDescription currType;
		BuBugBehavior currBug;
		int currCount;
		int targetNum = 0;
		int randNum;
		
		mDoneButton.Disable();
		mSpeakerButton.Disable();
		// Input stays blocked until the feedback VO ends; OnSnEvent then reopens it or moves on.
		EnableClickShield();
		
		for(int i=0; i<mBugTypeList.Length; i++)
		{
			currType = mBugTypeList[i];
			currCount = 0;
			
			//count bugs
			for(int j=0; j<mBugsInBox.Count; j++)
			{
				currBug = mBugsInBox[j];
				
				// A -1 in the type matches any value, so a color-only type counts every boxed bug
				// of that color, whatever its shape.
				if(currType.GetColor()==-1 || currBug.GetColor()==currType.GetColor())
				{
					if(currType.GetShape()==-1 || currBug.GetShape()==currType.GetShape())
					{
						currCount++;
					}
				}
			}
			
			//add to target count
			targetNum += currType.GetNumDesired();
			
			//see if gathered bug type count == notepad desired count
			if(currType.GetNumDesired() == currCount)
			{
				result = true;
			}
			else
			{
				result = false;
				break;
			}
		}
		
		// The total must match too, so extra bugs fail. E.g. notepad 3 red and 4 blue, box 3 red,
		// 4 blue and 1 green: each type matches but 7 != 8.
		if(targetNum != mBugsInBox.Count)
		{
			result = false;
		}

		mNumberOfAttemps++;
		
		if(result)
		{
			// Only a first-try win is recorded as success; a first wrong answer records failure,
			// and later attempts record nothing.
			if(mNumberOfAttemps == 1)
			{
				mCM.SetResultSuccess(mCMRK);
			}
			
			mCurrentCorrectVO =_WinVOs[UnityEngine.Random.Range(0, _WinVOs.Length)];
			SnChannel.Play(mCurrentCorrectVO, "VO_Pool", 5, true, gameObject);
			SnChannel.Play(_CorrectSFX, "SFX_Pool", true);
		}
		else
		{
			SnChannel.Play(_WrongSFX, "SFX_Pool", true);
			switch(mNumberOfAttemps)
			{
				case 1:
					mCM.SetResultFailure(mCMRK);
					SnChannel.Play(mWrongFeedbackVO, "VO_Pool", 5, true, gameObject);
					break;
				
				case 2:
					randNum = UnityEngine.Random.Range(0, _WrongVOs.Length);
					SnChannel.Play(_WrongVOs[randNum], "VO_Pool", 5, true, gameObject);
					break;
				
				case 3:
					SnChannel.Play(_Wrong3VO, "VO_Pool", 5, true, gameObject);
					break;
			}
		}
		
		// The question is marked complete on a win or after the third attempt.
		if(result || mNumberOfAttemps > 2)
		{
			mRoundIndicatorManager.SetComplete(mRoundNum);
		}
	}
	
	private void CleanUpQuestion()
	{
		int i;
		if(mBugsInPlay != null)
		{
			for(i=0; i<mBugsInPlay.Count; i++)
			{
				// Unity destroys objects at the end of the frame, so the renaming keeps the
				// name-based Finds in CreateBug and CreateNoteIcon, run later in the same call
				// chain, from matching these objects.
				mBugsInPlay[i].gameObject.name = "DestroyMePlay"+i;
				UnityEngine.Object.Destroy(mBugsInPlay[i].gameObject);
			}
			
			mBugsInPlay.Clear();
			mBugsInPlay = null;
		}
		
		if(mBugsInBox != null)
		{
			for(i=0; i<mBugsInBox.Count; i++)
			{
				mBugsInBox[i].gameObject.name = "DestroyMeBox"+i;
				UnityEngine.Object.Destroy(mBugsInBox[i].gameObject);
			}
			mBugsInBox.Clear();
			mBugsInBox = null;
		}
	
		if(mNoteIcons != null)
		{
			for(i=0; i<mNoteIcons.Length; i++)
			{
				if(mNoteIcons[i] != null)
				{
					mNoteIcons[i].name = "DestroyNote"+i;
					UnityEngine.Object.Destroy(mNoteIcons[i]);
				}
			}
			mNoteIcons = null;
		}
		
		for(i=0; i<mNoteColors.Length; i++)
		{
			mNoteColors[i].SetVisibility(false);
		}
		
		for(i=0; i<mNoteText.Length; i++)
		{
			mNoteText[i].SetVisibility(false);
		}
		
		// Frees every box slot for the next question.
		for(i=0; i<MAX_BUGS_IN_BOX; i++)
		{
			mSlotsUse[i] = false;
		}
		
		mBugTypeList = null;
	}
	
	private void ResetIdleTimer()
	{
		mIdleMgr.ResetIdles();
	}
	
	private void FlashTimerHandler()
	{
		if(mNotepadHi)
		{
			mNotepadBox.renderer.material.color = mSavedColor;
		}
		else
		{
			mNotepadBox.renderer.material.color = Color.yellow;
		}
		mNotepadHi = !mNotepadHi;
		mFlashTimer = FLASH_TIME;
	}
	
	private void SetBackgroundVisibility(bool bFlag)
	{
		mBuBackgroung.SetActiveRecursively(bFlag);
		mNotepadBox.SetActiveRecursively(bFlag);
		mPolySurface1.SetActiveRecursively(bFlag);
		mPolySurface2.SetActiveRecursively(bFlag);
		mPolySurface3.SetActiveRecursively(bFlag);
	}
	
	private void SkipIntro()
	{
		Debug.Log("intro VO interrupted");
		SnChannel.StopPool("VO_Pool");
		mIdleMgr.StartIdles();
	}
	
	private void EnableClickShield()
	{
		// mDisableClicks is read only through IsClickShieldEnabled; here it also turns off toolbar
		// interaction.
		mDisableClicks = true;
		mToolbarInterface.SetInteractive(false);
	}
	
	private void DisableClickShield()
	{
		mDisableClicks = false;
		mToolbarInterface.SetInteractive(true);
	}
	
	public bool IsClickShieldEnabled()
	{
		return mDisableClicks;
	}
}
