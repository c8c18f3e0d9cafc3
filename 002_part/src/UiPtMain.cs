/*
 * Runs a toy-finder round on a 3-row by 4-column grid of pets; one pet hides a present. `Start`
 * shows a click shield and loads content through a chain of callbacks, named by string, that ends
 * in `ReadItemContent`. That method builds the grid and plays the intro. The first click places
 * the present elsewhere, and `AnalyzePresentLocation` has a mouse say which direction to look.
 * Later clicks are judged against that direction in `ProcessDirection`. `OnSnEvent` moves the
 * round on when each voice clip ends, until the win clip ends the round.
 */
using System;
using UnityEngine;

public class UiPtMain : UiInterface
{
	private const int IDLE_TIME = 15000;

	//UI Elements
	UiButton	mClickShield;

	// Content management
	CoIdleManager mIdleMgr;

	CmInterface mCM;
	CmRK mCMRK;

	// overall intro state
	bool	mPlayingIntro = false;

	// Databases
	protected UiXsDoneDB mDoneDB;
	protected UiXsIncompleteDB mIncompleteDB;

	
//Audio Settings
	public AudioClip _BackgroundMusic;	
	
	// round vo		
	public AudioClip _LeftVO;
	public AudioClip _RightVO;
	public AudioClip _AboveVO;
	public AudioClip _BelowVO;
	
	// prompt
	public AudioClip _PromptVO;
	
	// init VOs
	public AudioClip _LongIntroVO;
	public AudioClip _ShortIntroVO;	
	
	// idle
	AudioClip mCurrentIdleVO;
	
	//wrong
	AudioClip mCurrentWrongVO;
	public AudioClip[] _IdleVOs;
	public AudioClip[] _HelpVOs;
	public AudioClip[] _WinVOs;
	public AudioClip[] _LooseVOs;
	public AudioClip[] _WrongVOs;

	AudioClip mCurrentCorrectVO;
	AudioClip mCurrentWinVO;
	AudioClip mCurrentMouseVO;

//Buttons
	UiXsAppButtons mToolbarInterface;
	UiAnim2D mSpeakerButton;

	public Texture[] _BoxTextures;
	public GameObject[] _PetTypesList;
	public GameObject _BoxFrame;
	GameObject mWinParticle;
	GameObject mMouse;
	double mMouseNextIdle=0;
	GameObject mToyFinderBG;

	PtPetBehavior mLastProcessedPet;

	/// <summary>
	/// Indexed by grid slot, row * 4 + column; each pet's `petId` equals its slot.
	/// </summary>
	public PtPetBehavior[] petList;
	public GameObject[] boxList;
	public bool questionStarted=false;
	/// <summary>
	/// Shared with every pet: set when a pet is clicked, cleared when a hint expires, and it blocks
	/// further clicks and hover changes while set.
	/// </summary>
	public bool blockSquares=false;
	/// <summary>
	/// Slot holding the present, or -1 before the first click chooses it.
	/// </summary>
	public int petWithPresent=-1;
	/// <summary>
	/// Slot of the last non-winning click, or of the winner; `OnSnEvent` uses it to tell which pet
	/// finished its voice clip.
	/// </summary>
	private int mPetId;
	private int mPetX;
	private int mPetY;
	private int mPresentX;
	private int mPresentY;
	
	string mLastDirection;

//Initialization
	public override void Initialize()
	{
      Debug.Log("Initialize");	  
	  base.Initialize();
	  
	  // The interface, mouse, particle and background stay hidden until content is ready in
	  // `ReadItemContent`.
	  SetVisibility(false);
	  
	  mSpeakerButton = (UiAnim2D)FindItem("BtnPtSpeaker");
	  
	  mToolbarInterface = (UiXsAppButtons) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
 	  mToolbarInterface.SetInteractive(false);	
 	  
 	  mWinParticle=GameObject.Find("PtWinParticle");
 	  mWinParticle.active=false;
 	  
 	  mMouse=GameObject.Find("PfPtToyMouse");
 	  
 	  PtMouseBehavior behav = (PtMouseBehavior) mMouse.GetComponent("PtMouseBehavior");
 	  behav.PtMain=this;
 	  mMouseNextIdle=Time.time + UnityEngine.Random.Range(5, 20);
      GameObject.Find("PfPtToyMouse/MainRoot/jRoot").renderer.enabled=true;
      
      mToyFinderBG=GameObject.Find("ToyFinderBG");
      
      mMouse.SetActiveRecursively(false);
      mWinParticle.SetActiveRecursively(false);	
      mToyFinderBG.SetActiveRecursively(false);
	}
	
	public override void Start()
	{
      Debug.Log("Start");		
	  base.Start();
	
	  mDoneDB = (UiXsDoneDB) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
	  mIncompleteDB = (UiXsIncompleteDB) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");
	
	  mIdleMgr = (CoIdleManager) GetComponent( "CoIdleManager" );

	  SnIChannel channel = SnChannel.Play( _BackgroundMusic, "Music_Pool", true );
	  channel.pLoop = true;

	  // add click shield
	  mClickShield = AddButton( new Rect(0,0,800,600), (int) UiButton.ButtonType.STANDARD );
	  // The 800x600 shield is taken out right after creation so that `EnableClickShield` can
	  // insert it last, above every other item.
	  RemoveItem( mClickShield );
	  EnableClickShield();

	  InitializeContent();
	}

	public void PlayCurrentMouseVO()
	{
	  if(mCurrentMouseVO)
	  {
	    SnChannel.Play(mCurrentMouseVO, "VO_Pool", true);
      }	  
	}	
	
	void InitializeContent()
	{
      Debug.Log("InitializeContent");			
	  if(!CmLessonData.pSetByLessonMenu)
	  {
	    CmLessonData.pContentFile="ToyFinderContent.xml";
	    CmLessonData.pContentTableName="ToyFinderContentPresSearch";
	  }  
	  mCM = new CmInterface();
	  // The string names the method called once content is initialized, so renaming
	  // `InitialContentReady` breaks the chain.
	  mCM.InitCM(gameObject, "InitialContentReady");
	}
	
	public bool IsPlayingIntro()
	{
	  return mPlayingIntro;
    }
		

//Content Management
	public void InitialContentReady()
	{
      Debug.Log("InitialContentReady");			
	  mCM.BeginRound();
	  LoadItemContent();
	}

	void LoadItemContent()
	{
      Debug.Log("LoadItemContent");			
	  // Calls back `LoadItemContentFileReady` by name when the file is loaded.
	  mCM.LoadContentFile("LoadItemContentFileReady");
	}

	public void LoadItemContentFileReady()
	{
      Debug.Log("LoadItemContentFileReady");			
	  ReadItemContent();
	}

	void ReadItemContent()
	{
      Debug.Log("ReadItemContent");	

	  string[] reqBasicProps = { "85x85" };
	  string[] reqStrProps = { "Host" };
	  // Only the first content entry's `pRK` is kept; it is passed to `SetResultSuccess` when the
	  // round is won.
	  CmBasicContent basicContent = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", reqBasicProps, reqStrProps, null);

	  mCMRK = basicContent.pBasicList[0].pRK;
 
	   InitialSlotSetUp();
	  
	  SetVisibility(true);
  	  mToolbarInterface.SetVisibility(true);
  	  mToolbarInterface.SetInteractive(true);
      mMouse.SetActiveRecursively(true);
      
      mMouse.animation.Play("Empty");
      mMouse.animation.wrapMode=WrapMode.Loop;
      
      mWinParticle.SetActiveRecursively(true);
      mToyFinderBG.SetActiveRecursively(true);
	  
	  // now we can destroy the Load Screen
	  RsResourceManager.DestroyLoadScreen();	
	  
      // play intro
	  SnChannel.Play(_LongIntroVO, "VO_Pool", 0, true, gameObject);
	  // Marks the intro as playing; until its clip ends or Space is pressed, pets ignore clicks
	  // and hovers and the shield stays up.
	  mPlayingIntro = true;

    }

	void InitialSlotSetUp()
	{
      	questionStarted=false;
	  
	    // Every call replaces both arrays, so pets and frames from an earlier setup are reached
	    // only through their old references.
	    petList=new PtPetBehavior[12];
	    boxList=new GameObject[12];
	  
	    int j=-1;

	    for(int r=0;r<3;r++)
	    {
	      for(int c=0;c<4;c++)
	      {
	        int frameNum=r*4+c;
	        // Columns are 7.5 units apart and rows 7.5 units apart going down; row 1, column 2
	        // gives slot 6 at x = 3.8, y = 0.
	        Vector3 pos= new Vector3(-11.2f + c*7.5f, 7.5f -r*7.5f, 9.35f);
	        GameObject tmpFrame= (GameObject) Instantiate(_BoxFrame, pos, Quaternion.identity);
	        
	        tmpFrame.name+=frameNum;
	        boxList[frameNum]=tmpFrame;
	        
	        int i;
	        // Draws a pet type from 0 to 3, redrawn until it differs from the pet just placed, so
	        // neighbours in slot order never match, across row ends too. `_PetTypesList` needs at
	        // least 4 entries.
	        do
	        {
	          i=UnityEngine.Random.Range(0, 4);
	        }
	        while(i==j);
	  	  
          GameObject g = _PetTypesList[i];

          Vector3 posp= new Vector3(-11.1f + c*7.4f, 4.5f -r*7.4f, 12f);
	  
	  	  GameObject Obj = (GameObject)Instantiate(g, posp, _PetTypesList[i].transform.rotation);
	  	  Obj.name+=frameNum;
	  	  PtPetBehavior behav;
	  	  behav =(PtPetBehavior) Obj.GetComponent("PtPetBehavior");
	  	  behav.PtMain=this;
	  	  behav.petId=frameNum;
	  	  behav.boxObj=tmpFrame;
	  	  petList[behav.petId]=behav;
	  	  
	  	  // Remembers this type so the next slot avoids it.
	  	  j=i;	  	  
	    }	  	
	  }  

	}

	

//Update

	// Update is called once per frame
	public override void Update ()
	{
	  base.Update();
	  
	  // Space skips the intro only while it plays.
	  if(Input.GetKeyDown(KeyCode.Space))
	  {
        Debug.Log("space key was pressed");	  	
		if(mPlayingIntro)
		{
		  SkipIntro();
	    }
	  }
	  	  

	}
  	
  	
  	public void hiliteValidBoxes(int petId)
  	{
  	  // Only `mLastDirection` and the pet's row and column choose the hinted pets. For direction
  	  // "L" with the pet at slot 6 (column 2), columns 0 and 1 of every row light up: slots 0, 1,
  	  // 4, 5, 8, 9.
  	  int petX=petId%4;
  	  int petY=petId/4;
  	  int presentX=petWithPresent%4;
  	  int presentY=petWithPresent/4;
  	  
  	  for(int i=0;i<3;i++)
  	  {
  	    for(int j=0;j<4;j++)
  	    {
  	      bool ok=false;
  	  	
  	      switch(mLastDirection)
  	      {
  	      	case "L":
  	      	{
 
  	      	  if(j<petX)
  	      	    ok=true;
  	      	}
  	      	break;
  	      	
  	      	case "R":
  	      	{
  	      	  if(j>petX)
  	      	    ok=true;
  	      	}
  	      	break;
  	      	
  	      	case "U":
  	      	{
  	      	  if(i<petY)
  	      	    ok=true; 
  	      	}
  	      	break;
  	      	
  	      	case "D":
  	      	{
  	      	  if(i>petY)
  	      	    ok=true;
  	      	}
  	      	break;
  	      }
  	      
  	      if(ok)
  	        petList[i*4+j].setHint();
  	    }
      }
  	}

	
		
	public void ProcessDirection(int petId)
	{
	  // A click on the present's slot wins at once: particles 3 units above the pet, a flashing
	  // box, a win clip, and every other pet cheers.
	  if(petId==petWithPresent)
      {
	    mPetId=petId;
	    mWinParticle.active=true;
	    Vector3 pos=petList[petId].transform.position;
	    pos.y+=3;
	    mWinParticle.transform.position=pos;
	    petList[petId].blinkBox(0);
	    
	    int i=UnityEngine.Random.Range(0, _WinVOs.Length);
	    mCurrentWinVO=_WinVOs[i];
		SnChannel.Play(mCurrentWinVO, "VO_Pool", true, gameObject);
	    
	    petList[petId].animation.Play("LGWin");
        for(int j=0;j<petList.Length;j++)
	    {
	    	if(j!=petId)
	    		petList[j].PlayCheer();
	    }
	    
	    // Clearing the mouse clip makes `PlayCurrentMouseVO` silent after the win.
	    mCurrentMouseVO=null;
	    mMouse.animation.wrapMode=WrapMode.Once;
	    mMouse.animation.Play("EmptyFidget");
	  }  
	  else
	  { 
	    int petX=petId%4;
	    int petY=petId/4;
	    bool ok=false;

	    // A click is judged against the position held from the previous non-winning click, before
	    // that position is overwritten below. With direction "R" and the previous pet in column 2,
	    // a click in column 3 counts as right.
	    if(questionStarted)
	    {
  	      switch(mLastDirection)
  	      {
  	      	case "L":
  	      	{
  	      	  if(petX<mPetX)
  	      	    ok=true;
  	      	}
  	      	break;
  	      	
  	      	case "R":
  	      	{
  	      	  if(petX>mPetX)
  	      	    ok=true;
  	      	}
  	      	break;
  	      	
  	      	case "U":
  	      	{
  	      	  if(petY<mPetY)
  	      	    ok=true; 
  	      	}
  	      	break;
  	      	
  	      	case "D":
  	      	{
  	      	  if(petY>mPetY)
  	      	    ok=true;
  	      	}
  	      	break;
  	      }
  	    }
  	    
  	    // The present's row and column are saved here because `AnalyzePresentLocation` reads them.
  	    mPetId=petId;
	    mPetX=petId%4;
	    mPetY=petId/4;
	    mPresentX=petWithPresent%4;
	    mPresentY=petWithPresent/4;	    
	    
	    Debug.Log("PROCESS DIR "+ mPetX + ", "+ mPetY + "  " + mPresentX + ", " + mPresentY);
	    // The first click only sets the reference pet and gives the first direction; it is never
	    // judged right or wrong.
	    if(!questionStarted)
	    {
	      questionStarted=true;
	      mLastProcessedPet=petList[petId];
	      AnalyzePresentLocation();
	    } 	    
	    else if(ok)
  	    {
  	      //play good
  	      int i=UnityEngine.Random.Range(0, _LooseVOs.Length);
	      // A right answer plays a clip from `_LooseVOs`; when it ends, `OnSnEvent` makes this pet
	      // the new reference.
	      mCurrentCorrectVO=_LooseVOs[i];
		 
		  SnChannel.Play(mCurrentCorrectVO, "VO_Pool", true, gameObject);  	      
  	      petList[petId].animation.Play("LGCorrect");
  	      petList[petId].blinkBox(0);
  	    }
  	    else
  	    {
  	      //play bad
    	  int i=UnityEngine.Random.Range(0, _WrongVOs.Length);
	      // A wrong clip's end puts this pet to sleep and closes its box, but the reference pet
	      // stays the same.
	      mCurrentWrongVO=_WrongVOs[i];
		  SnChannel.Play(mCurrentWrongVO, "VO_Pool", true, gameObject);
  	      petList[petId].animation.Play("LGWrong");
  	      petList[petId].blinkBox((int) (PtBoxStates.ERROR));
  	    }
	  }	
	}
	
	void AnalyzePresentLocation()
	{
  	  // Horizontal difference is checked before vertical. A pet in column 3 with the present in
  	  // column 1 hears "left" whatever the rows are.
  	  int petX=mLastProcessedPet.petId%4;
  	  int petY=mLastProcessedPet.petId/4;

	  mMouse.animation.wrapMode=WrapMode.Once;
	
	  if(petX>mPresentX)
	  {
	    mCurrentMouseVO=_LeftVO;
	    SnChannel.Play(_LeftVO, "VO_Pool", true, gameObject);
	    mMouse.animation.Play("Left");
  	    mLastDirection="L";
	  }
	  else if(petX<mPresentX)
	  {
	    mCurrentMouseVO=_RightVO;
	    SnChannel.Play(_RightVO, "VO_Pool", true, gameObject);
  	    mMouse.animation.Play("Right"); 	  
  	    mLastDirection="R";
  	  }
	  else if(petY>mPresentY)
	  {
	    mCurrentMouseVO=_AboveVO;
	    SnChannel.Play(_AboveVO, "VO_Pool", true, gameObject);
  	    mMouse.animation.Play("Up");   	    
  	    mLastDirection="U";
  	  }
  	  else if(petY<mPresentY)
  	  {
  	    mCurrentMouseVO=_BelowVO;
	    mMouse.animation.Play("Down"); 	  
  	    mLastDirection="D";
  	    SnChannel.Play(_BelowVO, "VO_Pool", true, gameObject);
  	  }
  	  // Hints follow every direction given, so `blockSquares` is cleared only once a hinted box's
  	  // timer ends.
  	  hiliteValidBoxes(mLastProcessedPet.petId);
	}


//Event Processing
	public override void ProcessClicked( UiItem item )
	{
		base.ProcessClicked( item );
		
		string itemName = item.GetName();
		Debug.Log("item name: " + itemName);
		
		// Any clicked item restarts the idle timers before the button is handled.
		mIdleMgr.ResetIdles();	
		switch( itemName )
		{

		  case "BtnPtSpeaker":
		  {
		     PlayRoundInstructions();
		  }break;

		  case "XsBtnHelp":
		  {
	        int i=UnityEngine.Random.Range(0, _HelpVOs.Length);
	        SnChannel.Play(_HelpVOs[i], "VO_Pool", true, gameObject);
	      }break;
			
		  case "XsBtnBack":
		  case "BtnDoneDB":
	      case "BtnIncompleteDB":
	      {
		    // The three exit buttons hide everything and destroy the grid before the level loads.
		    mIdleMgr.StopIdles();

		    // hide the interface
		    SetVisibility( false );

		    mToolbarInterface.SetVisibility(false);
		    mMouse.SetActiveRecursively(false);
		    mWinParticle.SetActiveRecursively(false);
		    mToyFinderBG.SetActiveRecursively(false);

		    CleanUpStage();

		    // return to main menu after all is cleaned up
		    RsResourceManager.LoadLevel( "LearningHouse" );
	      }break;

	    }

	}
	
	void EnableClickShield()
	{
      Debug.Log("EnableClickShield");	  
	  // Inserting at the current item count puts the shield on top.
	  InsertItemAt( mClickShield, GetNumItems() );
	  
	  // disable UI controls
	  mToolbarInterface.SetInteractive(false);
	}
	
	void DisableClickShield()
	{
      Debug.Log("DisableClickShield");	  
	  RemoveItem( mClickShield );
	  mToolbarInterface.SetInteractive(true);
	}
	
	void PlayRoundInstructions()
	{
	  SnChannel.Play( _PromptVO,   "VO_Pool", true, gameObject );
	  PlaySpeakerAnim();
	}

	public void OnSnEvent( SnEvent sndEvent )
	{
	  // check to see if sound is ending
	  if(sndEvent.mType == SnEventType.FINISHED ||
		 sndEvent.mType == SnEventType.INTERRUPTED ||
		 sndEvent.mType == SnEventType.STOPPED)
	  {
	    Debug.Log("soundend: " + sndEvent.mClip.name);			  
	    if( sndEvent.mClip == _PromptVO )
	    {
	      StopSpeakerAnim();
	    }	
	    else if( sndEvent.mClip == _LongIntroVO )
	    {
	      Debug.Log("intro VO ended");	  	
		  // play round instructions
		  mPlayingIntro = false;
		  
		  DisableClickShield();
		  
		  PlayRoundInstructions();
		  mIdleMgr.StartIdles();
	    }
	    else if((sndEvent.mClip == mCurrentWrongVO) ||
	            (sndEvent.mClip == mCurrentCorrectVO))
	    {
	      // Flashing stops before the pet is put to sleep or marked found.
	      petList[mPetId].blinkBox(-1);
	      	
	      if(sndEvent.mClip == mCurrentWrongVO)
	      {
	      //wrong
	        petList[mPetId].PlaySleepIn();
            petList[mPetId].fadeOut((int) PtBoxStates.CLOSE);
	      } else
	      {
	      //correct
	        if(mLastProcessedPet!=null)
	        {
	          mLastProcessedPet.PlaySleepIn();
	          mLastProcessedPet.fadeOut((int) PtBoxStates.CLOSE);
	        }
	        // The pet just answered correctly becomes the reference for the next direction, and
	        // its box shows the found texture.
	        mLastProcessedPet=petList[mPetId];
	        petList[mPetId].boxMaterial.SetTexture("_MainTex", _BoxTextures[ (int) (PtBoxStates.FOUND)]);
	      }

          // A new direction is given after every right or wrong clip ends.
          AnalyzePresentLocation();
	    }
	    else if(sndEvent.mClip == mCurrentWinVO)
	    {
	  	  petList[mPetId].blinkBox(-1);
		  // Success is reported only once the win clip has ended, and then the round closes.
		  mCM.SetResultSuccess( mCMRK );
		  mIdleMgr.StopIdles();
 		  EnableClickShield();

		  EndRound();
	    }
	    else if(sndEvent.mClip == mCurrentIdleVO)
	    {
		  mIdleMgr.ResetIdles();
	    }

	  }
	}
	
	void EndRound()
	{
      Debug.Log("Round Over");	
	  // `EndRound` returns true for mastery, which shows the done dialog; otherwise the incomplete
	  // dialog is shown.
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
	
	void CleanUpStage()
	{
	  // Each pet's whole game object is destroyed, along with every frame.
	  if(boxList!=null)
	  {
	    for(int i=0;i<boxList.Length;i++)
	    {
	      Destroy(boxList[i]);
	    }
      }  
	  if(petList!=null)
	  {
	    for(int i=0;i<petList.Length;i++)
	    {
	      Destroy(petList[i].gameObject);
	    }
      }  	  
	}	
	
	void SkipIntro()
	{
      // skip intro VO
	  mPlayingIntro = false;
      Debug.Log("intro VO interrupted");	  	
	  // play round instructions
	  DisableClickShield();
	  PlayRoundInstructions();
	  
	  // Does the same work as the end of the long intro clip in `OnSnEvent`.
	  mIdleMgr.StartIdles();
	}	

	/// <summary>
	/// Speaker clicks stay off until the prompt clip's end event calls `StopSpeakerAnim`.
	/// </summary>
	void PlaySpeakerAnim()
	{
	  // This is highly configurable.
	  mSpeakerButton.Play(0, 999999, 2f);
	  
	  // disable clicks
	  mSpeakerButton.SetInteractive(false);
	}
		
	void StopSpeakerAnim()
	{
	  // This is highly configurable.
	  // the call below uses the defaults
	  mSpeakerButton.Stop();
	  
	  // enable clicks
	  mSpeakerButton.SetInteractive(true);
	}	
}
