/*
 * A multiple-choice animal game screen. It loads an asset bundle named by the lesson data, then
 * runs a chain of callbacks (AssetBundleReady, InitializeContent, InitialContentReady,
 * LoadContent, LoadContentFileReady, ReadContent) that sets up the content manager and round
 * indicator, then starts the music and the intro voiceover. A question starts when the intro is
 * skipped or the directions voiceover stops. Each question fills a pool of answer indices that
 * tiles draw from and return to, and sound events decide when tiles activate and hide.
 * NextQuestion advances until the minimum question count is reached, and then EndRound shows the
 * done or incomplete dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UiPnAnimal : UiInterface
{
	public AudioClip _ShortIntroVO;
	public AudioClip _LongIntroVO;
	public AudioClip _DirectionsVO;
	public AudioClip[] _HelpVOs;
	public AudioClip[] _CorrectVOs;
	public AudioClip[] _WrongVOs;
	public AudioClip _BackgroundMusic;
	public AudioClip _CorrectSFX;
	public AudioClip _WrongSFX;
	public AudioClip _RevealSFX;
	public AudioClip _IndicatorSFX;
	public AudioClip _TileRolloverSFX;
	
	protected AudioClip mQuestionPromptVO;
	protected AudioClip mDisplayAreaVO;

	/// <summary>
	/// Static, so it is shared by every instance, and each call to Initialize replaces it with a
	/// new generator.
	/// </summary>
	protected static System.Random mRand;
	
	protected UiXsAppButtons mToolbarInterface;
	private UiXsDoneDB mDoneDB;
	private UiXsIncompleteDB mIncompleteDB;
	/// <summary>
	/// InitTiles writes into this array by index, so it must already hold at least numTiles slots
	/// before InitTiles runs.
	/// </summary>
	protected PnAnimalTile[] mAnimalTiles;
	/// <summary>
	/// Stays null until InitTiles runs, so ProcessClicked and ProcessHoverEnter ignore tile names
	/// until then.
	/// </summary>
	protected string mTileBaseName;
	protected UiText mDisplayArea;
	
	/// <summary>
	/// The pool of answer indices for the current question. Correct answers are added twice, so
	/// they are drawn twice as often. GetContentTexture removes entries and ReleaseContentTexture
	/// puts them back.
	/// </summary>
	protected List<int> mCurrentContent;
	/// <summary>
	/// Set by ProcessAnswer and read by OnSnEvent when the wrong or correct voiceover ends, to find
	/// the tile to hide.
	/// </summary>
	protected int mCurrentSelectedTileIndex;
    /// <summary>
    /// These keep the clip that was just played, so OnSnEvent can recognise its events among other
    /// voiceover events.
    /// </summary>
    protected AudioClip mCurrentCorrectVO;
    protected AudioClip mCurrentWrongVO;

	//CM
	protected CmInterface mCM;
	protected CmMCManyToMany mCMarkContent;
	/// <summary>
	/// Index into pGroupList. It starts at 0, and ReadContent does its one-time screen setup only
	/// while it is 0.
	/// </summary>
	protected int mCurrentQuestionNum;
	protected int mMinNumQuestionsPerRound;
	protected UiRoundIndicator mRoundIndicatorManager;

	//Assests
	protected RsBundle mAssets;
	protected UiAnim2D mSpeakerButton;

	/// <summary>
	/// Only the first answer to a question is reported to the content manager as a success or
	/// failure.
	/// </summary>
	protected int mNumTimesQuestionAnswered;
	protected bool mbLongIntro = true;
	/// <summary>
	/// StartQuestion sets this and OnSnEvent clears it, so tiles and the toolbar are activated once
	/// per question. Replaying the prompt only re-enables the display area and the speaker button.
	/// </summary>
	protected bool mbStartingQuestion = true;
	
	CoIdleManager mIdleMgr;
	
	//Constructor
	public UiPnAnimal()
	{
		
	}
	
	//Functions
	public override void Initialize()
	{
		base.Initialize();
		SetVisibility( false );
		mRand = new System.Random();
		
		mDisplayArea = ( UiText ) FindItem( "DisplayArea" );

		// ProcessClicked, ReadContent and EndRound all call this manager, so the component must be
		// on the same GameObject.
		mIdleMgr = ( CoIdleManager ) gameObject.GetComponent( "CoIdleManager" );
		
		mCurrentContent = new List<int>();
	}
	
	public override void Start()
	{
		base.Start();
		
		// The toolbar, the done dialog and the incomplete dialog are all components on the one
		// PfUiXsAppButtons object.
		mToolbarInterface = (UiXsAppButtons) GameObject.Find( "PfUiXsAppButtons" ).GetComponent( "UiXsAppButtons" );
		mToolbarInterface.SetVisibility( false );
		
		mDoneDB = (UiXsDoneDB) GameObject.Find( "PfUiXsAppButtons" ).GetComponent( "UiXsDoneDB" );
		mIncompleteDB = (UiXsIncompleteDB) GameObject.Find( "PfUiXsAppButtons" ).GetComponent( "UiXsIncompleteDB" );
		
		mSpeakerButton = (UiAnim2D)mToolbarInterface.FindItem("XsBtnSpeaker");
		Debug.Log("mSpeakerButton: "+mSpeakerButton.GetName());

		// The toolbar stays non-interactive until the first question prompt finishes playing (see
		// OnSnEvent).
		mToolbarInterface.SetInteractive(false);

		//CONTENTMANAGER
		mRoundIndicatorManager = (UiRoundIndicator)GameObject.Find("PfRoundIndicator").GetComponent( "UiRoundIndicator" );

		if(CmLessonData.pSetByLessonMenu)
		{
			Debug.Log("FromLessonMenu:");
			Debug.Log("CmLessonData.pContentFile: "+CmLessonData.pContentFile);
			Debug.Log("CmLessonData.pContentTableName: "+CmLessonData.pContentTableName);
			Debug.Log("CmLessonData.pAssetBundleName: "+CmLessonData.pAssetBundleName);
			Debug.Log("CmLessonData.pMinQuestionsPerRound: "+CmLessonData.pMinQuestionsPerRound);
		}

		string bundleURL = "RS_CONTENT/Assets/"+CmLessonData.pAssetBundleName;
		// The handler is called for each load event, not only at the end.
		RsResourceManager.Load( bundleURL, new RsResourceEventHandler( AssetBundleReady ) );
	}
	
	//Asset Bundle Loaded Callback
	public void AssetBundleReady( string inURL, RsResourceLoadEvent inEvent, float inProgress, System.Object inFile )
	{
		// Progress events are ignored. Only completion stores the bundle and starts content setup,
		// so nothing below runs if the load never completes.
		if( inEvent == RsResourceLoadEvent.COMPLETE ) 
		{
			mAssets = ( RsBundle ) inFile;
			Debug.Log("Loaded assest bundle: "+mAssets.name);

			InitializeContent();
		}
	}

	protected virtual void InitializeContent()
	{
		//CONTENTMANAGER
		mCM = new CmInterface();
		// The content manager gets this GameObject and the method name InitialContentReady, which
		// is how the chain resumes. Renaming that method means changing this string too.
		mCM.InitCM( gameObject, "InitialContentReady" );
	}

	protected virtual void InitialContentReady()
	{
		// The round count comes from the content manager. The indicator must be sized before
		// Initialize, and BeginRound must come before any content is loaded.
		mMinNumQuestionsPerRound = mCM.GetMinQuestionsPerRound();
		Debug.Log("mMinNumQuestionsPerRound: "+mMinNumQuestionsPerRound);
		mRoundIndicatorManager.SetNumRounds(mMinNumQuestionsPerRound);
		mRoundIndicatorManager.Initialize();
		mCM.BeginRound();
		LoadContent();
	}
	
	protected virtual void LoadContent()
	{
		// This resumes by name in LoadContentFileReady, so this string and that method name must
		// match.
		mCM.LoadContentFile( "LoadContentFileReady" );
	}
	
	protected virtual void LoadContentFileReady()
	{
		ReadContent();
	}
	
	//Read in the Content File and initialize Qustions
	protected virtual void ReadContent()
	{
		// "85x85" and "Host" are the same keys later used to look up answer images and voiceovers.
		// The details ask for one correct answer and four distractors per group, with no
		// duplicates.
		string[] iconSizes = { "85x85" };
		string[] ageGroup = { "Host" };
		Dictionary<string, System.Object> details = new Dictionary<string, System.Object>(); 
		details.Add( "UseDisplay", true );
		details.Add( "NumCorrect", 1 );
		details.Add( "NumDistract", 4 );
		details.Add( "AllowDups", false);
		
		//Create Level Data and read the json file into the struct
		mCMarkContent = mCM.GetContent<CmMCManyToMany>(mMinNumQuestionsPerRound, true, "MCContentMany", ageGroup, iconSizes,  details);
		
		//Initialize first question
		if(mCurrentQuestionNum == 0)
		{
			//Play Background Music
			SnIChannel msc = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
			msc.pLoop = true;
			msc.pVolume = 0.5f;
			
			//Show Objects
			SetVisibility( true );

			mToolbarInterface.SetVisibility(true);

			//Unload Load Screen
			RsResourceManager.DestroyLoadScreen();

			//Determine Voiceover (play long, or short?)
			mbLongIntro = CmLessonData.pPlayTutorial;
			Debug.Log("mbLongIntro: "+mbLongIntro);

			//Play VO
			if(mbLongIntro)
			{
				// The directions are queued after the intro. Their STOPPED event in OnSnEvent
				// starts the first question.
				SnChannel.Play(new AudioClip[]{_LongIntroVO, _DirectionsVO}, "VO_Pool", 0, true, gameObject);
			}
			else
			{
				SnChannel.Play(new AudioClip[]{_ShortIntroVO, _DirectionsVO}, "VO_Pool", 0, true, gameObject);
			}
			
			//Start Idles countdown
			mIdleMgr.StartIdles();
		}
	}

	//size: 3,4,5
	protected virtual void InitTiles( int numTiles, string tileBaseName, string indicatorBaseName, int[] contentOffsetX, int contentOffsetY, float moveDir, float moveToRevealTime, float moveToHideTime, 
	                                 float moveToHideFastTime, float minHideTime, float maxHideTime )
	{
		for( int i = 0; i < numTiles; i++ )
		{
			// This is reassigned with the same value on every pass.
			mTileBaseName = tileBaseName;
			// Tiles are named base plus 1 to numTiles, which is the last-digit form that
			// GetAnimalTileIndex decodes.
			UiAnim2D tileItem = (UiAnim2D) FindItem( tileBaseName + (i + 1) );
			UiAnim2D tileIndicatorItem = (UiAnim2D) FindItem( indicatorBaseName + (i+1) );

			// Every tile starts with the image of the first answer of the first group. The real
			// content is drawn later through GetContentTexture.
			Texture tex = (Texture)mAssets.Load( mCMarkContent.pGroupList[0].pAnswerList[0].pImage["85x85"]);
			// AddItem followed by RemoveItem and AddChildItem moves the image from this interface
			// onto the tile, so it moves with the tile. contentOffsetX needs numTiles entries.
			UiItem tileContentItem = AddItem( tex, contentOffsetX[i], contentOffsetY, 10 );
			RemoveItem( tileContentItem );
			tileItem.AddChildItem( tileContentItem );
			tileContentItem.SetName( "tileContentItem" + (i + 1) );
			
			mAnimalTiles[i] = new PnAnimalTile( this, tileItem, tileContentItem, tileIndicatorItem, moveDir,moveToRevealTime, moveToHideTime, moveToHideFastTime, minHideTime, maxHideTime );
		}
	}

	//Click Processing
	public override void ProcessClicked( UiItem item )
	{
		//Reset Idles
		mIdleMgr.ResetIdles();
		
		base.ProcessClicked( item );
		string name = item.GetName();
		
		if( name == "XsBtnBack" )
		{
			QuitGame();
		}
		else if( name == "XsBtnHelp" )
		{
			// UnityEngine.Random.Range with ints excludes the maximum, so idx runs from 0 to
			// Length-1.
			int idx = UnityEngine.Random.Range(0, _HelpVOs.Length);
			SnChannel.Play(_HelpVOs[idx], "VO_Pool", true);
		}
		else if(name == "BtnDoneDB")
		{
			Debug.Log("BtnDoneDB clicked");
			QuitGame();
		}
		else if(name == "BtnIncompleteDB")
		{
			Debug.Log("BtnIncompleteDB clicked");
			QuitGame();
		}
		else if( name == "DisplayArea" || name == "XsBtnSpeaker" )
		{
			PlayQuestion();
		}
		else if( mTileBaseName != null && name.StartsWith( mTileBaseName ) )
		{
			ProcessAnswer( (UiAnim2D)item );
		}
	}
	
	public override void ProcessHoverEnter( UiItem item )
	{
		base.ProcessHoverEnter( item );
		string name = item.GetName();
		
		if( name == "DisplayArea" )
		{
			SnChannel.Play( mDisplayAreaVO, "VO_Pool", -10, false, null );
		}
		else if( mTileBaseName != null && name.StartsWith( mTileBaseName ) )
		{
			SnChannel.Play(_TileRolloverSFX);
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		SnIChannel vo = SnChannel.FindChannel( "VO_Pool", "VOChannel" );
		// Skipping the intro uses Space for the long intro and a mouse release for the short one.
		// The mouse release counts only when no UI click was handled this frame, so a button click
		// does not also skip.
		if( (mbLongIntro && Input.GetKeyDown(KeyCode.Space) && vo.pIsPlaying) ||
		   (!mbLongIntro && Input.GetMouseButtonUp(0) && vo.pIsPlaying && UiInterface.mClickProcessedFrame != Time.frameCount) )
		{
			// Only the intro or directions clips can be skipped this way. Skipping starts the
			// question directly.
			if( (mbLongIntro && vo.pClip == _LongIntroVO) || (!mbLongIntro && vo.pClip == _ShortIntroVO) || vo.pClip == _DirectionsVO )
			{
				Debug.Log("intro VO stopped");
				vo.Stop();
				StartQuestion();
			}
		}

		//Update all tiles
		if(mAnimalTiles != null)
		{
			// A tile may be null if the array is only partly filled.
			for(int i=0; i<mAnimalTiles.Length; i++)
			{
				if(mAnimalTiles[i] != null)
				{
					mAnimalTiles[i].Update();
				}
			}
		}
	}

	public override void EndMoveTo(UiItem item)
	{
		base.EndMoveTo(item);
		// The tile index comes from the last digit of the item name, so this relies on the naming
		// used in InitTiles.
		int animalTileIndex = GetAnimalTileIndex(item);
		mAnimalTiles[animalTileIndex].EndMoveTo();
	}
	
	public override void OnAnimEnd(UiAnim2D item, int aidx )
	{
		base.OnAnimEnd(item, aidx);
		int animalTileIndex = GetAnimalTileIndex(item);
		mAnimalTiles[animalTileIndex].OnAnimEnd(item, aidx);
	}
	 
	protected virtual void OnSnEvent( SnEvent sndEvent )
	{
		//Start Question after long instructions Voiceover has Ended
		if(sndEvent.mClip == _DirectionsVO && sndEvent.mType == SnEventType.STOPPED)
		{
			if(CmLessonData.pPlayTutorial)
			{
				CmLessonData.pPlayTutorial = false;
			}
			
			StartQuestion();
		}
		//Start tiles moving once Prompt VO and Display Area VO have both completed
		else if( (sndEvent.mClip == mDisplayAreaVO && sndEvent.mType == SnEventType.STOPPED || ( (sndEvent.mClip == mQuestionPromptVO || sndEvent.mClip == mDisplayAreaVO) && sndEvent.mType == SnEventType.COMPLETE ) ) )
		{
			Debug.Log ("OnSnEvent mDisplayAreaVO ended");
			if(mbStartingQuestion)
			{
				//Clear Starting Question flag
				mbStartingQuestion = false;
				
				//Start Animal Tiles
				for(int i=0; i<mAnimalTiles.Length; i++)
				{
					mAnimalTiles[i].Activate();
				}
				
				//Activate Toolbar
				mToolbarInterface.SetInteractive(true);
			}
			
			//Activate DisplayArea
			mDisplayArea.SetInteractive(true);
			
			//Activate Speaker Button
			mSpeakerButton.Stop();
			mSpeakerButton.SetInteractive(true);
		}
		else if( sndEvent.mClip == mCurrentWrongVO && (sndEvent.mType == SnEventType.END || sndEvent.mType == SnEventType.COMPLETE) )
		{
			// A wrong answer only hides the chosen tile quickly. The tile stays active for later
			// rounds of hiding.
			mAnimalTiles[mCurrentSelectedTileIndex].MoveToHidePosition( GetMoveToHideFastTime() );
		}
		else if( sndEvent.mClip == mCurrentCorrectVO && sndEvent.mType == SnEventType.END )
		{
			// A correct answer hides the tile, deactivates it and tells it to signal that the next
			// question is starting.
			mAnimalTiles[mCurrentSelectedTileIndex].MoveToHidePosition( GetMoveToHideFastTime() );
			mAnimalTiles[mCurrentSelectedTileIndex].Deactivate();
			mAnimalTiles[mCurrentSelectedTileIndex].SetNotifyNextQuestionStarting();
		}
	}

	public virtual PnAnimalContentAsset GetContentTexture()
	{
		// Draws without replacement. For example, with pool {0,0,1,2,3,4}, drawing idx 1 gives
		// content 0 and leaves {0,1,2,3,4}. If the pool is empty, Next(0,0) returns 0 and the
		// indexer throws.
		int idx = mRand.Next(0, mCurrentContent.Count);
		int contentIdx = mCurrentContent[idx];
		mCurrentContent.RemoveAt(idx);

		Texture tex = (Texture)mAssets.Load( mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[contentIdx].pImage["85x85"]);
		// A missing asset only logs a warning, and a null is still packed into the returned asset.
		if(tex == null)
		{
			Debug.LogWarning("Texture not found in bundle: "+mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[contentIdx].pImage["85x85"]);
		}

		AudioClip vo = (AudioClip)mAssets.Load( mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[contentIdx].pVo["Host"][0]);
		if(vo == null)
		{
			Debug.LogWarning("voclip not found in bundle: "+mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[contentIdx].pVo["Host"][0]);
		}

		return new PnAnimalContentAsset(tex, vo);
	}
	
	public virtual void ReleaseContentTexture( Texture tex )
	{
		// The index is recovered from the texture name. If no answer image matches, the value
		// added equals the answer count.
		mCurrentContent.Add(GetContentIndexFromTexture(tex));
	}

	protected int GetContentIndexFromTexture(Texture tex)
	{
		int contentIdx = 0;
		// A linear scan that compares each answer's image name with tex.name. If nothing matches,
		// it logs an error and returns the answer count.
		while(contentIdx < mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList.Count && (mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[contentIdx].pImage["85x85"] != tex.name))
		{
			contentIdx++;
		}
		
		if(contentIdx >= mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList.Count)
		{
			Debug.LogError("Error: content texture not found");
		}

		return contentIdx;
	}
	
	protected virtual void StartQuestion()
	{
        mbStartingQuestion = true;
		mNumTimesQuestionAnswered = 0;
		
		//Add ContentIndex to list, add duplicate if there is a correct answer
		mCurrentContent.Clear();
		// Example: with five answers where index 2 is correct, the pool becomes {0,1,2,2,3,4}.
		for(int i=0; i<mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList.Count; i++)
		{
			mCurrentContent.Add(i);
			if(mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[i].pbCorrect)
			{
				mCurrentContent.Add(i);
			}
		}

		//Setup Display Area
		mDisplayArea.SetText(mCMarkContent.pGroupList[mCurrentQuestionNum].pDisplayArea.pText[0]);

		//Load Sounds
		mQuestionPromptVO = (AudioClip)mAssets.Load( mCMarkContent.pGroupList[mCurrentQuestionNum].pPrompt.pAudio["Host"][0]);
		// The display-area voiceover is entry 1 of the Host list, while the prompt uses entry 0.
		mDisplayAreaVO = (AudioClip)mAssets.Load( mCMarkContent.pGroupList[mCurrentQuestionNum].pDisplayArea.pVo["Host"][1]);
		
		//Setup Indicator
		mRoundIndicatorManager.SetInProgress(mCurrentQuestionNum);
		
		//Play Question
		PlayQuestion();
	}
	
	protected virtual void ProcessAnswer(UiAnim2D answerItem)
	{
		//Get ContentIndex based on the texture from their child
		UiItem answerContents = answerItem.FindChildItemAt(0);
		// Correctness is decided from the image under the tile, not from the tile itself.
		int contentIdx = GetContentIndexFromTexture(answerContents.GetTexture());
		
		//Get tile index
		int answerTileIndex = GetAnimalTileIndex(answerItem);
		
		if(mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[contentIdx].pbCorrect)
		{
			//Set Result if first answer
			if(mNumTimesQuestionAnswered == 0)
			{
				// The result key always comes from answer 0 of the group, whichever answer was
				// clicked.
				mCM.SetResultSuccess(mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[0].pRK);
			}

			//Play Stinger Animation
			answerItem.Play(0, -1, 1f);

			//Deactivate other tiles, clean up animations
			int i;
			// Every other tile is made non-interactive, hidden quickly if it is showing, and
			// deactivated.
			for(i=0; i<mAnimalTiles.Length; i++)
			{
				if(i != answerTileIndex)
				{
					mAnimalTiles[i].SetInteractive(false);
					if(!mAnimalTiles[i].IsInHidePosition())
					{
						mAnimalTiles[i].MoveToHidePosition( GetMoveToHideFastTime() );
					}
					mAnimalTiles[i].Deactivate();
				}
			}

			//Play Correct Sounds and Animation
			int idx = mRand.Next(0, _CorrectVOs.Length);
			SnChannel.Play(_CorrectVOs[idx], "VO_Pool", true, gameObject);
			// Stored so that OnSnEvent can hide the tile when this clip ends.
			mCurrentCorrectVO = _CorrectVOs[idx];
			SnChannel.Play(_CorrectSFX, "SFX_Pool", true);
			
			//Deactivate Toolbar
			mToolbarInterface.SetInteractive(false);

			//Disable display area so help button can't be activated
			mDisplayArea.SetInteractive(false);
		}
		else
		{
			//Set Result if first answer
			if(mNumTimesQuestionAnswered == 0)
			{
				mCM.SetResultFailure(mCMarkContent.pGroupList[mCurrentQuestionNum].pAnswerList[0].pRK);
			}

			//Play Wiggle Animation
			answerItem.Play(1, -1, 1f);
			
			//Play Wrong Sounds and animation
			int idx = mRand.Next(0, _WrongVOs.Length);
			SnChannel.Play(_WrongVOs[idx], "VO_Pool", true, gameObject);
			// Stored so that OnSnEvent can hide the tile when this clip ends or completes.
			mCurrentWrongVO = _WrongVOs[idx];
			SnChannel.Play(_WrongSFX, "SFX_Pool", true);
		}

		//Count number of times question has been answered
		mNumTimesQuestionAnswered++;

		//Set current selected tile
		mCurrentSelectedTileIndex = answerTileIndex;

		//Stop animals movement
		answerItem.StopMoveTo();
		
		//Stop hide time on the selected animal
		mAnimalTiles[mCurrentSelectedTileIndex].StopHideTimer();
		
		//Deactivate selected animal
		answerItem.SetInteractive(false);
	}
	
	public virtual void NextQuestion()
	{
		//Set round indicator star
		mRoundIndicatorManager.SetComplete(mCurrentQuestionNum);
		
		//Advance Question Num
		mCurrentQuestionNum++;
		
		// Example: with a minimum of 5, questions 0 to 4 are played, and after the fifth the count
		// reaches 5 and EndRound runs.
		if( mCurrentQuestionNum < mMinNumQuestionsPerRound )
		{
			StartQuestion();
		}
		else
		{
			EndRound();
		}
	}
	
	protected virtual void EndRound()
	{
		Debug.Log("Round Over");
		
		//Hide animals
		for(int i=0; i<mAnimalTiles.Length; i++)
		{
			mAnimalTiles[i].SetVisibility( false );
		}
		
		//End Interaction
		SetInteractive(false);
		
		//Stop Idles
		mIdleMgr.StopIdles();
		
		//Call end round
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
	
	protected virtual void PlayQuestion()
	{
		//Run Animation
		mSpeakerButton.Play(0, 999999, 2f);

		//Deactivate Speaker button
		mSpeakerButton.SetInteractive(false);

		//Deactivate display area so it cannot be pressed twice
		mDisplayArea.SetInteractive(false);
		
		//Play
		SnChannel.Play(new AudioClip[]{mQuestionPromptVO, mDisplayAreaVO}, "VO_Pool", 0, true, gameObject);
	}
	
	protected virtual int GetAnimalTileIndex( UiItem tileItem )
	{
		//Get animalTile based on the name (animalTile1 = 0 etc.)
		string itemName = tileItem.GetName();
		// Convert.ToInt32 on a char gives its character code, so subtracting '1' turns "...1" into
		// 0 and "...3" into 2. Only one digit is read, so a name ending in "10" gives -1.
		char ch = itemName[itemName.Length-1];
		return System.Convert.ToInt32(ch) - '1';
	}
	
	public virtual float GetMoveToHideFastTime()
	{
		// The base version returns 0, and subclasses can override it. Every fast hide in this
		// class uses this value.
		return 0f;
	}
	
	public virtual float GetMoveDistance()
	{
		return 0f;
	}
	
	protected virtual void QuitGame()
	{
		Debug.Log("Quitting game");
		SetVisibility( false );
		mToolbarInterface.SetVisibility( false );
		// Leaving the game hides this screen and the toolbar, then loads the LearningHouse level.
		RsResourceManager.LoadLevel( "LearningHouse" );
	}

}
