/*
 * A persistent pause overlay toggled by the Plus button, or H in the editor. Pausing saves the
 * time scale, freezes time and audio, sets the Paused system flag, makes this interface exclusive
 * and disables world clickables. Resuming, from the button or the Resume item, restores each of
 * these from the saved values. Pause state is read from the Paused flag through pGamePaused, and
 * the flag is forced clear in scenes or states where pausing is not allowed. End Game also clears
 * the game mode and slot and resets the app to the game menu.
 */
using System;
using UnityEngine;

public class UiPauseMenu : UiInterface
{
    public Texture2D _BGMask;

    GameObject mGamePauseMenu;
    float mSavedTimeScale;
    // skin/music vol
    private float mGameVolume;
    private bool mShowSoundOptions;
    /// <summary>
    /// Static, so any code can suppress pausing; while it is true, Update and OnGUI keep the Paused
    /// flag cleared.
    /// </summary>
    static bool mDisablePause = false;

    /// <summary>
    /// Holds the clickable state from before pausing, so resuming restores it rather than forcing
    /// it on.
    /// </summary>
    static bool mSavedGlobalActive = true;

    public UiPauseMenu() {
    }
    
    public static bool pDisablePause
    {
        get { return mDisablePause; }
        set { mDisablePause = value; }
    }

    public static bool pGamePaused
    {
        get { return (WiiFrameUpdate.pWiiSystemFlags & WiiSystemFlags.Paused) != 0;  }
    }
    
    public override void Start()
    {
        base.Start();
        mShowSoundOptions = false;

        // Clears any stale Paused flag, because that flag lives on WiiFrameUpdate rather than on
        // this object.
        WiiFrameUpdate.pWiiSystemFlags &= ~WiiSystemFlags.Paused;

        // Initialize our ui
        mGamePauseMenu = GameObject.Find("PfUiPauseMenu");
    }

    public override void ProcessClicked(UiItem inItem)
    {
        if (!pGamePaused)
        {
            return;
        }

        base.ProcessClicked(inItem);

        if (!mShowSoundOptions)
        {
            GameObject audioControlObject = null;

            if (inItem.GetName() == "TxtResume")
            {
                Time.timeScale = mSavedTimeScale;
                AudioListener.pause = false;
                SnChannel.ResumeAll();

                WiiFrameUpdate.pWiiSystemFlags &= ~WiiSystemFlags.Paused;
                // Turn off exclusive here
                UiInterface.SetExclusive(null, _BGMask);
                ObClickable.pGlobalActive = mSavedGlobalActive;
                UiInterface.MarkInputProcessed();
                // Input.ResetInputAxes zeroes Unity's input state, so the press that resumed does
                // not carry over into the next frame's input.
                Input.ResetInputAxes();
            }
            else if (inItem.GetName() == "TxtSound")
            {
                this.enabled = false;
                audioControlObject = GameObject.Find("PfUiSoundBar");

                // The sound bar hands control back through mPrevScript when its back button is
                // pressed, and re-applies the exclusive mask only if this object's name is
                // PfUiPauseMenu.
                UiSoundBar.mPrevScript = this;
                UiSoundBar sound = (UiSoundBar)(audioControlObject.GetComponent(typeof(UiSoundBar)));
                UiInterface.MarkInputProcessed();
                sound.enabled = true;
            }
            else if (inItem.GetName() == "TxtSaveGame")
            {
                WiiFrameUpdate.ForcedSaveRecord3();
            }
            else if (inItem.GetName() == "TxtEndGame")
            {
                Time.timeScale = mSavedTimeScale;
                AudioListener.pause = false;
                SnChannel.ResumeAll();

                WiiFrameUpdate.pWiiSystemFlags &= ~WiiSystemFlags.Paused;
                // Turn off exclusive here
                UiInterface.SetExclusive(null, _BGMask);
                ObClickable.pGlobalActive = mSavedGlobalActive;
                UiInterface.MarkInputProcessed();
                Input.ResetInputAxes();

                WiiFrameUpdate.pGameMode = GameMode.NONE;
                WiiFrameUpdate.pSlotIndex = -1;

		        string[] textures = new string[] {
		        	"images/Cow201.tpl",
		        	"images/Cat201.tpl",
		        	"images/Bunny202.tpl",
		        	"images/Dog202.tpl",
		        	"images/Monkey202.tpl"
		        };

		        // Picks two consecutive loading textures with wraparound: for example id1 = 4
		        // gives id2 = 5, which wraps to 0.
		        int id1 = UnityEngine.Random.Range(0, textures.Length);
		        int id2 = id1 + 1;
		        if (id2 >= textures.Length)
		        	id2 = 0;

		        string[] loadingTextures = new string[2] { textures[id1], textures[id2] };
                // The loading images are placed 64 pixels left of and above the screen centre.
                RsResourceManager.AppReset("GameMenu", 333, new Vector2(Screen.width / 2 - 64, Screen.height / 2 - 64), loadingTextures);
            }
        }
    }
    
    public override void OnGUI()
    {
        // In these scenes the overlay never draws, and the Paused flag is kept clear.
        if (mDisablePause || Application.loadedLevelName == "LoadTransition" || Application.loadedLevelName == "Startup"
                || Application.loadedLevelName == "GameMenu")
        {
            WiiFrameUpdate.pWiiSystemFlags &= ~WiiSystemFlags.Paused;
            return;
        }

        if (!pGamePaused)
        {
            return;
        }

        base.OnGUI();
    }

    public override void Awake()
    {
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }


    public override void Update()
    {
        // Pausing is blocked during loading, in the listed scenes, and while build mode, a
        // billboard or a launched lesson is active. The flag is cleared on every such call, so a
        // pause cannot survive entering one of these states.
        if (mDisablePause || WiiLoadingScreen.pActive || Application.loadedLevelName == "LoadTransition" || Application.loadedLevelName == "Startup"
                || Application.loadedLevelName == "GameMenu" || Application.loadedLevelName == "KishaCanoe" ||
                    Application.loadedLevelName == "PetHouse" || Application.loadedLevelName == "PetGroom" || Application.loadedLevelName == "PetDiner" ||
                    Application.loadedLevelName == "ABCBook" || Application.loadedLevelName == "StStoryBook" || Application.loadedLevelName == "CJFishing"
                    || Application.loadedLevelName == "EleanorCatch" || Application.loadedLevelName == "GroceryStore"
                    || UiBuildMode.pBuildModeActive || ObBillboard.pBillboardActive || LhStatics.pLaunchedLesson)
        {
            WiiFrameUpdate.pWiiSystemFlags &= ~WiiSystemFlags.Paused;
            return;
        }

        // GetButtonUp fires once on release, so one press toggles between pausing and resuming.
        if (WiiMote.GetWiiRemoteValues(0).GetButtonUp(WiiButton.ButtonPlus) || ( Application.isEditor && Input.GetKeyUp("h")))
        {
            if(!pGamePaused)
            {
                // The time scale is saved before it is zeroed, so resuming restores whatever speed
                // was in use, not necessarily 1.
                mSavedTimeScale = Time.timeScale;
                Time.timeScale = 0;
                AudioListener.pause = true;
                SnChannel.PauseAll();

                WiiFrameUpdate.pWiiSystemFlags |= WiiSystemFlags.Paused;
                mGamePauseMenu.active = true;
                // Turn on exclusive here
                UiInterface.SetExclusive(this, _BGMask);
                mSavedGlobalActive = ObClickable.pGlobalActive;
                ObClickable.pGlobalActive = false;
            }
            else
            {
                Time.timeScale = mSavedTimeScale;
                AudioListener.pause = false;
                SnChannel.ResumeAll();

                WiiFrameUpdate.pWiiSystemFlags &= ~WiiSystemFlags.Paused;
                mShowSoundOptions = false;

                // Turn off exclusive here
                UiInterface.SetExclusive(null, _BGMask);
                ObClickable.pGlobalActive = mSavedGlobalActive;
                UiInterface.MarkInputProcessed();
                Input.ResetInputAxes();
            }

        }

        // Menu items are processed only while paused; otherwise base.Update is skipped.
        if(pGamePaused)
        {
            base.Update();
        }
    }
}
