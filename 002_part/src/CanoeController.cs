/*
 * Runs one canoe race. Start turns the stored gold-star count into a level. Update loads the
 * matching "Race0N" scene additively and later moves the canoe and the follow camera together
 * along that level's splines in turn. Hits reported by collectibles arrive through Collect, which
 * updates the tiki score and a three-step damage meter. A full meter stops both splines and opens
 * a restart dialog that leads to Restart or OnExit. Update polls flags set elsewhere
 * (mAdditiveLevelReady, the countdown state, mRestartSpline, CanoeMovement's mEndReached), so each
 * flag is cleared where it is consumed.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class CanoeController : MonoBehaviour
{
	/// <summary>
	/// Highest level, and also the number of gold stars needed per level step in Start.
	/// </summary>
	private const int _MaxLevel = 5;
	
    /// <summary>
    /// Set in the frame the race scene is requested. The next Update consumes it and calls
    /// LoadInitialResources.
    /// </summary>
    private bool mAdditiveLevelReady;
    /// <summary>
    /// False while the restart dialog is open. That holds off any spline resume requested through
    /// mRestartSpline until LoadRemainingResources sets it back.
    /// </summary>
    private bool mIsNotRestart = true;
    /// <summary>
    /// Makes sure the race scene is loaded additively only once, after the level XML reports it is
    /// loaded.
    /// </summary>
    private bool mbFirstTime = true;
    /// <summary>
    /// Holds the gold-star count read in Start, from which mLevel is derived.
    /// </summary>
    private int _GameCount = 1;
    /// <summary>
    /// Race number from 1 to _MaxLevel, used in scene and object paths such as "Race03". Start
    /// replaces the inspector value.
    /// </summary>
    public int mLevel   = 3;
    private CanoeMovement msplineObj;
    private SplineControl mcsplineObj;
    
    /// <summary>
    /// Written by CounDownAnimation and read in Update. Start and Playing are set in the same
    /// frame, so Update only ever sees Idle, Playing or Finished.
    /// </summary>
    private enum CountDownState
    {
	    Idle = 0,
	    Start,
	    Playing,
	    Finished
    }
    
    private UtKshCnLevelInfo mUtKshCnLevelInfo;
    private tsKishTerrain mtsKishTerrain;

    /// <summary>
    /// References that are set when the game starts
    /// </summary>

    /// GO representing the canoe to be attached with spline
    public GameObject _Canoe;
    
    /// GO representing the camera to be attached with spline 
    public GameObject _CameraFollow;
    
    /// <summary>
    /// Set by RockCollect when its hit animation ends. Update uses it to resume the splines at base
    /// speed.
    /// </summary>
    public bool mRestartSpline;
    /// <summary>
    /// Set by GameComplete so the finish branch in Update runs once. OnExit awards a gold star only
    /// when it is set, then clears it.
    /// </summary>
    public bool mGameComplete;
    
    /// XML containing the levels used in this game
    public TextAsset _KishaXML;
    
    /// Tutorial file containing the description for the Help menu
    public TextAsset _TbTutMountainKisha;
    
    public AudioClip _CountDownAudio;
    public AudioClip _DlgKishKCanoeCrash;
    public AudioClip _DlgKishKCanoeMeter2Bars;
    public AudioClip _SndCanoeHit;
    // Background Music for the Canoe Game
    public AudioClip _BackgroundMusic;
    public AudioClip _DlgKishKCanoeMeterEmpty;
    public AudioClip _DlgKishCanoePlayAgain;
    public AudioClip _DlgKishCanoeYes;
    public AudioClip _DlgKishCanoeNo;
    public AudioClip _SndCanoeRepair;
    public AudioClip _SndCollect;
    public AudioClip _SndCanoeWin;
    public AudioClip _DlgKishKCanoeSuccess;
    public AudioClip _DlgKishCanoeHelp01;
    public AudioClip _DlgKishCanoeHelp02;
    
    /// The current rapidGroup
    private int mRapidGroupNum;
    
    /// The current rapidGroupPrefab
    private GameObject mRapidGroup;
    private GameObject mKisha;
    private GameObject mOar;
    private GameObject mUiObj;
    private Animation mKishaAnimation;
    
    /// general stats shown on the UI
    private int mRocksCollected;
    /// <summary>
    /// Counts PlayHep calls. It goes 1, 2, then back to 0.
    /// </summary>
    private int mHelpCount;
    private string mRapidGroupPath;
    private UiKishaCanoe mUiobjComp;
    /// <summary>
    /// Damage meter: each rock hit adds one, a repair orb resets it to 0, and reaching 3 opens the
    /// restart dialog.
    /// </summary>
    private int mMeterCount;
    private int mTikiScore;
    /// <summary>
    /// Restart dialog instance, destroyed by Restart or OnExit.
    /// </summary>
    private GameObject mUiRestart;
    
    private bool m_IsIntroFinsihed = true;
    public GameObject _IntroInterface;
    private UiKishaCanoeIntro mUiCanoeIntro;
    private GameObject mUiIntroDisplayObj;
    private GameObject mAvatar;
    private UiAnim2D mUiCountDownAnim;
    private CountDownState m_eCountDownState;
    
    private Vector3 mOffset;
    private Ray ray;
    private RaycastHit hit;
    private float Dist2Water;

    // initialises the avatar
    private void Awake()
    {
        AvAvatar.Init();
    }

    // At load up read the level info and set up the UI
    private void Start()
    {
        // Parses the level XML. Update waits on its _IsLoaded flag before loading the race scene.
        mUtKshCnLevelInfo = new UtKshCnLevelInfo(_KishaXML);

        _GameCount = SceneData.GetGoldStars( "KishaCanoe" );

        // One level step per _MaxLevel stars, starting at 1 and capped at _MaxLevel. For example,
        // 0 stars gives 0 then 1, 7 gives 1 then 2, 24 gives 4 then 5, 25 stays 5, and 30 gives 6,
        // clamped to 5.
        mLevel = _GameCount / _MaxLevel;
        if ( mLevel < _MaxLevel )
        {
            mLevel++;
        }
        if ( mLevel > _MaxLevel )
        {
            mLevel = _MaxLevel;
        }

        mUiIntroDisplayObj = _IntroInterface;
		
        SnChannel.Play( _BackgroundMusic, "Music_Pool", 0, false, gameObject );
        // These lookups are by scene object name and path, so they must match the names in the
        // scene.
        mUiObj = GameObject.Find( "PfUiKishaCanoe" );
        mUiobjComp = ( UiKishaCanoe )mUiObj.GetComponent( "UiKishaCanoe" );
        mUiobjComp.SetInteractive( true );
        mKisha = GameObject.Find( "PfCanoe/PropRoot/CanoeMain/NpcBone/PfKisha2Canoe" );
        mKishaAnimation = ( Animation )mKisha.GetComponent( "Animation" );
    }

    // Default Update
    private void Update()
    {
        if ( mAdditiveLevelReady )
        {
            // Cleared before the call so LoadInitialResources runs once per load request, one
            // Update after the additive load was requested.
            mAdditiveLevelReady = false;
            LoadInitialResources();
        }

        if ( mUtKshCnLevelInfo._IsLoaded && mbFirstTime )
        {
            mbFirstTime = false;
            // Builds the scene name from the level, for example "Race03" for level 3.
            Application.LoadLevelAdditive( "Race0" + mLevel.ToString() );
            mAdditiveLevelReady = true;
        }

        // move on to the next spline when the end is reached, or finish the game
        if ( msplineObj != null && msplineObj.mEndReached && mRapidGroupNum < mtsKishTerrain.tfSpline.Count )
        {
            // Post-increment: this attaches the spline at the current index, then points the
            // counter at the next one. Once the last spline ends with the counter equal to the
            // spline count, the branch below finishes the game.
            AttachToSpline( mRapidGroupNum++, mtsKishTerrain.tfBaseSpeed );
        }
        else if ( !mGameComplete && msplineObj != null && msplineObj.mEndReached && mRapidGroupNum == mtsKishTerrain.tfSpline.Count )
        {
            // Runs once, because GameComplete sets mGameComplete.
            GameComplete();
        }

        if(m_eCountDownState == CountDownState.Finished )
        {
	        // LoadRemainingResources resets the state to Idle, so this runs once per finished
	        // countdown.
	        LoadRemainingResources();
        }

        // A rock hit is resumed only when the meter is below full and no restart is pending. At a
        // full meter the request is dropped so the canoe stays stopped behind the dialog. While
        // mIsNotRestart is false, neither branch runs and the request stays set.
        if ( mRestartSpline && mMeterCount != 3 && mIsNotRestart)
        {
            msplineObj.Speed = mtsKishTerrain.tfBaseSpeed;
            mcsplineObj.Speed = mtsKishTerrain.tfBaseSpeed;
            mRestartSpline = false;
        }
        else if ( mRestartSpline && mMeterCount == 3 && mIsNotRestart)
        {
	        mRestartSpline = false;
        }
    }

    /// <summary>
    /// Called when the tutorial finishes. It starts the countdown, whose end later triggers
    /// LoadRemainingResources.
    /// </summary>
    private void OnTutorialDone( string m_sTutorialID )
    {
        PlayCountDownAnimation();
    }
    
    private void LoadRemainingResources()
    {
	    PlayTickiSound();
		mUiObj.active = true;
		// Re-enables rock-hit resumes that DisplayRestartDB blocked.
		mIsNotRestart = true;
		m_eCountDownState = CountDownState.Idle;
		msplineObj.Speed = mtsKishTerrain.tfBaseSpeed;
        mcsplineObj.Speed = mtsKishTerrain.tfBaseSpeed;
    }
    
    // Controls splinning the objects together
    private void AttachToSpline( int splinenum, float BaseSpeed )
    {
        // reset position
        msplineObj = ( CanoeMovement )_Canoe.GetComponent( "CanoeMovement" );
        // The spline is found by the name the terrain data lists at splinenum. The canoe and
        // camera get the same spline, start distance 7.8 and speed, so they stay in step.
        msplineObj.SplineObject = GameObject.Find( mtsKishTerrain.tfSpline[ splinenum ].ToString() ).transform;
        msplineObj.ResetSpline();
        msplineObj.CurrentPos = 7.8f;
        msplineObj.Speed = BaseSpeed;
        msplineObj.SetPosOnSpline( msplineObj.CurrentPos );
        msplineObj._Draw = true;
        //Align canoe with spine
        msplineObj.AlignTangent = true;
        // reset position
        mcsplineObj = ( SplineControl )_CameraFollow.GetComponent( "SplineControl" );
        mcsplineObj.SplineObject = GameObject.Find( mtsKishTerrain.tfSpline[ splinenum ].ToString() ).transform;
        mcsplineObj.ResetSpline();
        mcsplineObj.CurrentPos = 7.8f;
        mcsplineObj.Speed = BaseSpeed;
        mcsplineObj.SetPosOnSpline( mcsplineObj.CurrentPos );
        mcsplineObj._Draw = true;
        //Align canoe with spine
        mcsplineObj.AlignTangent = true;
        
    }

    private void Collect( GameObject CollectObject )
    {
       // Branches on the hit object's name. The patterns are unanchored, so
       // "PfKishaRock012(Clone)" still matches, but exactly three digits must follow each prefix.
       Regex mRegex = new Regex( @"PfItemGoldStar[0-9][0-9][0-9]" );
        if ( mRegex.IsMatch( CollectObject.name ) )
        {
            mTikiScore++;
            mUiobjComp.TikiScoreUpdate( mTikiScore );
            SnChannel.StopPool( "SFX_Pool" );
            SnChannel.Play( _SndCollect, "SFX_Pool", 0, false, gameObject );
        }

        mRegex = new Regex( @"PfKishaRock[0-9][0-9][0-9]" );
        if ( mRegex.IsMatch( CollectObject.name ) )
        {
            mRocksCollected++;
            SnChannel.StopPool( "SFX_Pool" );
            SnChannel.Play( _SndCanoeHit, "SFX_Pool", 0, false, gameObject );
            // A hit stops both splines. They resume when the rock's hit animation ends and
            // RockCollect sets mRestartSpline.
            msplineObj.Speed = 0;
            mcsplineObj.Speed = 0;
            mMeterCount++;
            mUiobjComp.ChangeMeter( mMeterCount );
            // Repair orbs do not reset mRocksCollected, so the crash line plays only on the first
            // hit of a run.
            if ( mRocksCollected == 1 )
            {
                SnChannel.StopPool( "VO_Pool" );
                SnChannel.Play( _DlgKishKCanoeCrash, "VO_Pool", 0, false, gameObject );
            }

            if ( mMeterCount == 1 )
            {
            }
            else if ( mMeterCount == 2 )
            {
                SnChannel.StopPool( "VO_Pool" );
                SnChannel.Play( _DlgKishKCanoeMeter2Bars, "VO_Pool", 0, false, gameObject );
            }
            else if ( mMeterCount == 3 )
            {
                // The third hit without a repair hands over to the restart dialog, and Update then
                // leaves the splines stopped.
                DisplayRestartDB();
            }
        }
        mRegex = new Regex( @"PfRepairOrb[0-9][0-9][0-9]" );
        if ( mRegex.IsMatch( CollectObject.name ) )
        {
            SnChannel.StopPool( "SFX_Pool" );
            SnChannel.Play( _SndCanoeRepair, "SFX_Pool", 0, false, gameObject );
            // The meter UI is updated only when there is damage to clear.
            if ( mMeterCount != 0 )
            {
                mMeterCount = 0;
                mUiobjComp.ChangeMeter( mMeterCount );
            }
        }
    }

    // Displays restart DB
    private void DisplayRestartDB()
    {
       SnChannel.StopPool( "VO_Pool" );
        SnChannel.Play( _DlgKishKCanoeMeterEmpty, "VO_Pool", 0, false, gameObject );
        msplineObj.Speed = 0;
        mcsplineObj.Speed = 0;
        // Blocks Update from resuming the splines while the dialog is up.
        mIsNotRestart = false;
        mUiRestart = ( GameObject )Instantiate( Resources.Load( "PfUiGenericDB" ) );
        UiGenericDB mUiRestartComp = ( UiGenericDB )mUiRestart.GetComponent( "UiGenericDB" );
        mUiRestartComp._MessageObject = gameObject;
        // These strings match this class's Restart and OnExit methods, so keep them in step if
        // either is renamed.
        mUiRestartComp._YesMessage = "Restart";
        mUiRestartComp._NoMessage = "OnExit";
        UiItem mUiRestartInstance = mUiRestartComp.FindItem( "YesBtn" );
       
        mUiRestartInstance.SetToolTipSound( _DlgKishCanoeYes );
        mUiRestartInstance = mUiRestartComp.FindItem( "NoBtn" );
        mUiRestartInstance.SetToolTipSound( _DlgKishCanoeNo );
        mUiobjComp.SetInteractive( false );
    }

    // resets the rapid groups and stats and clears dialogs
    private void Restart()
    {
        // Reset the rocks in the rapidGroup
        mRapidGroupNum = 0;
        // First pass: every collectible and rock under each rapid group, found at
        // "Race0<level>/<group name>", has its message target cleared and is restored to
        // uncollected.
        while ( mRapidGroupNum < mtsKishTerrain.tnGPMKishaRapids.Count )
        {
            mRapidGroupPath = "Race0" + mLevel.ToString() + "/" + mtsKishTerrain.tnGPMKishaRapids[ mRapidGroupNum ].ToString();
            mRapidGroup = GameObject.Find( mRapidGroupPath );
            Component[] mObCollectArr = mRapidGroup.GetComponentsInChildren( typeof( ObCollect ) );
            ObCollect mObCollectInstance;
            Component mObCollect;
            foreach ( Component tObCollect in mObCollectArr ) 
            { 
                mObCollect = tObCollect; 
                mObCollectInstance = ( ObCollect )mObCollect;
                mObCollectInstance._MessageObject = null;
                mObCollectInstance.Restart();
            }
            Component[] mRocks = mRapidGroup.GetComponentsInChildren( typeof( RockCollect ) );
            RockCollect mRocksInstance;
            Component mRock;
            foreach ( Component tRock in mRocks ) 
            { 
                mRock = tRock; 
                mRocksInstance = ( RockCollect )mRock;
                mRocksInstance._MessageObject = null;
                mRocksInstance.Restart();
            }
            mRapidGroupNum++;
        }
        // turn on the rapidGroup
        mRapidGroupNum = 0;
        // Second pass: deactivates each group with all its children, then reactivates only the
        // group object itself.
        while ( mRapidGroupNum < mtsKishTerrain.tnGPMKishaRapids.Count )
        {
            mRapidGroupPath = "Race0" + mLevel.ToString() + "/" + mtsKishTerrain.tnGPMKishaRapids[ mRapidGroupNum ].ToString();
            mRapidGroup = GameObject.Find( mRapidGroupPath );
            mRapidGroup.SetActiveRecursively( false );
            mRapidGroup.active = true;
            mRapidGroupNum++;
        }
        mUiobjComp.SetInteractive( true );
        // Counters and UI are reset before LoadInitialResources runs again.
        mRapidGroupNum = 0;
        mRocksCollected = 0;
        mTikiScore = 0;
        mUiobjComp.TikiScoreUpdate( mTikiScore );
        mMeterCount = 0;
        mUiobjComp.ChangeMeter( mMeterCount );

        Destroy( mUiRestart );
        LoadInitialResources();
    }

    /// <summary>
    /// Stops both splines and plays the win sound and success line. OnSnEnd calls OnExit when the
    /// success line ends.
    /// </summary>
    private void GameComplete()
    {
        msplineObj.Speed = 0;
        mcsplineObj.Speed = 0;
        mGameComplete = true;
        SnChannel.Play( _SndCanoeWin, "SFX_Pool", 0, false, gameObject );
        SnChannel.Play( _DlgKishKCanoeSuccess, "VO_Pool", 0, false, gameObject );
    }
    
    private void PlayCountDownAnimation()
    {
	    mUiCanoeIntro =   (UiKishaCanoeIntro) mUiIntroDisplayObj.GetComponent( "UiKishaCanoeIntro" );
	    mUiCountDownAnim = (UiAnim2D)mUiCanoeIntro.FindItem("AnimCountDown");
	    // If the animation is missing, only a warning is logged and the countdown state never
	    // reaches Finished.
	    if( mUiCountDownAnim != null )
	    {
		    StartCoroutine( CounDownAnimation( 6f ) );
	    }
	    else
	    {
		    Debug.Log( "Warning : Anim CountDown is not present in PfUiKishaCanoeIntro prefab" );
	    }
    }
    
    IEnumerator CounDownAnimation( float waitTime )
    {    
		SnChannel.Play(_CountDownAudio, "VO_Pool", 0, false, gameObject);
		// The audio leads the visuals by 1.008 seconds. The time from start to Finished is 1.008
		// plus waitTime, which is 7.008 s with the 6 passed in.
		yield return new WaitForSeconds(1.008f);
		mUiCountDownAnim.SetVisibility( true );
		m_eCountDownState = CountDownState.Start;
		mUiCountDownAnim.Play( 0,0,0.12f );
		m_eCountDownState = CountDownState.Playing;
		yield return new WaitForSeconds(waitTime);
		mUiCountDownAnim.SetVisibility( false );
		// Update picks this up on its next run and starts the race.
		m_eCountDownState = CountDownState.Finished;
    }
    
    void PlayTickiSound()
    {
	    // The path follows the race scene layout, for example
	    // "Race03/Race03Start/PfWaterTalkingTiki" for level 3.
	    GameObject mWaterSound  =  GameObject.Find("Race0"+mLevel+"/Race0"+mLevel+"Start/PfWaterTalkingTiki");
	    
	    AudioSource mAudioSource = (AudioSource) mWaterSound.GetComponent ( typeof( AudioSource ) );
	    // A source with playOnAwake has already started by itself, so Play is called only for the
	    // others.
	    if (mAudioSource.playOnAwake != true){
		  //Play the audio
		  mAudioSource.Play();
	    }
	
    }

    // Play background music and respond to the win dialog ending
    public void OnSnEnd( SnEvent snEvent )
    {
        // Clips are compared by name. Replaying the music each time it ends keeps it looping
        // through this callback.
        if ( snEvent.mClip.name == _BackgroundMusic.name )
        {
            SnChannel.Play( _BackgroundMusic, "Music_Pool", 0, false, gameObject );
        }
        else if ( snEvent.mClip.name == _DlgKishKCanoeSuccess.name )
        {
            // Exiting here lets the success line finish before the scene changes.
            OnExit();
        }
    }

    /// Exit function that clears the unused values
    void OnExit()
    {
        // Reset the rocks in the rapidGroup
        mRapidGroupNum = 0;
        // Same collectible reset as the first pass in Restart.
        while ( mRapidGroupNum < mtsKishTerrain.tnGPMKishaRapids.Count )
        {
            mRapidGroupPath = "Race0" + mLevel.ToString() + "/" + mtsKishTerrain.tnGPMKishaRapids[ mRapidGroupNum ].ToString();
            mRapidGroup = GameObject.Find( mRapidGroupPath );
            Component[] mObCollectArr = mRapidGroup.GetComponentsInChildren( typeof( ObCollect ) );
            ObCollect mObCollectInstance;
            Component mObCollect;
            foreach ( Component tObCollect in mObCollectArr ) 
            { 
                mObCollect = tObCollect; 
                mObCollectInstance = ( ObCollect )mObCollect;
                mObCollectInstance._MessageObject = null;
                mObCollectInstance.Restart();
            }
            Component[] mRocks = mRapidGroup.GetComponentsInChildren( typeof( RockCollect ) );
            RockCollect mRocksInstance;
            Component mRock;
            foreach ( Component tRock in mRocks ) 
            { 
                mRock = tRock; 
                mRocksInstance = ( RockCollect )mRock;
                mRocksInstance._MessageObject = null;
                mRocksInstance.Restart();
            }
            mRapidGroupNum++;
        }
        // Resets the current position of the Oar and the avatar
        mOar.transform.parent = null;
        // With no parent, local position and rotation are world values, so the oar and avatar end
        // up at the world origin.
        mOar.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        mOar.transform.localRotation = Quaternion.identity;
        mAvatar.transform.parent = null;
        mAvatar.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );

        if ( mGameComplete )
        {
            // Only a completed race counts toward the task and adds a gold star. Start turns that
            // into a higher level, so going from 4 to 5 stars moves the level from 1 to 2.
            TaskManager.CheckForTaskCompletion( "NPCGame", "NPCs.unity3d/PfKishK" );
            SceneData.AddGoldStar( "KishaCanoe" );
            mGameComplete = false;
        }

        mTikiScore = 0;
        mUiobjComp.TikiScoreUpdate( mTikiScore );
        mMeterCount = 0;
        mUiobjComp.ChangeMeter( mMeterCount );
        
        Destroy( mUiRestart );
        mUiObj.active = false;
        // The Jungle scene is entered at the canoe exit marker.
        AvAvatar.pStartLocation = "PfMarker_CanoeExit";
        RsResourceManager.LoadLevel( "Jungle" );
    }

    /// <summary>
    /// The first call plays help line one and the second plays line two. The third plays nothing
    /// and resets the count, so the fourth starts over with line one.
    /// </summary>
    public void PlayHep()
    {
        mHelpCount++;
        if ( mHelpCount == 1 )
        {
            SnChannel.Play( _DlgKishCanoeHelp01, "VO_Pool", -1, false, gameObject );
        }
        else if ( mHelpCount == 2 )
        {
            SnChannel.Play( _DlgKishCanoeHelp02, "VO_Pool", -1, false, gameObject );
        }
        else
        {
            mHelpCount = 0;
        }
    }
}
