/*
 * Runs one persistent full-screen loading overlay as a phase machine. Awake registers the first
 * instance, keeps it across level loads and hides it. Create shows it, resets its timers and sets
 * the start phase and alphas. Each Update advances mCurrentPhase by one enum step when the current
 * phase's condition is met, and OnGUI draws the fade texture every frame. The callback fires once,
 * with the level name, when the screen first reaches full cover. After that the overlay waits for
 * the real level and any additive levels and for FadeOutAndDestroy, then fades back in and
 * deactivates itself.
 */
using UnityEngine;

public class WiiLoadingScreen : MonoBehaviour
{
  /// <summary>
  /// Invoked at most once per Create, with the inLevel given there; the phase machine then waits
  /// for Application.loadedLevelName to change, so the handler is where the level load starts.
  /// </summary>
  public delegate void LoadEvent(string inLevel);
  /// <summary>
  /// Update moves forward with ++, so member order is the run order, and pTransitionPhaseComplete
  /// relies on it too. Only FADE_IN_AND_DESTROY jumps, back to INACTIVE.
  /// </summary>
  public enum Phase
  {
    INACTIVE,
    FADE_OUT,
    FADE_IN_TEXTURE,
    LOAD_GLOBAL_DATA,
    FADE_OUT_TEXTURE,
    WAIT_FOR_FADE_IN_AND_DESTROY,
    FADE_IN_AND_DESTROY
  }

  public Texture[] _ImageTextures;
  public Texture _FadeTexture;
  public float _FadeTime;
  public Texture2D _HomeMenuIcon;

  private static WiiLoadingScreen mInstance = null;

  private WiiLoadingScreen.Phase mCurrentPhase = WiiLoadingScreen.Phase.INACTIVE;
  private float mLastChangeTime = 0.0f;
  /// <summary>
  /// Zero marks a phase that has not started; every phase resets both times to zero as it exits, so
  /// the next phase runs its setup on its first frame.
  /// </summary>
  private float mStartTime = 0.0f;
  private float mEndTime = 0.0f;
  private LoadEvent mLoadCallback = null;
  /// <summary>
  /// Handshake flag: Update sets it and waits, and OnGUI clears it after stepping the image index,
  /// but only while mImageTexture is not -1 and _ChangeDelay is at least zero.
  /// </summary>
  private bool mChangeDisplay = false;
  private bool mMarkForFadeOut = false;
  private bool mLoadGlobalData = false;
  /// <summary>
  /// Count of extra levels still to load additively; filled from ProductConfig in Create and
  /// counted down in WAIT_FOR_FADE_IN_AND_DESTROY.
  /// </summary>
  private int mAdditiveLevelCount = 0;
  /// <summary>
  /// Tracks the platform loading-screen state so Update can call EnableLoadingMode every frame
  /// without repeating the platform call.
  /// </summary>
  private bool mLoadingModeActive = false;

  public Color _ImageColor = Color.white;
  public Color _FadeColor = Color.black;
  public float _ChangeDelay = -1.0f;

  private string mTransitionLevel = "LoadTransition";
  private string mLevelToLoad = "";
  private string mLoadingMessage = "";
  /// <summary>
  /// -1 means no image is chosen; otherwise an index into _ImageTextures.
  /// </summary>
  private int mImageTexture = -1;

  public static bool pActive
  {
    get { return mInstance != null && mInstance.gameObject.active; }
  }

  public static bool pTransitionPhaseComplete
  {
    // True only in FADE_OUT_TEXTURE, WAIT_FOR_FADE_IN_AND_DESTROY and FADE_IN_AND_DESTROY; false
    // while INACTIVE or when there is no instance.
    get { return mInstance != null && mInstance.mCurrentPhase > WiiLoadingScreen.Phase.LOAD_GLOBAL_DATA; }
  }

  public string pTransitionLevel
  {
    get { return mTransitionLevel; }
    set { mTransitionLevel = value; }
  }

  public bool pLoadGlobalData
  {
    get { return mLoadGlobalData; }
    set { mLoadGlobalData = value; }
  }

  private void Awake()
  {
    // A second copy logs, is not registered and is destroyed, so Create keeps using the first one.
    if(mInstance != null)
    {
      Debug.LogError("ERROR: There is more than one instance of the loading screen!!");
      Destroy(gameObject);
      return;
    }

    // Persisting keeps the overlay alive across the level loads it covers; starting inactive means
    // Update and OnGUI do nothing until Create turns it on.
    DontDestroyOnLoad(gameObject);
    gameObject.active = false;
    mInstance = this;
  }

  private void OnGUI()
  {
    GUI.depth = 1;
    GUI.skin = null;

    GUI.color = _FadeColor;
    Rect rFadeRect = new Rect(0, 0, Screen.width, Screen.height);
    GUI.DrawTexture(rFadeRect, _FadeTexture);

    // Steps to the next image with wrap-around: with 3 textures, index 2 goes to 0. This also
    // clears the handshake that Update waits on.
    if(mImageTexture != -1 && _ChangeDelay >= 0)
    {
      if(mCurrentPhase != Phase.FADE_IN_AND_DESTROY && mCurrentPhase != Phase.INACTIVE &&
        mChangeDisplay == true)
      {
        mChangeDisplay = false;
        ++mImageTexture;
        if(mImageTexture >= _ImageTextures.Length)
          mImageTexture = 0;
      }
    }
  }

  private void EnableLoadingMode()
  {
    if(mLoadingModeActive == true)
      return;

    mLoadingModeActive = true;
    Application.EnableLoadingScreen(Application.eLoadingType.NormalLoadingAndBlank);
  }

  private void DisableLoadingMode()
  {
    if(mLoadingModeActive == false)
      return;

    mLoadingModeActive = false;
    Application.EnableLoadingScreen(Application.eLoadingType.NoLoadingScreen);
  }

  private void Update()
  {
    Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ LOAD SCREEN - PHASE: " +
      mCurrentPhase.ToString() + ", START: " + mStartTime.ToString() + ", END: " +
      mEndTime.ToString() + ", TIME: " + Time.time.ToString());

    switch(mCurrentPhase)
    {
     case Phase.FADE_OUT:

      // First frame of the fade: fix the start and end times and ask for a save.
      if(mStartTime == 0)
      {
        mStartTime = Time.time;
        mEndTime = mStartTime + _FadeTime;
        WiiFrameUpdate.ForcedSaveRecord2();
      }

      // Alpha ramps from 0 to 1; with _FadeTime 2 and a start at 10, it is 0.5 at time 11.
      if(_FadeTime > 0 && Time.time < mEndTime)
      {
        float fLerp = Mathf.InverseLerp(mStartTime, mEndTime, Time.time);
        _FadeColor.a = Mathf.Lerp(0.0f, 1.0f, fLerp);
      }
      else if(WiiFrameUpdate.pLastSaveComplete == false)
      {
        Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ SAVING IN PROGRESS!!");
      }
      else
      {
        mStartTime = 0.0f;
        mEndTime = 0.0f;

        _FadeColor.a = 1.0f;
        mCurrentPhase++;

        // Nulling the callback after the call makes sure FADE_IN_TEXTURE cannot call it a second
        // time.
        if(mLoadCallback != null)
        {
          mLoadCallback(mLevelToLoad);
          mLoadCallback = null;
        }
      }

    break;
    case Phase.FADE_IN_TEXTURE:

      // Nothing happens until the transition level is the one that is loaded.
      if(Application.loadedLevelName == mTransitionLevel)
      {
        EnableLoadingMode();

        if(mStartTime == 0)
        {
          mLastChangeTime = Time.time;
          mStartTime = Time.time;
          mImageTexture = UnityEngine.Random.Range(0, _ImageTextures.Length);
          _ImageColor.a = 1.0f;
          mChangeDisplay = true;
        }

        if(mChangeDisplay == false)
        {
          mStartTime = 0.0f;
          mEndTime = 0.0f;

          _ImageColor.a = 1.0f;
          mCurrentPhase++;

          if(mLoadCallback != null)
          {
            mLoadCallback(mLevelToLoad);
            mLoadCallback = null;
          }
        }
      }
    break;
    case Phase.LOAD_GLOBAL_DATA:
      EnableLoadingMode();

      // These next-level names force the global load even if pLoadGlobalData was not set.
      if(WiiLoadTransition.mNextLevel == "Neighborhood" ||
        WiiLoadTransition.mNextLevel == "Town" ||
        WiiLoadTransition.mNextLevel == "Beach" ||
        WiiLoadTransition.mNextLevel == "Petland" ||
        WiiLoadTransition.mNextLevel == "Jungle")
      {
        mLoadGlobalData = true;
      }

      if(mLoadGlobalData == true)
      {
        // Takes two frames: the first calls AvAvatar.Init and the second advances and clears the
        // flag for the next use.
        if(mStartTime == 0)
        {
          mStartTime = Time.time;
          AvAvatar.Init();
        }
        else
        {
          mStartTime = 0.0f;
          mEndTime = 0.0f;

          mCurrentPhase++;
          mLoadGlobalData = false;
        }
      }
      else
      {
        mCurrentPhase++;
      }
    break;
    case Phase.FADE_OUT_TEXTURE:
      EnableLoadingMode();

      // Waits until the loaded level is no longer the transition level, meaning the target level
      // has loaded.
      if(Application.loadedLevelName != mTransitionLevel)
      {
        if(mStartTime == 0)
        {
          mLastChangeTime = Time.time;
          mStartTime = Time.time;
          mChangeDisplay = true;
        }

        if(mChangeDisplay == false)
        {
          mStartTime = 0.0f;
          mEndTime = 0.0f;

          mCurrentPhase++;
        }
      }
    break;
    case Phase.WAIT_FOR_FADE_IN_AND_DESTROY:
      EnableLoadingMode();

      // Loads one additive level per handshake, counting down: a count of 2 loads
      // pCurrentLevel_Ext2, then _Ext1.
      if(mAdditiveLevelCount > 0 && mChangeDisplay == false)
      {
        string lvlName = RsResourceManager.pCurrentLevel + "_Ext" + mAdditiveLevelCount.ToString();
        Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ LOADING ADDITIVE LEVEL: " + lvlName);
        Application.LoadLevelAdditive(lvlName);
        mAdditiveLevelCount--;
        mChangeDisplay = true;
      }
      else if(mMarkForFadeOut == true && mChangeDisplay == false)
      {
        mCurrentPhase++;
      }
    break;
    case Phase.FADE_IN_AND_DESTROY:
    DisableLoadingMode();
    
    if(mStartTime == 0)
    {
      mLastChangeTime = Time.time;
      mStartTime = Time.time;
      mEndTime = mStartTime + _FadeTime;

      _ImageColor.a = 0.0f;
    }

    // Alpha ramps from 1 back to 0 over _FadeTime; a zero _FadeTime finishes on the first frame.
    if(_FadeTime > 0 && Time.time < mEndTime)
    {
      float fLerp = Mathf.InverseLerp(mStartTime, mEndTime, Time.time);
      _FadeColor.a = Mathf.Lerp(1.0f, 0.0f, fLerp);
    }
    else
    {
      mStartTime = 0.0f;
      mEndTime = 0.0f;

      _FadeColor.a = 0.0f;

      mCurrentPhase = Phase.INACTIVE;
      // Deactivating lets Create run again and makes pActive false.
      gameObject.active = false;

      Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ LOAD SCREEN DESTROYED!!");

      // The pending name is cleared before LoadLevel so it is not loaded twice.
      if(RsResourceManager.pDelayedLevelToLoad != "")
      {
        string lvlName = RsResourceManager.pDelayedLevelToLoad;
        RsResourceManager.pDelayedLevelToLoad = "";
        RsResourceManager.LoadLevel(lvlName);
      }
    }

    break;
    }
  }

  public void FadeOutAndDestroy()
  {
    mMarkForFadeOut = true;
  }

  public static WiiLoadingScreen Create(string inLevel, LoadEvent inCallback,
   Phase inStartPhase)
  {
    return Create(inLevel, inCallback, inStartPhase, "LoadTransition");
  }

  /// <summary>
  /// Returns null, and changes nothing, if no instance has registered or one is already showing.
  /// </summary>
  public static WiiLoadingScreen Create(string inLevel, LoadEvent inCallback,
    Phase inStartPhase, string inTransitionLevel)
  {
    Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^ LOAD SCREEN CREATED!!");

    if(mInstance == null)
    {
      Debug.LogError("ERROR: Failed to find instance of WiiLoadingScreen script!");
      return null;
    }

    if(mInstance.gameObject.active == true)
    {
      Debug.LogError("ERROR: WiiLoadingScreen is already active!");
      return null;
    }

    mInstance.gameObject.active = true;
    mInstance.mStartTime = 0.0f;
    mInstance.mEndTime = 0.0f;
    mInstance.mImageTexture = -1;
    // Starting past FADE_IN_TEXTURE skips the phase that picks an image, so pick one here.
    if(inStartPhase > Phase.FADE_IN_TEXTURE)
      mInstance.mImageTexture = UnityEngine.Random.Range(0, mInstance._ImageTextures.Length);
    mInstance.mMarkForFadeOut = false;

    mInstance.mTransitionLevel = inTransitionLevel;
    mInstance.mLevelToLoad = inLevel;
    mInstance.mAdditiveLevelCount = ProductConfig.GetAdditiveLevelCount(inLevel);
    mInstance.mLoadCallback = inCallback;

    mInstance.mCurrentPhase = inStartPhase;
    // FADE_OUT starts transparent so it can fade to black; the later phases start fully covered.
    // LOAD_GLOBAL_DATA has no case and keeps the previous alphas.
    switch(inStartPhase)
    {
      case Phase.FADE_OUT: mInstance._FadeColor.a = 0.0f; break;
      case Phase.FADE_IN_TEXTURE: mInstance._FadeColor.a = 1.0f;
        mInstance._ImageColor.a = 0.0f; break;
      case Phase.FADE_OUT_TEXTURE: mInstance._FadeColor.a = 1.0f;
        mInstance._ImageColor.a = 1.0f; break;
      case Phase.WAIT_FOR_FADE_IN_AND_DESTROY: mInstance._FadeColor.a = 1.0f; break;
      case Phase.FADE_IN_AND_DESTROY: mInstance._FadeColor.a = 1.0f; break;
    }

    return mInstance;
  }
}
