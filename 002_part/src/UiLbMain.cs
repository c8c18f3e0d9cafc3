/*
 * Runs a drag-and-drop ordering game in which three pictured items must be placed into three
 * lunchbox slots in the order listed by a randomly chosen content table row. Initialize and Start
 * find the widgets and create the CmInterface, which calls back InitialContentReady; each question
 * then goes through LoadItemContent, LoadItemContentFileReady and ReadItemContent, which fills the
 * bottom row with the items in shuffled order. ProcessClicked and Update move one held item at a
 * time between the bottom row and the lunchbox slots. OnSnEvent reacts to voice clips ending: it
 * chains the prompt clips, and after a check it prunes wrong items, rearranges them, or advances
 * to NextRound, which ends the lesson after the minimum number of questions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pixel coordinate pair used as the fixed anchor of a slot or icon.
/// </summary>
public class ScreenPos
{
	public int x;
	public int y;
	
	public ScreenPos(int inX, int inY)
	{
		x = inX;
		y = inY;
	}
}


public class UiLbMain : UiInterface
{
	private const string SHORTEST 	= "Shortest";
	private const string LONGEST 	= "Longest" ;
	private const string SMALLEST 	= "Smallest";
	private const string TALLEST 	= "Tallest" ;
	private const string BIGGEST		= "Biggest" ;
	/// <summary>
	/// Seconds between showing the rearranged correct answer after a second wrong try and moving
	/// on; Update compares Time.time against it.
	/// </summary>
	private const float WRONG_ANSWER_CORRECTION_DELAY = 1.5f;

	public TextAsset 	_ContentDataTextAsset;		// The content data text asset

	public Texture[] 	_ItemTextures;
	public AudioClip[] 	_ItemVOs;

	public AudioClip[]  _ShortIntrosVO;
	public AudioClip[]  _LongIntrosVO;
	
	public AudioClip	_PromptPlaceVO;
	public AudioClip	_PromptToVO;

	public AudioClip	_ShortestVO;
	public AudioClip	_LongestVO;
	public AudioClip	_SmallestVO;
	public AudioClip	_TallestVO;
	public AudioClip	_BiggestVO;
	public AudioClip[]	_HelpVOs;

	public AudioClip[]	_CorrectVOs;
	public AudioClip	_Wrong1VO;
	public AudioClip	_Wrong2VO;
	
	public AudioClip[] 	_DefaultIdleVOs;
	public AudioClip 	_ClickCheckMarkIdleVO;
	public AudioClip 	_BackgroundMusic;

	public AudioClip 	_PickupSFX;
	public AudioClip 	_PutDownSFX;

	private AudioClip 	mCurrentCorrectVO;

	// Private members
	private UiXsAppButtons				mToolbarInterface;
	private UiXsDoneDB					mDoneDB;
	private UiXsIncompleteDB			mIncompleteDB;

	/// <summary>
	/// The item following the mouse, or null. At most one item is held, and while one is held a
	/// click is read as a drop target.
	/// </summary>
	private UiItem      mDragItem            = null;
	/// <summary>
	/// Index i of each row is a slot holding an item or null; its screen position is the matching
	/// entry of the positions array.
	/// </summary>
	private UiItem[]    mBottomRowItems      = null;
	private ScreenPos[] mBottomRowPositions  = null;

	private UiItem[]	mIconItems 			 = null;
	private ScreenPos[] mIconPositions       = null;
	/// <summary>
	/// Phase of the icon bob, advanced by 0.01 each frame in PlayIconAnimation.
	/// </summary>
	private double		mAng 				 = 0.0;

	private UiItem[]    mLunchBoxSlotItems      = null;
	private ScreenPos[] mLunchBoxSlotRowPositions  = null;
	private UiAnim2D[]	mLunchBoxItems 			= null;

	/// <summary>
	/// Set by DragItem so that the mouse release of the picking-up click is ignored in Update,
	/// instead of dropping the item straight back.
	/// </summary>
	private bool mPickedUpItemThisFrame = false;

	/// <summary>
	/// The three item names of the current row in correct lunchbox order (tfIcon1 to tfIcon3);
	/// placed items are checked by comparing their names with these.
	/// </summary>
	private string[]			mCurrentContent;
	private UiItem 				mDoneButton;
	private UiAnim2D            mSpeakerButton;
	private UiRoundIndicator 	mRoundIndicatorManager;
	private int					mRoundNum;
	private UiText				mLeftLabel;
	private UiText				mRightLabel;
	private AudioClip			mLeftLabelVO;
	private AudioClip			mRightLabelVO;
	/// <summary>
	/// Wrong checks on the current question: 0 leads to the first wrong prompt, 1 to the second.
	/// Reset in NextRound.
	/// </summary>
	private int					mNumberOfAttemps = 0;
	private UiButton 			mClickShield;

	private bool 	mWrongAnswerCorrectionTimerActive = false;
	private float 	mWrongAnswerCorrectionTime;

	private CoIdleManager		mIdleMgr;
	private UtTable				mContentTable;
	private int					mContentIndex;
	
	private Dictionary<string,UtTable> mMasterTables;
	private CmInterface					mCM;
	private CmRK						mCMRK;
	/// <summary>
	/// Counts questions asked; the lesson ends when it reaches mMinNumQuestionsPerRound.
	/// </summary>
	private int							mCurrentQuestionNum = 0;
	private int							mMinNumQuestionsPerRound;
	/// <summary>
	/// True only while the long intro plays, which is when Space may skip it.
	/// </summary>
	private bool						mbLongIntroIsPlaying = false;
	
	public override void Initialize()
	{
		base.Initialize();
		
		// Stays hidden until the first question's content is read in ReadItemContent.
		SetVisibility(false);
		
		mDoneButton 	   = FindItem("DoneButton");
		mSpeakerButton     = (UiAnim2D) FindItem("Speaker");
		mLeftLabel         = (UiText) FindItem("LeftLabel");
		mRightLabel        = (UiText) FindItem("RightLabel");
		mLunchBoxItems     = new UiAnim2D[3];
		mLunchBoxItems[0]  = (UiAnim2D) FindItem( "LunchboxLeft");
		mLunchBoxItems[1]  = (UiAnim2D) FindItem( "LunchboxMiddle");
		mLunchBoxItems[2]  = (UiAnim2D) FindItem( "LunchboxRight");
		// PfRoundIndicator must exist in the scene when Initialize runs, or the GetComponent call
		// has no object to work on.
		mRoundIndicatorManager = (UiRoundIndicator) GameObject.Find("PfRoundIndicator").GetComponent("UiRoundIndicator");
		mIdleMgr		   = (CoIdleManager) gameObject.GetComponent("CoIdleManager");
	}

	public override void Start()
	{
		base.Start();
		
		// start BackGround music
		SnIChannel channel = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
		channel.pLoop = true;
		
		// create clickshield
		mClickShield = AddButton(new Rect(0, 0, 800, 600), 1);

		// initialize toolbar buttons
		mToolbarInterface = (UiXsAppButtons)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
		mToolbarInterface.SetInteractive(false);
		mToolbarInterface.SetVisibility(false);

		mDoneDB  		= (UiXsDoneDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");			
		mIncompleteDB	= (UiXsIncompleteDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");			

		InitializeContent();
	}
	
	private void InitializeContent()
	{
		mMasterTables = new Dictionary<string, UtTable>();
		// Fills mMasterTables with every table in the asset, keyed by name, so ReadItemContent can
		// look up the PuzzleGroup table of each question.
		UtDataIO.TableCollectionResAssign(_ContentDataTextAsset.bytes,mMasterTables);
		
		// Defaults used when the scene is started without the lesson menu having set the lesson
		// data.
		if (!CmLessonData.pSetByLessonMenu) {
			CmLessonData.pContentFile			= "TbLbContent.xml";
			CmLessonData.pContentTableName		= "tnLunchbox_4_1_12";
			CmLessonData.pMinQuestionsPerRound 	= 3;
			CmLessonData.pTargetMasteryPercentage = 10f;
		}
		
		mCM = new CmInterface();
		// InitialContentReady is the callback named here; the game does not continue until it
		// runs.
		mCM.InitCM( gameObject, "InitialContentReady");
	}

	public void InitialContentReady()
	{
		mMinNumQuestionsPerRound = mCM.GetMinQuestionsPerRound();
		Debug.Log("mMinNumQuestionsPerRound: " + mMinNumQuestionsPerRound);
		// One indicator meter per question, since a "round" in the indicator is one question here.
		mRoundIndicatorManager.SetNumRounds(mMinNumQuestionsPerRound);
		mRoundIndicatorManager.Initialize();
		// The meters exist from here on (the content is read after Start), so the first one is
		// marked now.
		mRoundIndicatorManager.SetInProgress(mRoundNum);
		
		mCM.BeginRound();
		
		// The slot arrays and icon positions must exist before LoadItemContent, because
		// ReadItemContent writes items into them.
		InitialSlotSetUp();
		SetIconPositions();
		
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
		string			param	= "85x85";
		string[]		paramA	= new string[1] {param};
		string[]        pRegs	= new string[1] {"Host"};
		// Requests one content entry with the 85x85 parameter. Its PuzzleGroup parameter names the
		// master table to use, and its pRK is the key that success and failure are reported
		// against.
		CmBasicContent 	content	= mCM.GetContent<CmBasicContent>( 1, false/*fisher yates*/, "BasicContent", pRegs, paramA);

		mCMRK 					= content.pBasicList[0].pRK;
		string 		puzzleTableName 	= (string)content.pBasicList[0].pParamList["PuzzleGroup"];
		mContentTable 			= mMasterTables[puzzleTableName];
		// Random.Range with ints excludes the upper bound, so any row from 0 to count-1 can be
		// chosen.
		mContentIndex 			= UnityEngine.Random.Range(0, mContentTable.GetRecordCount());
		mCurrentContent 		= new string[3];
		for (int i = 0; i< 3; i++)
		{
			mCurrentContent[i] = mContentTable.GetValue<string>(mContentTable.GetFieldIndex("tfIcon"+(i+1)), mContentIndex);
		}

		SetUpContent();
		
		// play intro on first question, prompt on subsequents
		if (mCurrentQuestionNum == 0)
		{
			SetVisibility(true);
			mToolbarInterface.SetVisibility(true);
			RsResourceManager.DestroyLoadScreen();
			// The long intro keeps the click shield up until its last clip stops or Space skips
			// it; the short intro lowers the shield at once.
			bool bLongIntro = CmLessonData.pPlayTutorial;
			Debug.Log("bLongIntro: " + bLongIntro);
			if (bLongIntro)
			{
				// OnSnEvent waits for _LongIntrosVO[4] to stop, so this array needs at least five
				// clips.
				SnChannel.Play(_LongIntrosVO, "VO_Pool", 0, true, gameObject);
				mbLongIntroIsPlaying = true;
			}
			else
			{
				DisableClickShield();
				// OnSnEvent only recognises _ShortIntrosVO[0] to [2] ending, so the array needs at
				// least three clips for the prompts to start.
				int iShortIntro = UnityEngine.Random.Range(0,_ShortIntrosVO.Length);
				SnChannel.Play(_ShortIntrosVO[iShortIntro], "VO_Pool", true, gameObject);
			}

		}
		else
			PlayRoundInstructions();
	}

	private void InitialSlotSetUp()
	{
		mBottomRowItems         = new UiItem[3];
		mBottomRowPositions     = new ScreenPos[3];
		mLunchBoxSlotItems         = new UiItem[3];
		mLunchBoxSlotRowPositions     = new ScreenPos[3];
		int i;
		for( i = 0; i < 3; ++i )
		{
			mBottomRowItems[i]     = null;
			// Bottom slots sit at x 100, 270, 440 on y 380; lunchbox slots at x 80, 325, 570 on y
			// 130.
			mBottomRowPositions[i]  = new ScreenPos(100 + 170 * i, 380);
			mLunchBoxSlotItems[i]      = null;
			mLunchBoxSlotRowPositions[i]  = new ScreenPos(80 + 245 * i, 130);
		}	
	}
	
	private void SetIconPositions()
	{
		mIconItems         = new UiItem[2];
		mIconItems[0]      = null;
		mIconItems[1]      = null;
		mIconPositions     = new ScreenPos[2];
		mIconPositions[0]  = new ScreenPos(90, 23);
		mIconPositions[1]  = new ScreenPos(700, 23);
	}
	
	private void ShowIcons()
	{
		string leftLabel  = mLeftLabel.GetText();
		string rightLabel = mRightLabel.GetText();
		// Type 0 is Shortest/Longest, 1 is Smallest/Biggest and 2 anything else. The icon textures
		// are taken in pairs from index 87; for example, type 1 uses 89 for the left icon and 90
		// for the right, so _ItemTextures needs at least 93 entries.
		int iType = 2;
		if(leftLabel == UiLbMain.SHORTEST && rightLabel == UiLbMain.LONGEST)
			iType = 0;
		else if(leftLabel == UiLbMain.SMALLEST && rightLabel == UiLbMain.BIGGEST)
			iType = 1;
		else
			iType = 2;

		RemoveItem (mIconItems[0]);
		RemoveItem (mIconItems[1]);
		mIconItems[0] = null;
		mIconItems[1] = null;
		mIconItems[0] = AddButton( _ItemTextures[87 + iType*2 + 0], mIconPositions[0].x, mIconPositions[0].y, 50);
		mIconItems[1] = AddButton( _ItemTextures[87 + iType*2 + 1], mIconPositions[1].x, mIconPositions[1].y, 50);
	}

	private void PlayIconAnimation()
	{
		// The icons exist once the content is read, some frames after Start.
		if(null != mIconItems && null != mIconItems[0] && null != mIconItems[1])
		{
			Vector2 curPos0 = mIconItems[0].GetPosition();
			Vector2 curPos1 = mIconItems[1].GetPosition();

			// Each frame keeps the x of each icon and sets y around 25, one plus and one minus the
			// offset, so the icons bob in opposite directions by up to 10 pixels.
			mAng += 0.01;
			mAng %= 360.0;
			float bobOffset = 10 * (float)Math.Sin(mAng);
			
			mIconItems[0].SetPosition(curPos0.x, 25 + bobOffset);
			mIconItems[1].SetPosition(curPos1.x, 25 - bobOffset);
		}
	}

	
	private void SetUpContent()
	{
		// setup bottom items
		string[] randomizedItemNames = RandomizeContentSlotOrder();
		for (int i = 0; i < 3; i++)
		{
			Debug.Log("content[i]: " + randomizedItemNames[i]);
			mBottomRowItems[i] = AddButton( FindItemTexture(randomizedItemNames[i]), mBottomRowPositions[i].x, mBottomRowPositions[i].y, 50);
			// Looks up where the shuffled name sits in mCurrentContent to choose the matching VO
			// field; a name found at index 2 reads tfVo3.
			string VOName = mContentTable.GetValue<string> (mContentTable.GetFieldIndex("tfVo"+(Array.IndexOf(mCurrentContent, randomizedItemNames[i])+1)), mContentIndex);
			mBottomRowItems[i].SetToolTipSound(FindItemVO(VOName));
		}

		// Only tfLabel1 and tfLabel3 are used; they name the ends of the ordering, such as
		// Shortest to Longest.
		string labelText = mContentTable.GetValue<string> (mContentTable.GetFieldIndex("tfLabel1"), mContentIndex);
		mLeftLabel.SetText(labelText);
		mLeftLabelVO = GetLabelVO( labelText );
		labelText = mContentTable.GetValue<string>(mContentTable.GetFieldIndex("tfLabel3"), mContentIndex);
		mRightLabel.SetText(labelText);
		mRightLabelVO = GetLabelVO( labelText );

		ShowIcons();
	}

	private void PlayRoundInstructions()
	{
		// Starts the prompt chain that OnSnEvent continues: place clip, left label clip, "to"
		// clip, right label clip, each started when the one before ends. The speaker animation
		// stops after the right label clip.
		SnChannel.Play(_PromptPlaceVO, "VO_Pool", true, gameObject);
		PlaySpeakerAnim();
	}
	
	private void OnSnEvent( SnEvent sndEvent )
	{
		// CHAN_STOP is the event watched for the long intro's final clip; the other endings are
		// handled through END below.
		if (sndEvent.mType == SnEventType.CHAN_STOP)
		{
			if (sndEvent.mClip == _LongIntrosVO[4]) { // final VO clip in list
				Debug.Log("long intro VO ended");
				mbLongIntroIsPlaying = false;
				if (CmLessonData.pPlayTutorial)
				{
					CmLessonData.pPlayTutorial = false;
				}
				// Ending the long intro leaves the same state as a Space skip in Update: shield
				// down, prompts playing, idles running.
				DisableClickShield();
				PlayRoundInstructions();
				mIdleMgr.StartIdles();
			}
		}
		else if( sndEvent.mType == SnEventType.END)
		{
			// After a short intro the shield is already down, so only the prompts and idles are
			// started.
			if (sndEvent.mClip == _ShortIntrosVO[0] || sndEvent.mClip == _ShortIntrosVO[1] || sndEvent.mClip == _ShortIntrosVO[2])
			{
				Debug.Log("short intro VO ended");
				PlayRoundInstructions();
				mIdleMgr.StartIdles();
			}
			else if (sndEvent.mClip == _PromptPlaceVO)
			{
				SnChannel.Play(mLeftLabelVO, "VO_Pool", true, gameObject);
				// The label flashes while its clip plays and stops in the next branch.
				mLeftLabel.StartFlashing (1000.0f, -1, false);
			}
			else if (sndEvent.mClip == mLeftLabelVO)	// quirk in sound2d can't play two clips at once - need to separate them
			{
				mLeftLabel.StopFlashing();
				SnChannel.Play(_PromptToVO, "VO_Pool", true, gameObject);
			}
			else if (sndEvent.mClip == _PromptToVO)
			{
				SnChannel.Play(mRightLabelVO, "VO_Pool", true, gameObject);
				mRightLabel.StartFlashing (1000.0f, -1, false);
			}
			else if (sndEvent.mClip == mRightLabelVO)
			{
				mRightLabel.StopFlashing();
				StopSpeakerAnim();
			}
            else if( sndEvent.mClip == mCurrentCorrectVO)
            {
				// The correct clip finishing ends the question: the animations stop, the lunchbox
				// items are removed and the next question loads.
				StopDisplayingAnswerAnimForAllLunchboxes ();
				DeleteItemsInRow(ref mLunchBoxSlotItems);
				DisableClickShield();
				NextRound();
            }
			else if( sndEvent.mClip == _Wrong1VO)
			{	// knock off wrong answers
				// After the first wrong clip, mismatched items go back to the bottom row and the
				// player can try again.
				PruneWrongAnswersFromLunchBoxes();
				DisableClickShield();
			}
			else if ( sndEvent.mClip == _Wrong2VO)
			{	// rearrange player's items
				// After the second wrong clip the shield stays up; the correction timer later
				// clears the items and moves on.
				RearrangeAllItemsIntoCorrectLunchBoxes();
			}
		} 
		else if( sndEvent.mType == SnEventType.CHAN_INTERRUPT)
		{
			// If a prompt clip is cut off, the flashing and speaker animation are stopped here
			// because its END branch will not run.
			if (sndEvent.mClip == mLeftLabelVO) 
			{
				mLeftLabel.StopFlashing();
				StopSpeakerAnim();
			}
			else if (sndEvent.mClip == mRightLabelVO)
			{
				mRightLabel.StopFlashing();
				StopSpeakerAnim();
			}
			else if (sndEvent.mClip == _PromptPlaceVO || sndEvent.mClip == _PromptToVO)
			{
				StopSpeakerAnim();
			}
		}
	}
	
	public override void OnToolTipSoundPlay( UiItem item )
	{
		// Items with no tooltip sound are skipped.
		if (item.GetToolTipSoundClip () != null)
		{
			SnChannel.Play( item.GetToolTipSoundClip(), "VO_Pool", false ); 
		}
	}
	
	public override void ProcessHoverEnter( UiItem item )
	{
		base.ProcessHoverEnter( item );
		
		string Name = item.GetName();
		// Hovering a label repeats its word clip.
		if (Name == "LeftLabel") {
			SnChannel.Play(mLeftLabelVO, "VO_Pool", false);
		}
		else if (Name == "RightLabel") {
			SnChannel.Play(mRightLabelVO, "VO_Pool", false);
		}
	}

	private void PlaySpeakerAnim()
	{
		// The speaker cannot be clicked again while the prompts play; StopSpeakerAnim makes it
		// clickable again.
		mSpeakerButton.Play(0, -1, 1.0f);
		mSpeakerButton.SetInteractive(false);
	}
	
	private void StopSpeakerAnim()
	{
		mSpeakerButton.Stop();
		mSpeakerButton.SetInteractive(true);
	}

	private Texture FindItemTexture(string strName)
	{
		int i = 0;
		// Linear search by asset name; a name that is not found is logged.
		while (i < _ItemTextures.Length && _ItemTextures[i].name != strName)
			++i;
		if (i >= _ItemTextures.Length)
			Debug.LogError ("Error: content texture not found");
		return _ItemTextures[i];
	}

	private AudioClip FindItemVO(string strName)
	{
		int i = 0;
		while (i < _ItemVOs.Length && _ItemVOs[i].name != strName)
			++i;
		if (i >= _ItemVOs.Length)
			Debug.LogError ("Error: content item VO not found");
		return _ItemVOs[i];
	}
		
    public override void Update()
    {
        base.Update();

        if (mDragItem != null)
        {
            // Input.mousePosition counts y from the bottom, while the UI counts from the top, so y
            // is flipped.
            mDragItem.SetToScreenPosition( Input.mousePosition.x, Screen.height - Input.mousePosition.y );

			if( mPickedUpItemThisFrame )
			{
				mPickedUpItemThisFrame = false;
			}
			else 
				if(Input.GetMouseButtonUp(0) && UiInterface.mClickProcessedFrame != Time.frameCount && GetMouseOverItem() == null)	// this condition happens when you click on white space inside the lunch bags (uses bg widget to pick up the item)
				{
					// A release over no item, with no click handled this frame, puts the held item
					// into the first empty bottom slot.
					DropItemOnBackGround(-1);
				}
        }
        // Space skips the long intro only while its channel is still playing.
        SnIChannel channel = SnChannel.FindChannel("VO_Pool", "VOChannel");
		if (Input.GetKeyDown( KeyCode.Space ) && channel.pIsPlaying && mbLongIntroIsPlaying)
		{
			Debug.Log("long intro VO stopped");
			mbLongIntroIsPlaying = false;
			channel.Stop();
			DisableClickShield();
			PlayRoundInstructions();
			mIdleMgr.StartIdles();
		}
		// Fires once: the flag is cleared before the handler runs.
		if (mWrongAnswerCorrectionTimerActive && Time.time > mWrongAnswerCorrectionTime)
		{
			mWrongAnswerCorrectionTimerActive = false;
			WrongAnswerCorrectionTimerHandler();
		}

		PlayIconAnimation();
    }

	public override void ProcessClicked( UiItem item )
	{
		base.ProcessClicked( item );
		
		// Any click restarts the idle prompts.
		mIdleMgr.ResetIdles();
		string name = item.GetName();
		
		if (name == "DoneButton")
		{
			CheckIfSequenceIsCorrect();
		}
		else if (name == "Speaker")
			PlayRoundInstructions();
		else if ( name == "XsBtnHelp" )
		{
			int index = UnityEngine.Random.Range(0,_HelpVOs.Length);
			SnChannel.Play(_HelpVOs[index], "VO_Pool", true, gameObject);
		}
		else if ( name == "XsBtnBack" )
			QuitGame ();
		else if (name == "BtnDoneDB")
			QuitGame ();
		else if (name == "BtnIncompleteDB")
			QuitGame ();
		else
		{
			// With nothing held, a click picks up the item; with an item held, the clicked item is
			// the drop target.
			if (mDragItem == null)
				PickUpItem(item);
			else if (mDragItem != null)
			{
				if(name == "LunchboxLeft" || name == "LunchboxMiddle" || name == "LunchboxRight")
				{
					// Each lunchbox widget maps to the slot index under it: left 0, middle 1,
					// right 2.
					int iIndex = 0;
					if( name == "LunchboxLeft" )
						iIndex = 0;
					else if( name == "LunchboxMiddle" )
						iIndex = 1;
					else if( name == "LunchboxRight" )
						iIndex = 2;
					
					DropItemOnLunchBox( iIndex );
				}
				else
				{
					// Clicking an item already in a lunchbox slot drops onto that slot, swapping
					// the two items.
					int iIndex = -1;
					for( int i = 0 ; i < 3 ; i++ )
					{
						if( item == mLunchBoxSlotItems[ i ] )
						{											
							iIndex = i;
							break;
						}
					}
					if( iIndex != -1 )
						DropItemOnLunchBox(iIndex);
					else
					{
						// Clicking a bottom-row item swaps the held item into that bottom slot.
						for( int i = 0 ; i < 3 ; i++ )
						{
							if( item == mBottomRowItems[ i ] )
							{											
								iIndex = i;
								break;
							}
						}
						if( iIndex != -1 )
							DropItemOnBackGround( iIndex );
					}
				}
			}
		}
	}
	
	private void PickUpItem( UiItem item )
	{
		// Only items in the bottom row or a lunchbox slot can be picked up; other clicks do
		// nothing here. Emptying a lunchbox slot disables Done and returns the idles to the
		// default clips every 30 seconds.
		bool bFound = false;
		for( int i = 0; i < 3; ++i )
			if( item == mBottomRowItems[i] )
			{
				mBottomRowItems[i] = null;
				bFound = true;
				break;
			}
			
		if( !bFound )
		{
			for( int i = 0 ; i < 3 ; i++ )
				if( item == mLunchBoxSlotItems[i] )
				{
					mLunchBoxSlotItems[i] = null;
					bFound = true;
					if(!AreLunchBoxesFull())
					{
						mDoneButton.Disable();
						mIdleMgr._VOs = _DefaultIdleVOs;
						mIdleMgr._Interval = 30;
						mIdleMgr.StartIdles();
					}
					break;
				}
		}
		if( bFound )
		{
			DragItem( item );
		}
	}
	
	private void DropItemOnBackGround( int slotIndex )
	{
		// -1 means "no target": the held item goes to the first empty bottom slot. Any other index
		// swaps the held item with the item in that bottom slot, which becomes the new held item.
		if( slotIndex == -1 )
		{
			if( mDragItem == null ) 
				return;

			int iIndex = FindOpenBottomSlot();
				
			DropDragItemOnSlot( ref mBottomRowItems[iIndex], mBottomRowPositions[iIndex] );
		}
		else
		{
			UiItem  prevItem = mBottomRowItems[slotIndex];
			DropDragItemOnSlot( ref mBottomRowItems[slotIndex], mBottomRowPositions[slotIndex] );				
			DragItem( prevItem );

		}
	}
	
	private void DropItemOnLunchBox( int slotIndex )
	{
		if( mDragItem == null ) 
			return;
		
		// An occupied slot swaps as in DropItemOnBackGround, and the displaced item becomes the
		// held one.
		if( mLunchBoxSlotItems[slotIndex] == null )
			DropDragItemOnSlot( ref mLunchBoxSlotItems[slotIndex], mLunchBoxSlotRowPositions[slotIndex] );
		else
		{
			UiItem  prevItem = mLunchBoxSlotItems[slotIndex];
			DropDragItemOnSlot( ref mLunchBoxSlotItems[slotIndex], mLunchBoxSlotRowPositions[slotIndex] );				
			DragItem( prevItem );

		}
		// With all three slots filled, Done becomes clickable and the idle changes to the
		// check-mark reminder every 10 seconds.
		if(AreLunchBoxesFull())
		{
			mDoneButton.Enable();
			mIdleMgr._VOs = new AudioClip[] { _ClickCheckMarkIdleVO };
			mIdleMgr._Interval = 10;
			mIdleMgr.StartIdles();
		}
	}
	
	private void DragItem( UiItem item )
	{
		mDragItem = item;
		// The held item is made non-interactive, so a click reaches the widget under it, which
		// ProcessClicked reads as the drop target. It is re-inserted at the end of the item list.
		mDragItem.SetCenterReg( true );
		mDragItem.SetInteractive( false );
		RemoveItem( mDragItem );			
		InsertItemAt( mDragItem, GetNumItems() );
		SnChannel.Play(_PickupSFX, "SFX_Pool", true);
		mPickedUpItemThisFrame = true;
	}
	
	private void DropDragItemOnSlot( ref UiItem slotItem, ScreenPos pos )
	{
		// The slot takes over the held item through the ref, and mDragItem is cleared, so an item
		// is never both held and slotted.
		slotItem = mDragItem;
		mDragItem = null;
		slotItem.SetCenterReg( false );
		slotItem.SetPosition( pos.x, pos.y );
		slotItem.SetInteractive( true );
		SnChannel.Play(_PutDownSFX, "SFX_Pool", true);
	}
	
	private int FindOpenBottomSlot()
	{
		int i = 0;
		// Returns the index of the first null bottom slot; with all three filled it logs and
		// returns 3.
		while( mBottomRowItems[i] != null ) 				// find first available empty slot
		{
			i++;
			if( i == 3 )
			{
				Debug.LogError("Error: no open bottom slot");
				break;
			}
		}
		return i;
	}
	
	private string[] RandomizeContentSlotOrder()
	{
		List<string> unusedItems = new List<string>();
		int i;
		for (i = 0; i < mCurrentContent.Length; i++)
		{
			unusedItems.Add(mCurrentContent[i]);
		}
		string[] item = new string[3];
		for (i = 0; i < item.Length; i++)
		{
			// Draws without replacement; for example, from a, b, c a draw of 1 takes b, then a
			// draw from a, c takes the next, giving every order.
			int iIndex = UnityEngine.Random.Range(0, unusedItems.Count);
			item[i] = unusedItems[iIndex];
			unusedItems.RemoveAt(iIndex);
		}
		return item;
	}

	
	private bool AreLunchBoxesFull()
	{
		return (mLunchBoxSlotItems[0] != null && mLunchBoxSlotItems[1] != null && mLunchBoxSlotItems[2] != null);
	}
	
	private void CheckIfSequenceIsCorrect()
	{
		// Correct only if each slot's item name matches mCurrentContent at the same index. All
		// three slots are filled here because Done is only enabled when they are.
		bool isCorrectSequence = ( mLunchBoxSlotItems[0].GetName() == mCurrentContent[0] && mLunchBoxSlotItems[1].GetName() == mCurrentContent[1] && mLunchBoxSlotItems[2].GetName() == mCurrentContent[2]);
		
		if (isCorrectSequence)
		{
			mCM.SetResultSuccess(mCMRK);
			mCurrentCorrectVO = _CorrectVOs[UnityEngine.Random.Range(0, _CorrectVOs.Length)];
			SnChannel.Play(mCurrentCorrectVO, "VO_Pool", true, gameObject);
			
		} 
		else
		{
			// Only the first wrong check is reported as a failure; the second only plays its clip.
			if (mNumberOfAttemps == 0)
			{
				mCM.SetResultFailure(mCMRK);
				SnChannel.Play(_Wrong1VO, "VO_Pool", true, gameObject);
			}
			else if (mNumberOfAttemps == 1)
			{
				SnChannel.Play(_Wrong2VO, "VO_Pool", true, gameObject);
			}
			mNumberOfAttemps++;
			
		}

		// The question counts as done on a correct answer or after the second wrong check, when
		// the count has reached 2.
		if (isCorrectSequence || mNumberOfAttemps > 1)
		{
			mRoundIndicatorManager.SetComplete( mRoundNum);
		}
		mDoneButton.Disable();
		HighlightRightAndWrongAnswersInLunchBoxs();
		// The shield blocks clicks until the resulting clip ends or the correction timer fires.
		EnableClickShield();
	}
	private void NextRound()
	{
		mRoundNum++;
		mCurrentQuestionNum++;
		// Both counters advance together. With a minimum of 3, questions 0, 1 and 2 are played and
		// the third call ends the lesson.
		if (mCurrentQuestionNum < mMinNumQuestionsPerRound)
		{
			mRoundIndicatorManager.SetInProgress( mRoundNum );
			mNumberOfAttemps = 0;
			LoadItemContent();
		}
		else
		{
			EndRound();
		}
	}
	
	private void EndRound()
	{
		Debug.Log("Round Over");
		SetInteractive(false);
		mIdleMgr.StopIdles();
		// The result of EndRound chooses between the completed and incomplete dialogs.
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

	private void DeleteItemInSlot( ref UiItem slotItem )
	{
		// Empty slots are left alone, so a row can be cleared when only some of its slots are
		// filled.
		if( slotItem != null )
		{
			RemoveItem( slotItem );
			slotItem = null;
		}
	}
	
	private void DeleteItemsInRow( ref UiItem[] row )
	{
		for( int i = 0 ; i < 3 ; ++i )
		{
			DeleteItemInSlot( ref row[ i ] );
		}
	}
	
	private void HighlightRightAndWrongAnswersInLunchBoxs()
	{
		for( int i = 0; i < 3; i ++)
		{
			if (mLunchBoxSlotItems[i] != null)
			{
				// Animation 0 marks a correct slot and 1 a wrong one.
				if (mLunchBoxSlotItems[i].GetName() == mCurrentContent[i])
					mLunchBoxItems[i].Play(0, -1, 1.0f); // go to correct answer anim
				else
					mLunchBoxItems[i].Play(1, -1, 1.0f); // go to wrong answer anim
			}				
		}
	}

	private void RearrangeAllItemsIntoCorrectLunchBoxes()
	{
		List<UiItem> unusedItems = new List<UiItem>();
		int i;
		// Empties all three slots, then for each position moves in the item whose name matches.
		// This relies on all three slots having been filled.
		for (i = 0; i < mLunchBoxSlotItems.Length; i++)
		{
			unusedItems.Add(mLunchBoxSlotItems[i]);
			mLunchBoxSlotItems[i] = null;
		}
		for (i = 0; i < mLunchBoxSlotItems.Length; i++)
		{
			int j = 0;
			while(j < unusedItems.Count && unusedItems[j].GetName() != mCurrentContent[i])
				j++;
			mLunchBoxSlotItems[i] = unusedItems[j];
			unusedItems.RemoveAt(j);
			mLunchBoxSlotItems[i].SetPosition(mLunchBoxSlotRowPositions[i].x, mLunchBoxSlotRowPositions[i].y);
		}
		HighlightRightAndWrongAnswersInLunchBoxs();
		StartWrongAnswerCorrectionTimer();
	}
	private void StartWrongAnswerCorrectionTimer()
	{
		mWrongAnswerCorrectionTimerActive = true;
		// Checked in Update; WrongAnswerCorrectionTimerHandler runs on the first frame after this
		// time.
		mWrongAnswerCorrectionTime = Time.time + WRONG_ANSWER_CORRECTION_DELAY;
		Debug.Log("StartWrongAnswerCorrectionTimer Time.time: " + Time.time);
		Debug.Log("StartWrongAnswerCorrectionTimer mWrongAnswerCorrectionTime: " + mWrongAnswerCorrectionTime);
		
	}
	private void WrongAnswerCorrectionTimerHandler()
	{
		// Clears the shown answer and advances; the shield is lowered after NextRound has started
		// loading.
		StopDisplayingAnswerAnimForAllLunchboxes();
		DeleteItemsInRow(ref mLunchBoxSlotItems);
		NextRound();
		DisableClickShield();
	}
	private void StopDisplayingAnswerAnimForAllLunchboxes()
	{
		for (int i = 0; i < mLunchBoxItems.Length; ++i)
		{
			mLunchBoxItems[i].Stop();
		}
	}

	private void PruneWrongAnswersFromLunchBoxes()
	{
		for( int i = 0; i < 3; i ++)
		{
			if (mLunchBoxSlotItems[i] != null)
			{
				if (mLunchBoxSlotItems[i].GetName() != mCurrentContent[i])
				{
					// Each mismatched item moves to the first empty bottom slot. Correct items
					// stay in place, and every lunchbox animation stops.
					int iIndex = FindOpenBottomSlot();
					mBottomRowItems[iIndex] = mLunchBoxSlotItems[i];
					mLunchBoxSlotItems[i] = null;
					mBottomRowItems[iIndex].SetPosition(mBottomRowPositions[iIndex].x, mBottomRowPositions[iIndex].y);
				}
			}
			mLunchBoxItems[i].Stop();
		}
		
		
	}
	
	private AudioClip GetLabelVO(string labelText)
	{
		AudioClip returnClip = null;
		// Label text that matches none of the five names gives a null clip.
		switch (labelText)
		{
			case SHORTEST :
				returnClip = _ShortestVO;
				break;
			case LONGEST :
				returnClip = _LongestVO;
				break;
			case SMALLEST :
				returnClip = _SmallestVO;
				break;
			case TALLEST :
				returnClip = _TallestVO;
				break;
			case BIGGEST :
				returnClip = _BiggestVO;
				break;
		}
		return returnClip;
	}		

	// enables click shield if mc called while intro vo and/or any movies are playing
	private void EnableClickShield()
	{
		// Adding the shield at the end of the item list and disabling the toolbar blocks input
		// until DisableClickShield runs.
		InsertItemAt(mClickShield, GetNumItems());
		mToolbarInterface.SetInteractive(false);
	}
	
	// disables click shield at all appropriate times
	private void DisableClickShield()
	{
		RemoveItem(mClickShield);
		mToolbarInterface.SetInteractive(true);
	}
	
	private void QuitGame()
	{
		Debug.Log ("Quitting game");
		SetVisibility(false);
		mToolbarInterface.SetVisibility(false);
		// Leaves the game for the LearningHouse scene after hiding this interface and the toolbar.
		RsResourceManager.LoadLevel("LearningHouse");
	}
}
