/*
 * Runs a per-frame state machine for a Wii build of a Unity game, and owns the save data for three
 * slots. Each Update polls the remote, turns HOME, reset and power presses and periodic controller
 * checks into system flags and an error message, then moves a static WiiState through the
 * home-menu, reset, shutdown and error states. Start adds a WiiNVFileAccess component and creates
 * every slot file when the first one is missing. Static calls such as ForcedSaveRecord and
 * LoadUserDataBySlot only set flags, which Update turns into save and load coroutines once Start
 * has finished. While a message is set, OnGUI draws it in a centred window.
 */
using UnityEngine;
using System;
using System.Collections;

public class WiiFrameUpdate : MonoBehaviour
{
        /// <summary>
        /// Update starts a pending save only when Time.time is above mLastcheckTime plus this
        /// value. The ForcedSaveRecord methods set mLastcheckTime to minus this value so the check
        /// passes at once: with -120, Time.time 5 gives 5 &gt; 0.
        /// </summary>
        public static float _AutoSaveSeconds = 120.0f;
    /// <summary>
    /// Bits are ORed in by WiiFrameStateCheck, one per frame at most. Update clears HOME_BUTTON
    /// when it opens the home menu, or while a loading screen is active.
    /// </summary>
    private static WiiSystemFlags mSystemFlags = WiiSystemFlags.NONE;
    private static WiiMessage mWiiMessage = WiiMessage.NO_ERROR;
    /// <summary>
    /// Holds the first non-NO_ERROR message set through pWiiMessage until CheckForPrvMessage clears
    /// it, so SetSystemMessage can re-apply an earlier error instead of losing it to a later
    /// request.
    /// </summary>
    private static WiiMessage mPrvWiiMessage = WiiMessage.NO_ERROR;
    private static WiiState mWiiState = WiiState.STARTUP;

    public Texture2D[] _Icons;
    public ButtonImage[] _ButtonImages;
    /// <summary>
    /// Size in kilobytes: the shared buffer and each load both use 1024 * _BufferSize bytes, so a
    /// value of 64 gives 65536 bytes.
    /// </summary>
    public int _BufferSize;

    /// <summary>
    /// Taken from _WindowRect in Start, so OnGUI can put the height back after every GUI.Window
    /// call.
    /// </summary>
    private float mWindowHeight;

    public GUISkin _WiiErrorSkin;
    public WiiNVFileAccess _NVAccess;
    public int _WindowID;
    public Rect _WindowRect;
    public Texture2D _Banner;
    /// <summary>
    /// Incremented at the end of every Update; WiiCheckErrorState uses it to space out the drive
    /// and controller checks.
    /// </summary>
    private static uint mFrameCount;
    private static uint mFrameTrigger;

    /// <summary>
    /// Valid slot indexes are 1 to mSlotCount, and slot n is stored in the file "S" + n +
    /// "data.bin" under NVDirectory.home.
    /// </summary>
    private static int mSlotCount = 3;
    /// <summary>
    /// The default of -1 fails every 1..mSlotCount range check, so saves and loads do nothing until
    /// a slot is chosen.
    /// </summary>
    private static PersistInt mSlotIndex = new PersistInt("Fu_mSlotIndex", -1);
    public static int pSlotIndex
    {
        get
        {
            return (int)mSlotIndex;
        }

        set
        {
            mSlotIndex.pValue = value;
        }
    }

    /// <summary>
    /// Clears the remembered message only when it is the one now shown and the new message is
    /// NO_ERROR, meaning the remembered error itself is being cleared; in every other case it is
    /// kept.
    /// </summary>
    private void CheckForPrvMessage(WiiMessage wiiMsg)
    {
        if (mWiiMessage == mPrvWiiMessage)
        {
            if (wiiMsg == WiiMessage.NO_ERROR)
            {
                mPrvWiiMessage = WiiMessage.NO_ERROR;
                return;
            }
        }
    }

    /// <summary>
    /// When an earlier error is still remembered, that error and the state matching its range are
    /// applied instead of the requested pair. Example: remembered NAND_07 with current CONT_09, and
    /// a call with (READY, NO_ERROR): the remembered error is kept, so the result is NANDERROR and
    /// NAND_07.
    /// </summary>
    private void SetSystemMessage(WiiState wiiState, WiiMessage wiiMessage)
    {
        CheckForPrvMessage(wiiMessage);

        if (mPrvWiiMessage != WiiMessage.NO_ERROR)
        {
            WiiState setWiiState = WiiState.READY;
            // A remembered message in the NAND range gives NANDERROR, one in the CONT range gives
            // WIIMOTEERROR, and any other gives READY.
            if (mPrvWiiMessage >= WiiMessage.NAND_01 && mPrvWiiMessage <= WiiMessage.NAND_07)
            {
                setWiiState = WiiState.NANDERROR;
            }
            else if (mPrvWiiMessage >= WiiMessage.CONT_01 && mPrvWiiMessage <= WiiMessage.CONT_10)
            {
                setWiiState = WiiState.WIIMOTEERROR;
            }

            pWiiState = setWiiState;
            pWiiMessage = mPrvWiiMessage;
        }
        else
        {
            // The message is set before the state because pWiiState only accepts READY while
            // mWiiMessage is NO_ERROR.
            pWiiMessage = wiiMessage;
            pWiiState = wiiState;
        }
    }

    public static WiiMessage pWiiMessage
    {
        get
        {
            return mWiiMessage;
        }

        set
        {
            // Only the first error is recorded; later values overwrite the shown message but not
            // the remembered one.
            if (mPrvWiiMessage == WiiMessage.NO_ERROR)
            {
                mPrvWiiMessage = value;
            }

            mWiiMessage = value;
        }
    }

    public static bool pIsLoaded
    {
        get
        {
            return mIsLoaded;
        }
    }

    private static bool mStartComplete = false;
    public static bool pStartComplete
    {
        get
        {
            return mStartComplete;
        }
    }

    /// <summary>
    /// True when no save is running and none is waiting.
    /// </summary>
    public static bool pLastSaveComplete
    {
        get
        {
            return (!mIsSaving && !mToBeSaved);
        }
    }

    public static uint pFrameCount
    {
        get
        {
            return mFrameCount;
        }
    }

    public static uint pFrameTrigger
    {
        get
        {
            return mFrameTrigger;
        }

        set
        {
            mFrameTrigger = value;
        }
    }

    public static WiiState pWiiState
    {
        get
        {
            return mWiiState;
        }

        set
        {
            // READY is taken only while no message is set. With a message in the NAND or CONT
            // range, the state becomes the matching error state instead; with any other message
            // the state stays unchanged. All other values are stored directly.
            if (value == WiiState.READY)
            {
                if (mWiiMessage == WiiMessage.NO_ERROR)
                {
                    mWiiState = value;
                }
                else
                {
                    if (mWiiMessage >= WiiMessage.NAND_01 && mWiiMessage <= WiiMessage.NAND_07)
                    {
                        mWiiState = WiiState.NANDERROR;
                    }
                    else if (mWiiMessage >= WiiMessage.CONT_01 && mWiiMessage <= WiiMessage.CONT_10)
                    {
                        mWiiState = WiiState.WIIMOTEERROR;
                    }       
                }
            }
            else
            {
                mWiiState = value;
            }
        }
    }

    public static WiiSystemFlags pWiiSystemFlags
    {
        get
        {
            return mSystemFlags;
        }

        set
        {
            mSystemFlags = value;
        }
    }

    private static AlignedBuffer mBuffer = null;
    private static float mLastcheckTime = 0.0f;
    private static bool mToBeSaved = false;
    private static bool mToBeLoaded = false;
    private static bool mIsLoaded = false;
    private static bool mIsSaving = false;

    /// <summary>
    /// Stored through PersistInt as an int and cast to and from GameMode by the property.
    /// </summary>
    private static PersistInt mGameMode = new PersistInt("Fu_mGameMode", 0);
    public static GameMode pGameMode
    {
        get
        {
            return (GameMode)mGameMode.pValue;
        }

        set
        {
            mGameMode.pValue = (int)value;
        }
    }

    /// <summary>
    /// The user's master volume, read from WiiAX in Awake and when the home menu closes, and
    /// applied to SnChannel while the home menu is open.
    /// </summary>
    private static PersistFloat mOriginalUserVolume = new PersistFloat("Fu_mOriginalUserVolume", 1.0f); 
    public static float pOriginalUserVolume
    {
        get
        {
            return mOriginalUserVolume.pValue;
        }

        set
        {
            mOriginalUserVolume.pValue = value;
        }
    }

    /// <summary>
    /// The game's own volume, saved by EnterHomeState and put back by ExitHomeState.
    /// </summary>
    private static float mGameVolume = 0.0f;

    private void EnterHomeState()
    {
        // Any playing movie is stopped and the user's volume replaces the game's volume; the
        // ENDHOME state later calls ExitHomeState to reverse the swap.
        WiiMoviePlayer.Stop();
        mGameVolume = SnChannel.pGlobalVolume;
        SnChannel.pGlobalVolume = pOriginalUserVolume;
    }

    private void ExitHomeState()
    {
        pOriginalUserVolume = WiiAX.masterVolume;
        SnChannel.pGlobalVolume = mGameVolume;
    }
	
    private void Awake()
    {
        pOriginalUserVolume = WiiAX.masterVolume;
        // The object survives scene loads. Since the buffer is static, it is allocated only by the
        // first instance, and any later instance reuses it.
        DontDestroyOnLoad(gameObject);
        if (mBuffer == null)
        {
            mBuffer = new AlignedBuffer(1024 * _BufferSize, AlignedBuffer.Memory.Mem1, 32);
        }
    }

    IEnumerator Start()
    {
        mLastcheckTime = Time.time;
        // Frame counters and state are reset so a new start does not carry over the previous run's
        // error.
        mFrameCount = mFrameTrigger = 0;
        pWiiState = WiiState.STARTUP;
        pWiiMessage = WiiMessage.NO_ERROR;
        // Cleared directly because the pWiiMessage setter can only record a remembered message,
        // never drop one.
        mPrvWiiMessage = WiiMessage.NO_ERROR;

        mWindowHeight = _WindowRect.height;

        Debug.Log("WiiFrameUpdate Start()");
        // The NV access component is added here, so any inspector value for _NVAccess is replaced.
        _NVAccess = (WiiNVFileAccess)gameObject.AddComponent("WiiNVFileAccess");
        Debug.Log("WiiNVFileAccess Start()");

        _NVAccess._Banner = _Banner;
        _NVAccess._Icons = new Texture2D[_Icons.Length];
        int j;
        for (j = 0; j < _Icons.Length; ++j)
        {
            _NVAccess._Icons[j] = _Icons[j];
        }

        // Storage status is read before any file is checked.
        yield return StartCoroutine(_NVAccess.WiiGetNVStatus());

        mStartComplete = false;
        // Only the first slot file is checked; when it is missing, all slots are rewritten with
        // default data.
        yield return StartCoroutine(_NVAccess.CheckFile(NVDirectory.home + "/S1data.bin"));
        if (!_NVAccess.mFileCheck)
        {
            // Default save data is serialized into the shared buffer, and the same bytes are
            // written to every slot below.
            WsWebService.InitGameSaveData();
            byte[] wsByteData = WsWebService.SaveGameSaveData();
            mBuffer.CopyFrom(wsByteData, 0, 0, wsByteData.Length);

            // This check can set pWiiState to NANDERROR, which is read on the next line.
            yield return StartCoroutine(_NVAccess.NANDMemoryRequiredCheck(8, 4));

            if (pWiiState != WiiState.NANDERROR)
            {
                // Keeps HOME, RESET and SHUTDOWN waiting in Update until every slot file and the
                // banner are written.
                mIsSaving = true;
                for (int i = 1; i <= mSlotCount; i++)
                {
                    yield return StartCoroutine(_NVAccess.WiiSaveNVFile(NVDirectory.home + "/S" + i + "data.bin", mBuffer));
                }

                Debug.Log("create Banner to WiiNVFileAccess");
                yield return StartCoroutine(_NVAccess.WiiNVCreateBannerFile());

                mIsSaving = false;

                //for debug
                if (Application.isEditor && Debug.isDebugBuild)
                {
                    pSlotIndex = 1;
                }
                
                mStartComplete = true;

                Debug.Log("-=-=-=-=-=-=-=-=-=-=-=-=-=-= WiiFrameUpdate -- Start Finished with new data!!!");
            }
            else
            {
                // Update never starts saves or loads while this is false, so requests stay queued.
                mStartComplete = false;
                Debug.Log("-=-=-=-=-=-=-=-=-=-=-=-=-=-= WiiFrameUpdate -- Start can not create new data!!!");
            }
        }
        else
        {
            // Only editor debug builds pick slot 1 and load it; otherwise loading waits for
            // LoadUserDataBySlot. The coroutine is not awaited, so mStartComplete turns true
            // before the load ends.
            if (Application.isEditor && Debug.isDebugBuild)
            {
                pSlotIndex = 1;

                Debug.Log("load data file from WiiNVFileAccess");
                StartCoroutine(LoadWiiUserData());
            }

            mStartComplete = true;

            Debug.Log("-=-=-=-=-=-=-=-=-=-=-=-=-=-= WiiFrameUpdate -- Start Finished with existing data!!!");
        }
    }

    void Update()
    {
        if (mToBeSaved)
        {
            // Example with _AutoSaveSeconds 120: a save last checked at 30 runs on the first frame
            // after Time.time passes 150.
            if (Time.time > mLastcheckTime + _AutoSaveSeconds)
            {
                if (mStartComplete)
                {
                    Debug.Log("Time.time: " + Time.time.ToString() + ", mLastcheckTime: " + mLastcheckTime.ToString() + ", _AutoSaveSeconds: " + _AutoSaveSeconds.ToString());
                    mLastcheckTime = Time.time;
                    // The flag is cleared before the coroutine starts, so a request made during
                    // the save queues another one.
                    mToBeSaved = false;
                    StartCoroutine(SaveWiiUserData());
                }
            }
        }

        if (mToBeLoaded)
        {
            if (mStartComplete)
            {
                mToBeLoaded = false;
                StartCoroutine(LoadWiiUserData());
            }
        }

        // Input is polled first, so the button and error checks below see this frame's remote
        // state.
        WiiMote.GetWiiRemoteInput();
        WiiRemote wiiControler1 = WiiMote.GetWiiRemoteValues(0);

        WiiFrameStateCheck();

        switch (pWiiState)
        {
            case WiiState.READY:
                if (((mSystemFlags & WiiSystemFlags.HOME_BUTTON) != 0))
                {
                    // A HOME press during a loading screen is dropped rather than kept for later.
                    if (WiiLoadingScreen.pActive)
                    {
                        mSystemFlags &= ~WiiSystemFlags.HOME_BUTTON;
                    }
                    else
                    {
                        EnterHomeState();
                        pWiiState = WiiState.HOME;
                        Debug.Log("hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb SETUP HOME MENU STATE");
                        // Leaving here skips the reset and power checks for this frame; in READY,
                        // reset takes priority over power.
                        break;
                    }
                }
                if ((mSystemFlags & WiiSystemFlags.RESET_BUTTON) != 0)
                {
                    pWiiState = WiiState.RESET;
                }
                else if ((mSystemFlags & WiiSystemFlags.POWER_BUTTON) != 0)
                {
                    pWiiState = WiiState.SHUTDOWN;
                }
                break;

            case WiiState.HOME:
                // The home menu is not shown while a save is running; the state stays HOME until
                // the save ends.
                if (!mIsSaving)
                {
                    Debug.Log("hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb SHOW HOME MENU");
                    WiiHomeMenu.Show();
                    mSystemFlags &= ~WiiSystemFlags.HOME_BUTTON;
                    // ENDHOME runs on the next frame, restores the game volume and returns to
                    // READY.
                    pWiiState = WiiState.ENDHOME;
                }
                break;

            case WiiState.ENDHOME:
                Debug.Log("hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb END HOME MENU STATE");
                ExitHomeState();
                pWiiState = WiiState.READY;
                break;

            case WiiState.RESET:
                // Reset and shutdown also wait for a running save. Afterwards the state becomes
                // WAIT, which does nothing on later frames.
                if (!mIsSaving)
                {
                    WiiMote.StopWiiContollersFunctions();

                    WiiPersistentTypes.ClearAll();
                    WiiOS.Restart(0);
                    pWiiState = WiiState.WAIT;
                }
                break;

            case WiiState.SHUTDOWN:
                if (!mIsSaving)
                {
                    WiiMote.StopWiiContollersFunctions();

                    WiiOS.ShutdownSystem();
                    pWiiState = WiiState.WAIT;
                }
                break;

            case WiiState.STARTUP:
                // STARTUP lasts one frame: it reads controller status and then asks for READY,
                // which the setter accepts only when no message is set.
                WiiMote.GetWiiContollersStatus();
                pWiiState = WiiState.READY;
                break;

            case WiiState.WAIT:
                break;

            case WiiState.DVDERROR:
                break;

            case WiiState.FATALERROR:
                break;

            case WiiState.WIIMOTEERROR:
                // Remote 0 reporting no error clears the message unless a different earlier error
                // is remembered. Buttons are then handled as in READY, but without the
                // loading-screen check.
                if (wiiControler1.error == WiiErrorStatus.None)
                {
                    SetSystemMessage(WiiState.READY, WiiMessage.NO_ERROR);
                }

                if ((mSystemFlags & WiiSystemFlags.HOME_BUTTON) != 0)
                {
                    EnterHomeState();
                    pWiiState = WiiState.HOME;
                    Debug.Log("hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb SETUP HOME MENU STATE");
                }
                else if ((mSystemFlags & WiiSystemFlags.RESET_BUTTON) != 0)
                {
                    pWiiState = WiiState.RESET;
                }
                else if ((mSystemFlags & WiiSystemFlags.POWER_BUTTON) != 0)
                {
                    pWiiState = WiiState.SHUTDOWN;
                }
                break;

            case WiiState.NANDERROR:
                if ((mSystemFlags & WiiSystemFlags.HOME_BUTTON) != 0)
                {
                    EnterHomeState();

                    pWiiState = WiiState.HOME;
                    Debug.Log("hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb=hb SETUP HOME MENU STATE");
                }
                else if ((mSystemFlags & WiiSystemFlags.RESET_BUTTON) != 0)
                {
                    Debug.LogWarning(" =============================== System FLAG WiiState.RESET ==========================");
                    pWiiState = WiiState.RESET;
                }
                else if ((mSystemFlags & WiiSystemFlags.POWER_BUTTON) != 0)
                {
                    Debug.LogWarning(" =============================== System FLAG WiiState.SHUTDOWN ==========================");
                    pWiiState = WiiState.SHUTDOWN;
                }
                else 
                {
                    // The buttons are those the messages name (HOME opens the HOME menu above): for
                    // NAND_02/03 A goes to the Data Management screen; for NAND_07 A (or the 'd' key
                    // in the editor) deletes the bad data by forcing a save of the current data over
                    // the slot, and B returns to the system menu.
                    if (mWiiMessage == WiiMessage.NAND_02 || mWiiMessage == WiiMessage.NAND_03)
                    {
                        if (wiiControler1.GetButtonUp(WiiButton.A))
                        {
                            WiiOS.ReturnToDataManager();
                        }
                    }
                    else if (mWiiMessage == WiiMessage.NAND_07)
                    {
                        if ((wiiControler1.GetButtonUp(WiiButton.A) || (Application.isEditor && Input.GetKey("d"))))
                        {
                            // The save it queues calls SetSystemMessage(READY, NO_ERROR), which
                            // clears NAND_07 when that is the remembered error; the save still
                            // needs mStartComplete and a valid slot.
                            ForcedSaveRecord3();
                        }
                        else if (wiiControler1.GetButtonUp(WiiButton.B))
                        {
                            WiiOS.ReturnToMenu();
                        }
                    }
                }
                break;
        }
        // uint arithmetic is unchecked by default, so the count wraps to 0 after 4294967295.
        mFrameCount++;
    }

    private bool WiiFrameStateCheck()
    {
        // Checks run in priority order HOME, reset, power, then errors, so at most one button flag
        // is set per frame and errors are checked only on frames without a button press.
        if (WiiMote.WiiRemoteCheckForHomeButton())
        {
            mSystemFlags |= WiiSystemFlags.HOME_BUTTON;
            return true;
        }
        else if (WiiOS.resetButtonState)
        {
            mSystemFlags |= WiiSystemFlags.RESET_BUTTON;
            return true;
        }
        else if (WiiOS.powerButtonState)
        {
            mSystemFlags |= WiiSystemFlags.POWER_BUTTON;
            return true;
        }
        else
        {
            if (WiiCheckErrorState() != 0)
            {
                return true;
            }
        }
        return false;
    }

    private uint WiiCheckErrorState()
    {
        // Drive state is checked on frames 0, 7, 14 and so on, and only logged here. Controller
        // status is checked on every 15th frame.
        if ((mFrameCount % 7) == 0)
        {
            //check DVD drive
            if (WiiDrive.state == WiiDrive.State.FatalError)
            {
                Debug.LogError("WiiMessage.DISC_04, WiiDrive.State.FatalError");
            }
            else if (WiiDrive.state == WiiDrive.State.WrongDisk)
            {
                Debug.LogError("WiiMessage.DISC_02, WiiDrive.State.WrongDisk");
            }
            else if (WiiDrive.state == WiiDrive.State.NoDisk)
            {
                Debug.LogError("WiiMessage.DISC_01, WiiDrive.State.NoDisk");
            }
            else if (WiiDrive.state == WiiDrive.State.Retry)
            {
                Debug.LogError("WiiMessage.DISC_03, WiiDrive.State.Retry");
            }
        }

        if ((mFrameCount % 15) == 0)
        {
            uint cStatus = WiiMote.GetWiiContollersStatus();
            if (cStatus != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    // check each controller
                    long controllerCode = (((cStatus & (0xff << (i * 8)))) >> i * 8);
                    switch (controllerCode)
                    {
                        case 1:
                            {
                                // The fields are written directly, bypassing the property setters,
                                // so mPrvWiiMessage does not record these messages.
                                mWiiMessage = WiiMessage.CONT_09;
                                mWiiState = WiiState.WIIMOTEERROR;
                                break;
                            }
                        case 2:
                            {
                                mWiiMessage = WiiMessage.CONT_09;
                                mWiiState = WiiState.WIIMOTEERROR;
                                break;
                            }
                        case 3:
                            {
                                mWiiMessage = WiiMessage.CONT_10;
                                mWiiState = WiiState.WIIMOTEERROR;
                                break;
                            }
                        case 4:
                            {
                                mWiiMessage = WiiMessage.CONT_10;
                                mWiiState = WiiState.WIIMOTEERROR;
                                break;
                            }
                        case 5:
                            {
                                mWiiMessage = WiiMessage.CONT_05;
                                mWiiState = WiiState.WIIMOTEERROR;
                                break;
                            }
                    }
                }
            }
            // Controllers 1 to 3 that report no error are passed to WiiInput.Disconnect;
            // controller 0 is not touched.
            for (uint i = 1; i < 4; i++)
            {
                if (WiiInput.GetControllerState(i).error == WiiErrorStatus.None)
                {
                    WiiInput.Disconnect(i);
                }
            }
        }
        // The result is 0 on every path, so WiiFrameStateCheck never returns true from this
        // branch.
        return 0;
    }

    void OnGUI()
    {
        if (pWiiMessage != WiiMessage.NO_ERROR)
        {
            GUI.skin = _WiiErrorSkin;
            GUI.backgroundColor = new Color(1.0f, 1.0f, 1.0f, 0.85f);
            // GUI.Window returns a moved rectangle, so the height is restored and the window
            // recentred each frame. With a 640-pixel screen and a 400-pixel window, x = 320 - 200
            // = 120.
            _WindowRect = GUI.Window(_WindowID, _WindowRect, OnGUIinfo, "");
            _WindowRect.height = mWindowHeight;
            _WindowRect.x = Screen.width / 2 - (_WindowRect.width / 2);
            GUI.backgroundColor = Color.white;
        }
    }

    private Texture2D GetButtonTexture(string inCode)
    {
        Texture2D tempTex = null;
        // Linear search that returns the first image whose name matches; null is logged and
        // returned when none matches.
        for (int i = 0; i < _ButtonImages.Length; ++i)
        {
            if (_ButtonImages[i]._ButtonName == inCode)
            {
                tempTex = _ButtonImages[i]._ButtonTexture;
                break;
            }
        }

        if (tempTex == null)
        {
            Debug.LogError("xXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxX for code " + inCode + " texture Not Found xXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxXxX");
        }

        return tempTex;
    }

    //This is the actual window
    void OnGUIinfo(int inWindowID)
    {
        // WiiDisplayStringIndex gives each message's first line in WiiDisplayMessages, and
        // WiiDisplayStringLines gives its line count; lines starting with '*' are skipped. Each
        // shown line raises the text block by 10 and lowers the icon row by 8, except for NAND_07,
        // where the icon row instead drops by the height of the text in front of each icon.
        float labelXPos = 20;
        float labelYPos = 70;
        float labelYSkip = 50;
        string labelText = "";

        for (int i = 0; i < WiiMessages.WiiDisplayStringLines[(int)pWiiMessage]; i++)
        {
            if (WiiMessages.WiiDisplayMessages[WiiMessages.WiiDisplayStringIndex[(int)pWiiMessage] + i][0] == '*')
            {
                continue;
            }

            labelYPos -= 10;
            if (pWiiMessage != WiiMessage.NAND_07)
            {
                labelYSkip += 8;
            }

            string displayText = WiiMessages.WiiDisplayMessages[WiiMessages.WiiDisplayStringIndex[(int)pWiiMessage] + i];
            int chkIcon;
            // Codes are handled from the last to the first. For "Press {A} now", the brace is at
            // 6, "Press " is measured for the icon's x, the letter after the brace picks the
            // texture, and every "{A}" is replaced by five spaces.
            while ((chkIcon = displayText.LastIndexOf("{")) >= 0)
            {
                string labelSubText = displayText.Substring(0, chkIcon);

                Vector2 size = GUI.skin.GetStyle("Label").CalcSize(new GUIContent(labelSubText));

                if (pWiiMessage == WiiMessage.NAND_07)
                {
                    float addY = GUI.skin.GetStyle("Label").CalcSize(new GUIContent(labelSubText)).y;
                    labelYSkip += addY;
                }

                labelSubText = displayText.Substring(chkIcon + 1, 1);

                Rect buttonPos = new Rect(((size.x) + 24), labelYSkip, 25, 25);
                GUI.Label(buttonPos, GetButtonTexture(labelSubText));
                
                string removeText = displayText.Substring(chkIcon, 3);
                displayText = displayText.Replace(removeText, "     ");
            }

            labelText += displayText;
            labelText += "\n";
        }

        GUIContent content = new GUIContent(labelText);
        // The rectangle is requested only to get a height for the text at the window's width; its
        // position is then overridden.
        Rect rect = GUILayoutUtility.GetRect(content, new GUIStyle(), GUILayout.Width(_WindowRect.width));
        rect.x = labelXPos;
        rect.y = labelYPos;
        GUI.Label(rect, labelText);
    }

    public static void ForcedSaveRecord()
    {
        // In the editor, or while a loading screen is active, the timer is rewound so the save
        // runs on the next Update; otherwise it waits out the auto-save interval. pIsLoaded reads
        // false until the next load completes.
        if (Application.isEditor)
        {
            mLastcheckTime = -_AutoSaveSeconds;
        }

        mToBeSaved = true;
        mIsLoaded = false;
        if (WiiLoadingScreen.pActive)
        {
            ForcedSaveRecord2();
        }
    }

    public static void ForcedSaveRecord2()
    {
        // Only the timer is rewound, so a save follows only if one is already pending.
        mLastcheckTime = -_AutoSaveSeconds;
    }

    public static void ForcedSaveRecord3()
    {
        mLastcheckTime = -_AutoSaveSeconds;
        mToBeSaved = true;
    }


    public static void LoadUserDataBySlot(int slotIndex)
    {
        LoadUserDataBySlot(slotIndex, false);
    }

    public static void LoadUserDataBySlot(int slotIndex, bool forceLoad)
    {
        // An index outside 1..mSlotCount is ignored. Asking for the current slot without forceLoad
        // only marks it loaded: with slot 2 current, (2) sets mIsLoaded and nothing more, while
        // (2, true) queues a read.
        if (slotIndex > 0 && slotIndex <= mSlotCount)
        {
            if (forceLoad || slotIndex != pSlotIndex)
            {
                mToBeLoaded = true;
                mIsLoaded = false;
                pSlotIndex = slotIndex;
            }
            else
            {
                mIsLoaded = true;
            }
        }
    }

    private IEnumerator SaveWiiUserData()
    {
        if (pSlotIndex > 0 && pSlotIndex <= mSlotCount)
        {
            // Update has already cleared mToBeSaved, so a request that arrives while a save is
            // running is dropped.
            if (mIsSaving)
            {
                yield break;
            }

            mIsSaving = true;
            // Clears the current error unless a different earlier error is remembered.
            SetSystemMessage(WiiState.READY, WiiMessage.NO_ERROR);

            Debug.Log("SaveWiiUserData");
            byte[] wsByteData = WsWebService.SaveGameSaveData();
            mBuffer.CopyFrom(wsByteData, 0, 0, wsByteData.Length);

            Debug.Log("WiiSaveNVFile");
            // Only the current slot is written, from the shared buffer filled just above.
            yield return StartCoroutine(_NVAccess.WiiSaveNVFileOnly(NVDirectory.home + "/S" + pSlotIndex + "data.bin", mBuffer));
            mIsSaving = false;
        }
    }

    private IEnumerator LoadWiiUserData()
    {
        if (pSlotIndex > 0 && pSlotIndex <= mSlotCount)
        {
            Debug.Log("LoadWiiUserData");

            yield return StartCoroutine(_NVAccess.CheckFile(NVDirectory.home + "/S" + pSlotIndex + "data.bin"));
            if (_NVAccess.mFileCheck)
            {
                yield return StartCoroutine(_NVAccess.WiiLoadNVFile(NVDirectory.home + "/S" + pSlotIndex + "data.bin"));

                byte[] wsByteData = new byte[1024 * _BufferSize];
                // The loaded bytes are copied into a new array the size of the full buffer before
                // they are parsed.
                _NVAccess._Buffer.CopyTo(wsByteData, 0, 1024 * _BufferSize);

                bool checkResult = WsWebService.LoadGameSaveData(wsByteData);

                if (!checkResult)
                {
                    Debug.Log("User data loading error! Prompt for reset user data file.");
                    // Data that fails to parse raises NAND_07, whose screen lets A overwrite the
                    // slot through ForcedSaveRecord3.
                    SetSystemMessage(WiiState.NANDERROR, WiiMessage.NAND_07);
                }
            }
            else
            {
                Debug.Log("User data not found/corrupt error! Prompt for reset user data file.");
                // A missing slot file is rewritten with default data and still reported as
                // NAND_07.
                WsWebService.InitGameSaveData();
                byte[] wsByteData = WsWebService.SaveGameSaveData();
                mBuffer.CopyFrom(wsByteData, 0, 0, wsByteData.Length);

                yield return StartCoroutine(_NVAccess.WiiSaveNVFile(NVDirectory.home + "/S" + pSlotIndex + "data.bin", mBuffer));
                SetSystemMessage(WiiState.NANDERROR, WiiMessage.NAND_07);
            }

            // Set after every load of a valid slot, including the error paths, so pIsLoaded only
            // means the attempt has finished.
            mIsLoaded = true;
        }
    }
}
