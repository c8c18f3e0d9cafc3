using UnityEngine;

/// <summary>
/// Auto-generated user interface class for GM UI.
/// </summary>
public class UiStartup : UiInterface
{
    public float _SplashTime;
    
    private float mCurrentTime = 0;
    
    private bool mbBeforeMoviePlaying = true;
    private bool mbMoviePlaying = false;
    private bool mbTimerActive = false;
    
    private void Start()
    {
        base.Start();
        mbBeforeMoviePlaying = true;
    }
    
    private void PlayIntroMovie()
    {
        mCurrentTime = _SplashTime;
        
        Debug.Log("Intro movie started");
        mbMoviePlaying = true;

        string path = "movies/Intro/logo.thp";
        
        WiiMoviePlayer.Prepare(path, false, 0);
        // Plays full-screen at 640x456; the splash timer begins only after the movie ends.
        WiiMoviePlayer.Play(0, 0, 640, 456);
    }
    
    public override void Update()
    {
        // check for restart or reset to wii menu
        if(WiiFrameUpdate.pWiiState == WiiState.ResetToMenu || WiiFrameUpdate.pWiiState == WiiState.Restart)
        {
            WiiMoviePlayer.Stop();
        }
        
        // check if init is done and intro movie needs to start
        if(WiiFrameUpdate.pStartComplete && mbBeforeMoviePlaying)
        {
            // The intro is held back while a reset to the menu is pending, and the flag stays set
            // until that passes.
            if(WiiFrameUpdate.pWiiState != WiiState.ResetToMenu)
            {
                mbBeforeMoviePlaying = false;
                PlayIntroMovie();
            }
        }
        
        // update activity
        if(mbMoviePlaying)
        {
            if(!WiiMoviePlayer.IsPlaying())
            {
                Debug.Log("Intro movie ended");
                StopIntroMovie();
            }
        }
        
        if(mbTimerActive)
        {
            mCurrentTime -= Time.deltaTime;
            
            if(mCurrentTime < 0)
            {
                if(ProductStartup.pIsReady)
                {
                    mbTimerActive = false;
                    LoadFirstScene();
                }
            }
        }
        
        base.Update();
    }
    
    public override void ProcessClicked(UiItem item)
    {
        // Clicks are ignored during the movie and before the timer starts, so a click cannot skip
        // loading.
        if(mbMoviePlaying || !mbTimerActive)
        {
            return;
        }
        
        if(ProductStartup.pIsReady)
        {
            LoadFirstScene();
        }
        
        base.ProcessClicked(item);
    }
    
    public void StopIntroMovie()
    {
        mbMoviePlaying = false;
        if(WiiFrameUpdate.pWiiState != WiiState.ResetToMenu) //if ResetToMenu, invalid timer active to stop load commands from happening
        {
            // The timer counts down from _SplashTime; the scene loads once it passes zero and
            // ProductStartup is ready.
            mbTimerActive = true; // give product setup time to push tutorial titles before switching scenes
        }

        WiiMoviePlayer.Stop();
    }

    private void LoadFirstScene()
    {
        // go to the menus
        RsResourceManager.LoadLevel("GameMenu");
    }
}
