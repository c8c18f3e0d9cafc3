/*
 * Hosts a pet trick stage driven by motion gestures. Initialize hides the screen and starts a
 * bundle loader, and BundleAllLoaded builds the trick table and sets mDataReady. The next Update
 * does the one-time setup: camera, intro voice-over and pet placement. GestureOver maps the
 * recognized gesture, together with the B button state, to a trick that DoTrick plays. Gesture
 * recognition is off during a trick, a UI hover or a help movie, and it comes back on when each of
 * these ends.
 */
using System;
using UnityEngine;

public class UiPetStage : UiInterface
{
    /// <summary>
    /// Animation name and sound for one trick, filled from one table record.
    /// </summary>
    public struct TrickData
    {
        public string trickAnim;
        public AudioClip trickSFX;
    }

    private WiiSimpleGestureRecognition mWSGR;
    public float _PetScale = 0.9f;

    public AudioClip _ShortIntroVO;
    public AudioClip _LongIntroVO;
    public AudioClip[] _HelpVOs;

    public Camera _Camera;
    private float mOldPetScale;
    private bool mCameraSwitched;
    private PsPet mPet;
    public MenuPetTricks mTrickMenu;
    /// <summary>
    /// True from DoTrick until Update sees the pet back in idle.
    /// </summary>
    private bool mPlaying;
    private CoIdleManager mIdleMgr;

    public PetStageBundleLoader mBundleLoader;
    /// <summary>
    /// Holds Update back until BundleAllLoaded has run.
    /// </summary>
    private bool mDataReady = false;

    /// <summary>
    /// Values double as indices into mTrickData, so table records must follow this order; e.g.
    /// TrickDance (12) reads record 12.
    /// </summary>
    public enum Tricks
    {
        Trick360,
        TrickBackFlip,
        TrickBackRoll,
        TrickChaseTail,
        TrickJump,
        TrickRollOver,
        TrickSpin,
        TrickStandOnHead,
        TrickDoubleBackFlip,
        TrickDoubleJump,
        TrickTurnStyle,
        TrickForwardFlip,
        TrickDance,
    }

    /// <summary>
    /// Sampled from controller 0's B button on each Update; GestureOver uses it to pick alternate
    /// tricks.
    /// </summary>
    private bool mbAlternateGestureButtonDown = false;
    private bool mbLongIntro = true;

    private UiItem mMovieFrame;
    private UiButton mMovieCloseButton;
    private UiButton mExitButton;
    private UiButton mHelpButton;
    private bool mbMoviePlaying = false;

    public TrickData[] mTrickData;

    public void BundleAllLoaded(RsBundle bd)
    {
        mIdleMgr.StartIdles();

        mDataReady = true;

        // Now that we're done loading content, show the Pet Stage
        SetVisibility(true);

        // Only the first level table is read: column 2 gives the animation and column 3 the sound
        // path.
        UtTable inTable = mBundleLoader._LevelTables[0];

        int trickCount = inTable.GetRecordCount();
        mTrickData = new TrickData[trickCount];

        for (int i = 0; i < trickCount; ++i)
        {
            mTrickData[i].trickAnim = inTable.GetValue<string>(2, i);
            Debug.Log("mTrickData[i].trickAnim: " + mTrickData[i].trickAnim);
            string trickAudioClip = inTable.GetValue<string>(3, i);
            // Element 1 of the split is the clip name, so a value A/B loads clip B, and each value
            // needs a slash.
            string[] trickAudioSplit = trickAudioClip.Split('/');
            mTrickData[i].trickSFX = CoBundleLoader.LoadAudioClip(bd, trickAudioSplit[1]);
            Debug.Log("mTrickData[i].trickSFX: " + mTrickData[i].trickSFX.name);
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        // Stays hidden until BundleAllLoaded shows it.
        SetVisibility(false);

        mMovieFrame = FindItem("MovieFrame");
        mMovieCloseButton = (UiButton)FindItem("CloseBtn");
        mExitButton = (UiButton)FindItem("BackBtn");
        mHelpButton = (UiButton)FindItem("HelpBtn");
        mMovieFrame.SetVisibility(false);
        mMovieCloseButton.SetVisibility(false);

        mIdleMgr = (CoIdleManager)gameObject.GetComponent("CoIdleManager");

        mDataReady = false;

        // Start content preloading
        mBundleLoader = new PetStageBundleLoader();
        mBundleLoader.mMainUI = this;
        mBundleLoader.SetLocked(true);
        mBundleLoader.LoadMainTable("RS_DATA/TbPetKits.xml", "tnPetUnlocks");
    }

    public override void Start()
    {
        mWSGR = (WiiSimpleGestureRecognition)GetComponent("WiiSimpleGestureRecognition");
        mWSGR.mbGestureRecognitionActive = true;

        mCameraSwitched = false;
        mbMoviePlaying = false;

        base.Start();
    }

    public override void Update()
    {
        if (! mDataReady)
            return;

        // Runs once, on the first Update after the data is ready.
        if (!mCameraSwitched)
        {
            mCameraSwitched = true;
            
            _Camera.gameObject.active = true;
            RsResourceManager.DestroyLoadScreen();
            
            // The tutorial is recorded straight away, before the voice-over ends, so the next
            // visit gets the short intro whether or not this one finished.
            mbLongIntro = !ProductData.TutorialComplete( "PetShow" );
            Debug.Log("mbLongIntro: " + mbLongIntro);
            if ( mbLongIntro )
            {
                ProductData.AddTutorial( "PetShow" );
            }
            
            if (mbLongIntro)
            {
                SnChannel.Play(_LongIntroVO, "VO_Pool", 0, true);
            } else
            {
                SnChannel.Play(_ShortIntroVO, "VO_Pool", 0, true);
            }

            GameObject marker = GameObject.Find("PfMarker_PetStage");
            GameObject petRoot = GameObject.Find("Pet");
            mPet = (PsPet)petRoot.GetComponent("PsPet");
            mPet._FollowAvatar = false;
            mPet._IdleAnimName = "NavSitIdle";
            mPet.SetState(Character_State.idle);
            mPet.Initialize(_Camera, 0);
            mPet.SetCleaness(1f, false);
            // The pet's dirt timer stays paused while on stage, and the Back button unpauses it.
            PsPet._DirtyTimerPaused = true;
            mOldPetScale = petRoot.transform.localScale.x;
            petRoot.transform.localScale = new Vector3(_PetScale, _PetScale, _PetScale);
            petRoot.transform.position = marker.transform.position;
            petRoot.transform.rotation = marker.transform.rotation;

            UiCursorManager.SetDefaultCursor("Arrow", true);

            MarkInputProcessed();
            Input.ResetInputAxes();
        }

        // A trick is over once the pet is idle again, and only then do idles and gestures resume.
        if (mPet.GetState() == Character_State.idle && mPlaying)
        {
            mPlaying = false;

            mIdleMgr.StartIdles();
            mWSGR.mbGestureRecognitionActive = true;
        }

        // Catches a movie that finished by itself and tidies up as if it had been closed.
        if (mbMoviePlaying && WiiMoviePlayer.IsPlaying() == false)
        {
            StopGestureHelpMovie();
        }
        
        WiiRemote mainController = WiiInput.GetControllerState( 0 );
        mbAlternateGestureButtonDown = mainController.GetButton(WiiButton.B);

        base.Update();
    }

    public override void ProcessClicked(UiItem item)
    {
        base.ProcessClicked(item);

        // Back first cancels any running trick. It then restores the dirt timer, hides the camera
        // and UI, stops every sound pool, the tutorials and the movie, and loads Petland at the
        // stage exit marker.
        if (item.GetName() == "BackBtn")
        {
            if (mPlaying)
            {
                mPet.StopAnimSeq();
                mPlaying = false;
                mWSGR.mbGestureRecognitionActive = false;
            }
            
            PsPet._DirtyTimerPaused = false;
            _Camera.gameObject.active = false;
            SetInteractive(false);
            gameObject.active = false;

            SnChannel.StopPool("Music_Pool");
            SnChannel.StopPool("SFX_Pool");
            SnChannel.StopPool("VO_Pool");
            TutorialManager.StopTutorials();
            
            WiiMoviePlayer.Stop();

            AvAvatar.pStartLocation = "PfMarker_PetStageExit";
            RsResourceManager.LoadLevel("Petland");
        }
        else if (item == mMovieCloseButton)
        {
            StopGestureHelpMovie();
        }
        else if (item.GetName() == "HelpBtn")
        {
            // Integer Range excludes the upper bound, so any help clip from 0 to Length - 1 can
            // play.
            int randomIndex = UnityEngine.Random.Range(0, _HelpVOs.Length);
            SnChannel.Play(_HelpVOs[randomIndex], "VO_Pool", true);
        }
    }

    public override void ProcessHoverEnter(UiItem item)
    {
        base.ProcessHoverEnter(item);

        // Gestures made while over a UI item are not recognized.
        mWSGR.mbGestureRecognitionActive = false;
    }

    public override void ProcessHoverExit(UiItem item)
    {
        base.ProcessHoverExit(item);

        // During a movie, gestures stay off after leaving an item; StopGestureHelpMovie turns them
        // back on.
        if (mbMoviePlaying == false)
        {
            mWSGR.mbGestureRecognitionActive = true;
        }
    }

    public override void ProcessToolTip()
    {
        if (mbMoviePlaying == false)
        {
            base.ProcessToolTip();
        }
    }

    /// <summary>
    /// Plays the trick as a one-step animation sequence with its sound on the SFX pool; mPlaying
    /// lets Update resume idles and gestures when the pet is idle again.
    /// </summary>
    private void DoTrick(Tricks trickID)
    {
        mPet._AnimSeq = new string[1];
        mPet._AnimSeq[0] = mTrickData[(int)trickID].trickAnim;
        mPet.DoAnimSeq(1);
        mPlaying = true;

        mIdleMgr.StopIdles();

        SnChannel.Play( mTrickData[(int)trickID].trickSFX, "SFX_Pool", true, null );
    }

    public void GestureOver()
    {
        Debug.Log("GestureOver Gesture: " + mWSGR.mGestureNames[(int)mWSGR.mRecognizedGesture]);
        // Stays off until the trick finishes, when Update turns it back on.
        mWSGR.mbGestureRecognitionActive = false;
        
        TaskManager.CheckForTaskCompletion( "PetTrick", "", "", "" );
        
        // Gestures with two cases use the B button state from the last Update: released gives the
        // first trick and held the second. For example, Shake gives roll over, or chase tail with
        // B held.
        switch (mWSGR.mRecognizedGesture)
        {
            case WiiSimpleGestureRecognition.Gestures.FigureEight:
                DoTrick(Tricks.Trick360);
                break;
            case WiiSimpleGestureRecognition.Gestures.HorizontalSwipe:
                DoTrick(Tricks.TrickTurnStyle);
                break;
            case WiiSimpleGestureRecognition.Gestures.LowRSJCustom:
                if (!mbAlternateGestureButtonDown)
                {
                    DoTrick(Tricks.TrickBackFlip);
                }
                else
                {
                    DoTrick(Tricks.TrickDoubleBackFlip);
                }
                break;
            case WiiSimpleGestureRecognition.Gestures.RaiseFromDeadCustom:
                if (!mbAlternateGestureButtonDown)
                {
                    DoTrick(Tricks.TrickJump);
                }
                else
                {
                    DoTrick(Tricks.TrickDoubleJump);
                }
                break;
            case WiiSimpleGestureRecognition.Gestures.RT:
                if (!mbAlternateGestureButtonDown)
                {
                    DoTrick(Tricks.TrickStandOnHead);
                }
                else
                {
                    DoTrick(Tricks.TrickSpin);
                }
                break;
            case WiiSimpleGestureRecognition.Gestures.Shake:
                if (!mbAlternateGestureButtonDown)
                {
                    DoTrick(Tricks.TrickRollOver);
                }
                else
                {
                    DoTrick(Tricks.TrickChaseTail);
                }
                break;
            case WiiSimpleGestureRecognition.Gestures.UpSwipe:
                DoTrick(Tricks.TrickForwardFlip);
                break;
            case WiiSimpleGestureRecognition.Gestures.VerticalSwipe:
                DoTrick(Tricks.TrickBackRoll);
                break;
            // Any other recognized gesture falls back to the dance trick.
            default:
                DoTrick(Tricks.TrickDance);
                break;
        }
    }

    public void PlayGestureHelpMovie(string movieName)
    {
        // Movie mode blocks pausing, cuts the voice-over, shows the frame and close button,
        // disables Back and Help, and stops idles and gestures; StopGestureHelpMovie undoes each
        // of these.
        mbMoviePlaying = true;

        UiPauseMenu.pDisablePause = true;

        SnChannel.StopPool("VO_Pool");

        // The name gets .thp and a folder prefix, e.g. Spin becomes movies/PetStage/Spin.thp.
        movieName += ".thp";
        Debug.Log("movieName: " + movieName);
        string moviePath = "movies/PetStage/" + movieName;
        WiiMoviePlayer.Prepare(moviePath, false, 0);
        if (Screen.width == 608)
        {
            WiiMoviePlayer.Play(168, 120, 304, 304);
        }
        else
        {
            WiiMoviePlayer.Play(207, 120, 235, 304);
        }

        mMovieFrame.SetVisibility(true);
        mMovieCloseButton.SetVisibility(true);
        mExitButton.SetInteractive(false);
        mHelpButton.SetInteractive(false);

        mIdleMgr.StopIdles();
        mWSGR.mbGestureRecognitionActive = false;
    }

    public void StopGestureHelpMovie()
    {
        // Called by the close button and by Update when playback ends by itself.
        mbMoviePlaying = false;

        UiPauseMenu.pDisablePause = false;
        
        WiiMoviePlayer.Stop();

        mMovieFrame.SetVisibility(false);
        mMovieCloseButton.SetVisibility(false);
        mExitButton.SetInteractive(true);
        mHelpButton.SetInteractive(true);

        mIdleMgr.StartIdles();
        mWSGR.mbGestureRecognitionActive = true;
    }
}
