/*
 * Movie house screen. Initialize hides and locks the UI, creates a locked MovieHouseBundleLoader
 * and requests the movie table. OnMovieTableLoaded keeps only the unlocked movies, requests their
 * icons, removes the load screen and starts the tutorial. SetIconTexture matches each arriving
 * icon to its movie by file name; once every icon is in, the first movie is selected and idles
 * start. Play hands the movie to WiiMoviePlayer and sets mbMoviePlaying. Update calls StopMovie
 * once the player stops, and StopMovie restores the buttons, pause and idles.
 */
using UnityEngine;

/// <summary>
/// UI class for the Movie House
/// </summary>
public class UiMovieMain : UiMoviePlayer
{
    public TextAsset _TutorialTextAsset;
    public AudioClip _NewContent;
    public AudioClip _PlayRollOver;
    public AudioClip _StopRollOver;
    /// <summary>
    /// Set once the stop button has flashed. After that, when the stop button is visible and no
    /// longer flashing, Update swaps it back to the play button.
    /// </summary>
    bool mCheckFakeStop = false;

    public MovieHouseBundleLoader mBundleLoader;

    // Values
    string[] _IconNameList;
    /// <summary>
    /// Number of icons matched so far, compared against mNumMovies.
    /// </summary>
    int mNumIconLoaded;
    CoIdleManager mIdleMgr;
    UiButton mFakeStopBtn;
    UiToggleButton mPlayBtnBk;
	/// <summary>
	/// True between Play and StopMovie, while Update polls the player.
	/// </summary>
	private bool mbMoviePlaying = false;
    
    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// The second '/' segment of inURL is compared with the icon names. For example,
    /// "RS_MOVIES/IcoA" matches the movie whose icon is "IcoA". Each matching entry counts toward
    /// the total. A URL with no '/' throws at fileArray[1].
    /// </summary>
    public void SetIconTexture(Texture2D t, string inURL)
    {
        Debug.Log("Asset movie icon [" + inURL + "] loaded as number " + mNumIconLoaded);
        string[] fileArray = inURL.Split('/');
        for (int i = 0; i < mNumMovies; i++)
        {
            if (fileArray[1] == _IconNameList[i])
            {
                mInMovieList[i]._Icon = t;
                mNumIconLoaded++;
                if (mNumIconLoaded == mNumMovies)
                {
                    OnAllIconsLoaded();
                }
                // Refreshes the shown icon when the icon that just arrived belongs to the selected
                // movie.
                if (mSelectedIdx == i)
                {
                    UpdateMovieIcon();
                }
            }

        }
    }

    public void OnAllIconsLoaded()
    {
        SetCurMovie(0);
        // The first movie is already selected (and its icon shown), so SetCurMovie returns early:
        // the arrows are set here for the loaded list.
        UpdateArrowBtnState();
        Debug.Log("All movie icons loaded.");
        // Idles start only after every icon has arrived.
        mIdleMgr.StartIdles();
    }

    /// <summary>
    /// Column 0 is the movie name, column 1 the icon name and column 2 the level. Locked rows are
    /// compacted out: with five rows and row 2 locked, mNumMovies is 4 and rows 3 and 4 land at
    /// indices 2 and 3, leaving the tail of the arrays null.
    /// </summary>
    public void OnMovieTableLoaded()
    {
        SetVisibility(true);
        SetInteractive(true);
        Debug.Log("Movie table loaded.");
        UtTable mvTbl = mBundleLoader._MasterTbl;
        int numRec = mvTbl.GetRecordCount();
        Debug.Log("Number of movies is " + numRec);
        _MovieList = new UiMovieData[numRec];
        _IconNameList = new string[numRec];
        mInMovieList = new UiMovieData[numRec];
        mNumMovies = 0;
        for (int i = 0; i < numRec; i++)
        {
            int iLevel = mvTbl.GetValue<int>(2, i);
            if (mBundleLoader.IsNotLocked(iLevel))
            {
                mInMovieList[mNumMovies] = new UiMovieData();
                mInMovieList[mNumMovies]._Name = mvTbl.GetValue<string>(0, i);
                _IconNameList[mNumMovies] = mvTbl.GetValue<string>(1, i);
                mNumMovies++;
            }
        }
        Debug.Log("Total " + mNumMovies + "found.");
        // Reset before any icon is requested, because SetIconTexture counts against it.
        mNumIconLoaded = 0;
        // time to load them
        for (int i = 0; i < mNumMovies; i++)
        {
            mBundleLoader.LoadIcon(_IconNameList[i]);
        }
        // OK - Ui is all loaded - kill load screen
        RsResourceManager.DestroyLoadScreen();
       // need to start the tutorial
        TutorialManager.StartTutorial(_TutorialTextAsset, "tnMovieHouseFirstTime", true, 12u, null);
    }

    public override void Initialize()
    {
        // Loading message
        UiItem loadItem = AddItem(UiCursorManager.pCursorManager.DuplicateItem("Loading"));
        loadItem.SetCenterReg(true);
        loadItem.SetPosition(396, 242);
        loadItem.SetVisibility(false);
        
        base.Initialize();
        // Keeps the toggle form of the play button so ProcessClicked can restore mPlayBtn after
        // clearing it.
        mPlayBtnBk = (UiToggleButton)mPlayBtn;
        mFakeStopBtn = (UiButton)FindItem("StopBtn");

        // Input and visibility stay off until OnMovieTableLoaded turns them back on.
        SetInteractive(false);
        mIdleMgr = (CoIdleManager)gameObject.GetComponent("CoIdleManager");

        SetVisibility(false);

        mBundleLoader = new MovieHouseBundleLoader();
        mBundleLoader._MainUI = this;
        mBundleLoader.SetLocked(true);  // turn off ability to check level since the DB is not loaded
        mBundleLoader.LoadMainTable("RS_MOVIES/tbMoviesMFA.xml", "tnMoviesMFA");
        
    }

    /// <summary>
    /// When canPlay is true, the button gets the play tooltip sound, goes up and the arrows follow
    /// the list; when false, it gets the stop sound, goes down and both arrows are disabled.
    /// </summary>
    public override void SetButtonState(bool canPlay)
    {
        if (mPlayBtnBk != null)
        {
            if (canPlay)
            {
                mPlayBtnBk.SetToolTipSound(_PlayRollOver);
            }
            else
            {
                mPlayBtnBk.SetToolTipSound(_StopRollOver);
            }
            mPlayBtnBk.SetDisabled(false);
            mPlayBtnBk.SetStateUp(canPlay);
        }
        if (canPlay)
        {
            UpdateArrowBtnState();
        }
        else
        {
            mPrevBtn.Disable();
            mNextBtn.Disable();
        }
    }
    
    #region UiCallBacks

    public override void ProcessClicked(UiItem item)
    {
        // mPlayBtn is null during the base call, so any play-button check there fails. It is
        // restored before the play-button test below.
        mPlayBtn = null;
        base.ProcessClicked(item);
        mPlayBtn = mPlayBtnBk;
        if (item.GetName() == "BackBtn")
        {
            StopMovie();

            TutorialManager.StopTutorials();
            SetVisibility(false);
            string lastLevel = RsResourceManager.pLastLevel;
            AvAvatar.pStartLocation = "PfMarker_MovieHouseExit";
            // A null or empty last level falls back to the neighborhood.
            if (lastLevel != null && lastLevel.Length > 0)
            {
                RsResourceManager.LoadLevel(lastLevel);
            }
            else
            {
                RsResourceManager.LoadLevel("Neighborhood");
            }
        }
        else if (item.GetName() == "HelpBtn")
        {
            mIdleMgr.OnIdlePlay();
        }
        else if (item == mPlayBtn )
        {
			mPlayBtn.SetToolTipSound( _StopRollOver );
			UiToggleButton tb = (UiToggleButton)mPlayBtn;
            // The toggle's state after the click decides the action: up stops the movie, down
            // plays the selected one.
            if (tb.IsUp())
            {
                StopMovie();
            }
            else
            {
                Play(mInMovieList[mSelectedIdx]._Name);
            }
        }
    }


    #endregion UiCallBacks

    public override void Update()
    {

        base.Update();

        if (WiiFrameUpdate.pWiiState == WiiState.GAME_MOVIE_PLAYING 
            || WiiFrameUpdate.pWiiState == WiiState.GAME_MOVIE_LOAD_PLAY)
        {
            WiiMoviePlayer.Stop();
        }

        if (mFakeStopBtn.IsFlashing())
        {
            mCheckFakeStop = true;
        }
        if (mCheckFakeStop && mFakeStopBtn.IsVisible() && mFakeStopBtn.IsFlashing() == false)
        {
            mFakeStopBtn.SetVisibility(false);
            mPlayBtn.SetVisibility(true);
        }

        // When the player reports it has stopped while the flag is still set, StopMovie does the
        // cleanup.
        if (mbMoviePlaying && !WiiMoviePlayer.IsPlaying())
        {
            StopMovie();
        }
    }

    public override void Play(string mvName)
    {
        mIdleMgr.StopIdles();
        
        Debug.Log("movieName: " + mvName);
        string playURL = "movies/MovieHouse/" + mvName;
        WiiMoviePlayer.Prepare(playURL, false, 0);

        // The playback rectangle depends on whether the screen is exactly 608 pixels wide.
        if (Screen.width == 608) WiiMoviePlayer.Play(126, 47, 382, 274);
        else WiiMoviePlayer.Play(174, 47, 287, 274);
		mbMoviePlaying = true;
        UiPauseMenu.pDisablePause = true;
        // Quest data is saved only when the WatchMovie check returns a task.
        Task qTask = TaskManager.CheckForTaskCompletion("WatchMovie", mvName);
		if (qTask!=null)
		{
			TaskManager.pInstance.SaveQuestData();
		}
    }

    /// <summary>
    /// To stop the current movie from playing
    /// </summary>
    public void StopMovie()
    {
		mbMoviePlaying = false;
        UiPauseMenu.pDisablePause = false;
        WiiMoviePlayer.Stop();
        SetButtonState(true);
        mIdleMgr.StartIdles();
    }

    #region MovieEvent
    /// <summary>
    /// Both EndMovie and Stopped restart idles after the base handling.
    /// </summary>
    public override void OnMovieEvent(UiItem item, UiMovieEventType eventType)
    {
        base.OnMovieEvent(item, eventType);
        switch (eventType)
        {
            case UiMovieEventType.EndMovie:
            case UiMovieEventType.Stopped:
                mIdleMgr.StartIdles();
                break;
        }
    }

	#endregion MovieEvent

}
