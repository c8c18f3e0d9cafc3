using System.Collections.Generic;
using UnityEngine;
 
[System.Serializable]
public class LetterTileData
{
	public AudioClip letterVO;				// audio of the letter name
	public AudioClip rollOverVO;			// audio of the word and letter sound
}

/// <summary>
/// Drives one letter-sound lesson. Each question runs as a chain of sound events (prompt, letter,
/// feedback) handled in OnSnEvent, and input stays off until that chain re-enables it.
/// </summary>
public class UiSbMain : UiInterface 
{   
	// tile data
    public LetterTileData[] _LetterTileData;
	
    // VO sounds
    public AudioClip _IntroVO;
    public AudioClip[] _HelpVOs;
    public AudioClip[] _CorrectVOs;
    public AudioClip[] _FirstWrongVOs;
	public AudioClip[] _SecondWrongVOs;
	public AudioClip[] _ThirdWrongVOs;
	public AudioClip _QuestionPromptVO;
	
	// SFX sounds
	public AudioClip _BackgroundMusic;
	public AudioClip _RandomHighlightSFX;
	public AudioClip _CorrectSFX;
	public AudioClip _WrongSFX;

    // letter tile interface
    private MenuSbLetters mMenu;
	
	// to access the user the credit toolbar
	private UiXsAppButtons	mToolbarInterface;
	
	// for end round DB
	private UiXsDoneDB		mDoneDB;
	private UiXsIncompleteDB mIncompleteDB;

	// triggers at the beginning and end of the lesson
    private UiAnim2D mSpeakerButton;

	// for randomly highlighting tiles
	private const int RANDOM_HIGHLIGHT_TIME = 75;
	private float mHighlightTimerDuration = 9.0f;
	private float mHighlightTimer;
	private bool mHighlightTimerActive = false;
	
	// sound anim
	public UiAnim2D[] mSpeakerSoundAnim = new UiAnim2D[2];	
	
	// letters available to question from
	private List<string> mLetterList;
	private int mCurrentAnswerIndex;
	private AudioClip mCurrentCorrectVO;
	
	// answer tracking
	private int mWrongAnswerCounter = 0;
	
	// for content management
	private CmInterface mCM;
	private CmRK mCMRK;
	private int mCurrentQuestionNum=0;
	private int mMinNumQuestionsPerRound=0;
	
	// for round manager
    public UiRoundIndicator mRoundIndicatorManager;
	
	// for highlight tile on mouse enter
	public UiAnim2D mLetterHighLightAnim;
	
	// for idle handling
	private CoIdleManager mIdleMgr;
	
	// whether or not the current question has an attempt made
	private bool mbAnswerAttempMadeThisQuestion = false;

	public UiSbMain()
	{		
	}
	
	// --------------------------------------------------------
	// ---------------------- INITIALIZATION ------------------
	// --------------------------------------------------------	

    public override void Initialize() 
	{
        // The base must initialise before FindItem is used below.
        base.Initialize();
        Show(true);
		
		// hide if active
        SetVisibility(false);  
		
		// add trigger
		mSpeakerButton = (UiAnim2D)FindItem("Speaker");

		// for the speaker VO hightlight anim
		mSpeakerSoundAnim[0] = (UiAnim2D)FindItem("SpeakerSoundAnimLeft");
		mSpeakerSoundAnim[1] = (UiAnim2D)FindItem("SpeakerSoundAnimRight");
		mLetterHighLightAnim = (UiAnim2D)FindItem("HighLightLetter");
		
		mSpeakerSoundAnim[0].SetVisibility(true);
		mSpeakerSoundAnim[1].SetVisibility(true);
		mLetterHighLightAnim.SetVisibility(false);
		
		// idle manager
		mIdleMgr = (CoIdleManager)this.gameObject.GetComponent("CoIdleManager");

        // get the progress meter manager.
        mRoundIndicatorManager = (UiRoundIndicator)GameObject.Find("PfRoundIndicator").GetComponent("UiRoundIndicator");      

		// set timer for randomly hightlighting tiles
		mHighlightTimer = mHighlightTimerDuration;
		
		// start the speaker idle animation
		mSpeakerSoundAnim[0].SetVisibility(true);
		// 999999 loops keeps the idle animation running for any practical lesson length.
		mSpeakerSoundAnim[0].Play(1, 999999, 1f);			
		
		mSpeakerSoundAnim[1].SetVisibility(true);
		mSpeakerSoundAnim[1].Play(0, 999999, 1f);
    }
	
    public void InitializeRoundMeter()
	{
        // The meter size comes from content, so this can only run after InitialContentReady has
        // read it.
        mRoundIndicatorManager.SetNumRounds(mMinNumQuestionsPerRound);
        mRoundIndicatorManager.Initialize();
        mRoundIndicatorManager.SetRoundMeterStatus(0, RoundStatus.PROGRESS);
    }

	public override void Start()
	{
		base.Start();  
		
		// get a referance to the letter button tile menu
        mMenu = (MenuSbLetters)GetComponent("MenuSbLetters");
		mMenu.SetVisibility(false);
        Debug.Log("mMenu: " + mMenu.name);
		
		// used to access the credits button
		mToolbarInterface = (UiXsAppButtons)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
		mToolbarInterface.SetVisibility(false);
			
		// handle the end round feedback prefabs
		mDoneDB = 				(UiXsDoneDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
		mIncompleteDB = 		(UiXsIncompleteDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");
	
		// turn off interaction for letters and toolbar
		SetAllInteractive(false);
		
		// start bg music;
		SnIChannel chan = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
		chan.pLoop = true;
		
		// start data
		InitializeContent();
	}
	
	private void InitializeContent()
	{
		// When the lesson is not opened from the lesson menu, these fixed values stand in so the
		// scene can still run by itself.
		if (CmLessonData.pSetByLessonMenu == false)
		{
			// set non standard bogus values
			CmLessonData.pContentFile = "TbSbContent.xml";
			CmLessonData.pContentTableName = "tnSoundBoxLessons";
			CmLessonData.pMinQuestionsPerRound = 3;
			CmLessonData.pTargetMasteryPercentage = 10;	
		}

		mCM = new CmInterface();
		// The callback is named by a string, so renaming InitialContentReady would break loading
		// without a compile error.
		mCM.InitCM(this.gameObject, "InitialContentReady");	
	}
	
	public void InitialContentReady()
	{	
		// get the min number of questions per round for this lesson
		mMinNumQuestionsPerRound = mCM.GetMinQuestionsPerRound();
		Debug.Log("mMinNumQuestionsPerRound: " + mMinNumQuestionsPerRound);
		
		InitializeRoundMeter();
		
		// The round must begin before the first content file is loaded and results are recorded.
		mCM.BeginRound();
		
		// now go get the question file content
		LoadContent();
	}
	
	private void LoadContent()
	{
		// Called again for every later question; ReadContent then leads back to ChooseLetter with
		// mCurrentQuestionNum above 0, which goes straight to StartQuestion.
		mCM.LoadContentFile("LoadContentFileReady");
	}
	
	public void LoadContentFileReady()
	{
		ReadContent();
	}
	
	private void ReadContent()
	{
		string[] keys1 = {"85x85"};
		string[] columns1 = {"Host"};
		
		// get the first value, only this is needed
		CmBasicContent lContent = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", columns1, keys1, null);
		
		// get the RK
		mCMRK = lContent.pBasicList[0].pRK;
		
		mLetterList = new List<string>();
		
		// now put the values into the collection
		for (int i=1;i<=26;++i)
		{
			// get the value
			string letter = (string)lContent.pBasicList[0].pParamList["Letter" + i];
			
			// add it
			mLetterList.Add(letter);
		}
		
		// now choose the letter
		ChooseLetter();
	}
	
	// --------------------------------------------------------
	// ---------------------- QUESTION MGMT -------------------
	// --------------------------------------------------------	
	
	public void ChooseLetter()
	{
		int index = Random.Range(0, mLetterList.Count);
		// convert letter to int, then align with VO clip index ie A=0, B=1, etx.
		mCurrentAnswerIndex = System.Convert.ToInt32(mLetterList[index][0]) - 65;
		Debug.Log("Current correct answer: " + _LetterTileData[mCurrentAnswerIndex].letterVO.name);
		
		// no correct attempt made yet with this question
		mbAnswerAttempMadeThisQuestion = false;
		
		// determine if we have started
		if (mCurrentQuestionNum == 0)
		{
			// ** this is the first question ever, or the first question on a brand new round **
			
			// turn on display
			SetVisibility(true);
			// Only on the first question are the screen, tiles and toolbar revealed. The intro VO
			// then starts the first question when it ends or when the child taps.
			mMenu.SetVisibility(true);
			mToolbarInterface.SetVisibility(true);
			
            // destroy the newload screen
            RsResourceManager.DestroyLoadScreen();
			
			// start tutorial vo
			SnChannel.Play(_IntroVO, "VO_Pool", true, this.gameObject);
			
			// determine whether to force a tutorial into this round
			if (CmLessonData.pPlayTutorial == true)
			{
				// tutorial is complete for this lesson
				CmLessonData.pPlayTutorial = false;
			}
			
			// start the idle manager
			mIdleMgr.StartIdles();
		}
		else
		{
			// continue on as normal
			
			// start the question
			StartQuestion();
		}
	}
	
	// ***** called at the end of the intro VO *****
	private void StartQuestion()
	{
		Debug.Log("StartQuestion");

		// reset counter
		mWrongAnswerCounter = 0;
		
		// sele tiles
		StartRandomHighLightTiles();
		
		// start the question
		PlayQuestion();
	}
	
	// ***** called at the end of the last VO *****
	private void NextQuestion()
	{	
		// set the current round meter 
		mRoundIndicatorManager.SetRoundMeterStatus(mCurrentQuestionNum, RoundStatus.FINISHED);
		
		// go to the next
		mCurrentQuestionNum++;
		
        // set the next round meter to progress 
        mRoundIndicatorManager.SetRoundMeterStatus(mCurrentQuestionNum, RoundStatus.PROGRESS);
		
		// go to the next question
		if (mCurrentQuestionNum < mMinNumQuestionsPerRound)
		{
			LoadContent();
		}
		else
		{
			EndRound();
		}
	}
	
	private void EndRound()
	{	
		// stop the menu for any further input		
		Debug.Log("Round Over");
		// Both this interface and the tile menu are turned off so no tap can land after the round
		// is scored.
		SetInteractive(false);
		mMenu.SetInteractive(false);
		
		// stop the idle timer
		mIdleMgr.StopIdles();
		
		// end round does the end round dance and returns whether the lesson is complete or not
		if (mCM.EndRound(true))
		{
			Debug.Log("Completed (Mastered)");
			
			// call the end round screen
			mDoneDB.Show(true);
		}	
		else
		{
			Debug.Log("Not completed (Didn't Master)");
			
			// call the end round screen
			mIncompleteDB.Show(true);
		}
	}
	
	private void PlayQuestion()
	{        
		// start speaker animation   	
    	mSpeakerButton.Play(0, 999999, 2f);
    	mSpeakerButton.SetInteractive(false);
   
		// send question using the channel manager.
        SnChannel.Play(_QuestionPromptVO, "VO_Pool", true, this.gameObject);
    }  
	
	private void ProcessAnswer(int index)
	{
		// test against current answer
		if (_LetterTileData[index].letterVO == _LetterTileData[mCurrentAnswerIndex].letterVO)
		{
			// correct answer
			Debug.Log("Correct answer");
		
			// only process control if this is the first attempt on this question
			if (mbAnswerAttempMadeThisQuestion == false)
			{
				// tell content mgmt
				mCM.SetResultSuccess(mCMRK);
			}
		
			// send sfx notification
			SnIChannel chan = SnChannel.Play(_CorrectSFX, "VO_Pool", true, this.gameObject);
			chan.pLoop = false;
		}
		else
		{
			// wrong answer
			Debug.Log("Wrong answer");
			
			// only process control if this is the first attempt on this question
			if (mbAnswerAttempMadeThisQuestion == false)
			{
				// tell content mgmt
				mCM.SetResultFailure(mCMRK);
			}
	
			// send sfx notification
			SnIChannel chan = SnChannel.Play(_WrongSFX, "VO_Pool", true, this.gameObject);
			chan.pLoop = false;
		}
		
		// attempt has been made
		mbAnswerAttempMadeThisQuestion = true;
	
		// wait for sound to end, to run again.
		SetAllInteractive(false);
	}
	
	// --------------------------------------------------------
	// ----------------------- UPDATE ------------------------- 
	// --------------------------------------------------------	
	
	public override void Update() 
	{
        base.Update();
		
		// The channel is looked up every frame because the mouse-up check needs to know whether
		// the intro is still playing.
		SnIChannel chan = SnChannel.FindChannel("VO_Pool", "VOChannel");
		
		// always update the highlight timer
		if (mHighlightTimerActive == true)
		{
			mHighlightTimer -= Time.deltaTime;
			// determine if select tiles should be highlighted
			if (mHighlightTimer <= 0)
			{
				RandomHighLightTiles();
			}
		}
		
		// handle mouse up here
		if (Input.GetMouseButtonUp(0))
		{
			// determine if we are just waiting for a tutorial to be visible
			if (chan.pIsPlaying == true && (chan.pClip == _IntroVO))
			{
				Debug.Log("intro VO stopped");
				
				// stop the tutorial vo
				chan.Stop();	
				
				// start the question
				StartQuestion();
			}
		}    
		
		// update the menu
		mMenu.update();
	}
	
    public void UpdateSpeakerSoundAnim()
	{
		// this is called by an onEvent, and causes problems in managing the animations
		// so we poll instead to determine on/off
		for (int i=0;i<2;++i)
		{
			// Hidden anims are skipped. A visible one with animation ID -1 has finished and is
			// hidden.
			if (mSpeakerSoundAnim[i].IsVisible() == true)
			{
				// determine if not animating
				if (mSpeakerSoundAnim[i].GetCurrAnimID() == -1)
				{
					// it's not animating, so turn it off
					mSpeakerSoundAnim[i].SetVisibility(false);
				}
			}
		}
    }

	// for the anim to know where to go
    public Vector2 GetLetterPos(int iLetterIndex)
    {
        MenuSbLetters target = (MenuSbLetters)GetComponent("MenuSbLetters");

        if (target != null)
        {
            return target.GetLetterPosition(iLetterIndex);
        }

		// Fallback position used when no MenuSbLetters is on this object.
		return new Vector2(400, 50);
    }	
	
	// --------------------------------------------------------
	// -------------- EVENTS FROM UI SYSTEM -------------------
	// --------------------------------------------------------	
	
	public override void ProcessHoverEnter(UiItem item) 
	{
		string name = item.GetName();
		
		if (name != null)
		{
			if (name.StartsWith("Help") == true)
			{
				// align index
				int index = System.Convert.ToInt32(name[4]) - 65;
				
				// pass index to highlight animation
				mMenu.PositionHightLetter(index);
			}
		}
	}
	
    public override void ProcessClicked(UiItem item) 
	{   
        // always stop the idle if something is clicked
        mIdleMgr.ResetIdles();     
	
        base.ProcessClicked(item);
    
        // if "Speaker"
        string name = item.GetName();
		if (name == "Speaker")
		{
			// ask the question again
			PlayQuestion();
		}
		else if (name == "XsBtnHelp")
		{
			// mix it up and play a sound bite from the above AudioClip []
			int rand = Random.Range(0, _HelpVOs.Length);
			
			// play the help clip
			SnChannel.Play(_HelpVOs[rand], "VO_Pool", true);
		}
		else if (name == "XsBtnBack")
		{
			// quit the game
			QuitGame();
		}		
		else if (name == "BtnDoneDB")
		{
			Debug.Log("BtnDoneDB clicked");
			QuitGame();
		}
		else if (name == "BtnIncompleteDB")
		{
			Debug.Log("BtnIncompleteDB clicked");
			QuitGame();
		}	
		else if (name.StartsWith("Help") == true)
		{
			// get new name as int
			int buttonIndex = System.Convert.ToInt32(name[4]) - 65;

			// handle new int
			ProcessAnswer(buttonIndex);
		}
	}	
	
	private void OnSnEvent(SnEvent sndEvent)
	{	
		// This is checked before the STOPPED branch below and returns early. The start of the
		// prompt, or the start or stop of the answer letter clip, ends the highlighting and
		// re-enables input, so the child can answer without waiting for the whole sequence.
		bool bQuestionPlayCheck = (sndEvent.mClip == _QuestionPromptVO) &&
									(sndEvent.mType == SnEventType.STARTED);
		
		// Reads _LetterTileData at mCurrentAnswerIndex, so ChooseLetter must have run before any
		// sound event arrives.
		bool bCorrectAnswerPlayCheck = (sndEvent.mClip == _LetterTileData[mCurrentAnswerIndex].letterVO) &&
										((sndEvent.mType == SnEventType.STOPPED) ||
										(sndEvent.mType == SnEventType.STARTED));
	
		
		// don't let the user fool the system by leaving early;
		if ((bQuestionPlayCheck == true) ||
			(bCorrectAnswerPlayCheck == true))
		{
			// kill the random hightlight stuff
			EndRandomHighLightTiles();
			
			// allow user to interact with the interface
			SetAllInteractive(true);
			
			// return animation to idle
			mSpeakerButton.Stop();
			mSpeakerButton.SetInteractive(true);
			return;
		}
	
		// this will call back anytime anything stops playing, so we need to determine what has stopped and act accordingly
		if (sndEvent.mType == SnEventType.STOPPED)
		{
			// what has stopped
			if (sndEvent.mClip == _IntroVO)
			{
				// intro VO over, start question						
				Debug.Log("intro VO ended");
				StartQuestion();
			}
			else if (sndEvent.mClip == _QuestionPromptVO)
			{
				// question complete, speak the correct answer
				SnChannel.Play(_LetterTileData[mCurrentAnswerIndex].letterVO, "VO_Pool", true, this.gameObject);
			}
			else if (sndEvent.mClip == _CorrectSFX)
			{
				// playing correct, make sure this always triggers a random correct VO
				int index = Random.Range(0, _CorrectVOs.Length);
				// Kept so that the matching STOPPED event can be recognised as the end of the
				// praise.
				mCurrentCorrectVO = _CorrectVOs[index];
				
				// play the corrent VO clip
				SnChannel.Play(mCurrentCorrectVO, "VO_Pool", true, this.gameObject);		
			}
			else if (sndEvent.mClip == mCurrentCorrectVO)
			{
				Debug.Log("OnSnEnd mCurrentCorrectVO");
				
				// deselect the menu item, so it can be reused
				mMenu.SetSelectedItem(null);
				
				// on to the next question
				NextQuestion();
			}
			else if (sndEvent.mClip == _WrongSFX)
			{
				// playing the wrong SFX, ran this every time until a correct answer is given
				
				// pick a wrong answer VO based on the number of wrong attempts
				if (mWrongAnswerCounter == 0)
				{
					// first wrong answer, play any of the first batch
					int index = Random.Range(0, _FirstWrongVOs.Length);
					SnChannel.Play(_FirstWrongVOs[index], "VO_Pool", true, this.gameObject);
				}
				else if (mWrongAnswerCounter == 1)
				{
					// get the button for the correct answer
					UiButton target = (UiButton)mMenu.FindItemAt(mCurrentAnswerIndex);
					
					// select/lift it, to attract attention
					mMenu.SetSelectedItem(target);
					
					// second wrong answer, play any of the second batch
					int index = Random.Range(0, _SecondWrongVOs.Length);
					SnChannel.Play(_SecondWrongVOs[index], "VO_Pool", true, this.gameObject);
				}
				else if (mWrongAnswerCounter == 2)
				{
					// third and final wrong answer, play any of the third batch
					int index = Random.Range(0, _ThirdWrongVOs.Length);
					SnChannel.Play(_ThirdWrongVOs[index], "VO_Pool", true, this.gameObject);
				}
				
				// The count goes up after a VO is picked, so taps 1, 2 and 3 get the first, second
				// and third batches. From the fourth wrong tap on, no VO is chosen here.
				mWrongAnswerCounter ++;				
			}
			else if ((sndEvent.mClip == _FirstWrongVOs[0]) ||
						(sndEvent.mClip == _FirstWrongVOs[1]))
			{
				Debug.Log("OnSnEnd _FirstWrongVOs");
				
				// deselect the menu item, so it can be reused
				mMenu.SetSelectedItem(null);
				
				// allow the question to be scored again - they have one more try
				SetAllInteractive(true);
			}			
			else if ((sndEvent.mClip == _SecondWrongVOs[0]) ||
						(sndEvent.mClip == _SecondWrongVOs[1]))
			{
				Debug.Log("OnSnEnd _SecondWrongVOs");
				
				// allow to be scored again - they have one more try
				SetAllInteractive(true);
			}
			else if ((sndEvent.mClip == _ThirdWrongVOs[0]) ||
						(sndEvent.mClip == _ThirdWrongVOs[1]))
			{
				Debug.Log("OnSnEnd _ThirdWrongVOs");
				
				// deselect the menu item, so it can be reused
				mMenu.SetSelectedItem(null);
				
				// on to the next question
				NextQuestion();
			}			
		}
	}
	
	public override void OnToolTipSoundPlay(UiItem item)
	{
        SnChannel.Play(item.GetToolTipSoundClip(), "VO_Pool", false);	
	}
	
	// --------------------------------------------------------
	// ----------------------- MISC --------------------------- 
	// --------------------------------------------------------
	
	private void StartRandomHighLightTiles()
	{
		// start timer for random highligting
		mHighlightTimerActive = true;
		// Starting at zero makes the first re-tint happen on the next Update rather than after
		// mHighlightTimerDuration.
		mHighlightTimer = 0.0f;

		// start sound
		SnIChannel chan = SnChannel.Play(_RandomHighlightSFX, "SFX_Pool", true);
		chan.pLoop = true;		
	}
	
	private void EndRandomHighLightTiles()
	{
		// for random highlight timer
		mHighlightTimerActive = false;
		
		// stop the SFX
		SnIChannel chan = SnChannel.FindChannel("SFX_Pool", "SFXChannel");
		// Stops whatever is on the SFX channel, which is the looping highlight sound started in
		// StartRandomHighLightTiles.
		chan.Stop();
		
		// fix the letter tiles		
		ResetTiles();
	}	
	
	private void RandomHighLightTiles()
	{
		// no interaction
		mMenu.SetInteractive(false);
		
		// run through all the tiles, randomly tinting
		for (int i=0;i<_LetterTileData.Length;++i)
		{
			UiItem item = mMenu.FindItemAt(i);
			
			// pick a random tint or normal
			int rand = Random.Range(0, 2);
			
			if (rand == 0)
			{
				// A 0.4 grey tint dims a tile. About half the tiles are dimmed on each pass.
				float value = 0.4f;
				item.SetBlendColor(new Color(value, value, value, 1.0f));
			}
			else
			{
				item.SetBlendColor(Color.white);
			}
		}
	}	
	
	private void ResetTiles()
	{
		// return interactivity
		mMenu.SetInteractive(true);
		
		// reset the tiles to normal
		for (int i=0;i<_LetterTileData.Length;++i)
		{
			UiItem item = mMenu.FindItemAt(i);
			item.SetBlendColor(Color.white);
		}
	}	
	
	private void SetAllInteractive(bool bInteractive)
	{
		// letter buttons
		SetInteractive(bInteractive);
		
		// toolbar
		mToolbarInterface.SetInteractive(bInteractive);
	}
	
	private void QuitGame()
	{
		Debug.Log("Quitting game");
    	SetVisibility(false);
		mToolbarInterface.SetVisibility(false);
		
        // load the learning house
		RsResourceManager.LoadLevel("LearningHouse");			
	}
}
