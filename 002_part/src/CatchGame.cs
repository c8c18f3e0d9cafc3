using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Runs the catching or fishing mini-game. It loads the level settings and then the resource
/// bundle, spawns correct and incorrect hoverflies or fish on splines, plays voice prompts, and
/// offers a replay after _AudioRight ends.
/// </summary>
public class CatchGame : MonoBehaviour
{
    public CatchGameType _Type;             // catching or fishing, easier solution then deriving

    public UiInterface _ObjUiInterface;     // user interface object
    public string _TableName;               // configuration database for this type
    public string _AudioYes = "";
    public string _AudioNo = "";

    // camera
    public GameObject _Camera;              // camera overlooking scene
    public Transform _ExitMarker;           // where to exit to on check-out
    public int _GameCount = 1;              // overall play times
    public string _LoadLevel = "";          // level to load on exit, if blank no auto load
    public string _StartMarker = "";        // where to start avatar

    // game progress
    public int _FlyCnt = 0;                 // number of hoverflies on/in play
    // ui
    public string _Interface = "";          // user interface prefab name
    public string _Cursor = "";             // user interface cursor

    // audio
    public string _AudioIntro = "";         // gameplay instructions
    public string _AudioRight = "";
    public string _AudioWrong = "";
    public string _AudioCorrect = "";
    public string _AudioHelp = "";          // add hoverflies
    public string _SoundAppear = "";        // SFX - hoverfies appear
    public string _SoundRight = "";
    public string _SoundWrong = "";

    //replay
    public string _AudioPlayAgain;
    public string _InterfaceGenericDB;
    public string _ClassGenericDB;
    //common
    public RsBundle mBundle;

    // effect
    public GameObject _Sparks;

    // StarSign Module Level
    public int _MaxLevel = 1;
    public bool _Disabled = false;
    public string _BackgroundMusic;
    public string _StarSignModuleName;
    private StarSign Pf_StarSign;

    private Transform mSplObject;  // spline overlaying

    // instantiated objects
    private GameObject mUi = null;          // user interface object
    private GameObject mUiRestart = null;

    private UtCaLevelInfo mUtCaLevelInfo;   // level configuration from reader
    private string mBundleName;             // name of the resource bundle to load
    private bool mFirstTime = true;         // if true then configure first time
    private bool mAudio = true;             // if true then play audio
    private int mLevel = 1;                 // current game level indicator
    private GameObject mGroup;              // group of hoverflies or fish for this level

    private ArrayList mFishList = new ArrayList();  // list of randomized fish
    private ArrayList mFlyList = new ArrayList();

    private bool mPlaySFX = true;

    private bool mbIsSpeakerOn;

    private Color mSavedAmbientColor = Color.white;  //Return back to the original color when exit

    void Start()
    {

        //Changing the ambient to white
        Debug.Log("Ambient = " + RenderSettings.ambientLight);
        // Saved here so OnExit can restore the scene's ambient light.
        mSavedAmbientColor = RenderSettings.ambientLight;
        // All three channels take the saved red value, so (0.4, 0.2, 0.1) becomes (0.4, 0.4, 0.4).
        Color col = new Color(mSavedAmbientColor.r, mSavedAmbientColor.r, mSavedAmbientColor.r, 1f);
        RenderSettings.ambientLight = col;

        // Update waits for this level info to report pIsLoaded before the bundle is requested.
        mUtCaLevelInfo = new UtCaLevelInfo(_Type, mLevel, _TableName);
        mAudio = true;

        // mCatchGame is the object every prompt and sound effect plays on. PlaySoundFiles plays
        // nothing while it is null.
        if (_Type == CatchGameType.CATCHING)
        {
            mCatchGame = GameObject.Find("CatchingGame");

            GameObject.Find("PfStarSign_EleanorCatch");
            SceneData.Init("EleanorCatch");
        }
        else
        {
            mCatchGame = GameObject.Find("FishingGame");

            GameObject.Find("PfStarSign_FishingHut");
            SceneData.Init("CJFishing");
        }
        //get _GameCount from SceneData
        _GameCount = SceneData.GetGoldStars(_StarSignModuleName);
    }
    /// <summary>
    /// Seconds since the last fish jump, reset every 2 seconds.
    /// </summary>
    float timer = 0f;

    void Update()
    {
        if (_Type == CatchGameType.FISHING)
        {
            // In fishing mode one fish is told to jump every 2 seconds, in mFishList order, until
            // all have jumped.
            timer += Time.deltaTime;
            if (timer >= 2f)
            {
                timer = 0f;
                JumpFish();
            }
        }

        // One-time setup on the first frame after the level info has loaded. mFirstTime is cleared
        // first so the bundle load is requested only once.
        if (mFirstTime == true)
            if (mUtCaLevelInfo.pIsLoaded == true)
            {
                mFirstTime = false;
                mAudio = true;
                _Camera.gameObject.active = true;
                if (_StarSignModuleName == "FishingHut")
                {
                    GameObject objFishingHut = GameObject.Find("FishingHut");
                    ObClickable cl = objFishingHut.GetComponent("ObClickable") as ObClickable;
                    cl.OnMouseExit();
                    // OnMouseExit clears the hut's hover state before the clickable is switched
                    // off for the duration of the game.
                    cl._Active = false;
                }
                mBundleName = "RS_DATA/" + mUtCaLevelInfo.pBundleName;
                Debug.Log("************************mBundleName = " + mBundleName + " -> UPDATE FUNCTION in CatchGame.cs************************");
                RsResourceManager.Load(mBundleName, new RsResourceEventHandler(EventHandlerBundle));
            }
    }


    //****************************************************
    // MEMBER FUNCTIONS
    //****************************************************
    private void EventHandlerBundle(string url, RsResourceLoadEvent inEvent, float inProgress, System.Object inObject)
    {

        // Only COMPLETE is handled; progress events are ignored. mBundle must be set before
        // LoadResource, because everything after it loads from the bundle.
        if (inEvent == RsResourceLoadEvent.COMPLETE)
        {

            mBundle = (RsBundle)inObject;
            mUi = (GameObject)Instantiate(mBundle.Load(_Interface));
            mUi.transform.parent = transform;

            LoadResource();
            RsResourceManager.DestroyLoadScreen();
        }
    }

    /// <summary>
    /// Function needed for loading required resource for each game
    /// </summary>
    public void LoadResource()
    {
        //clear the fly list and destroy the gameobjects
        if (mFlyList.Count != 0)
        {
            // Used for the first round and again by the replay dialog's Yes button, so the
            // previous round's hoverflies are destroyed first.
            for (int i = 0; i < mFlyList.Count; i++)
            {
                if (mFlyList[i] != null)
                {
                    Destroy((GameObject)mFlyList[i]);
                }
            }
        }
        mFlyList.Clear();

        //clear the fish list and destroy the gameobjects
        if (mFishList.Count != 0)
        {
            for (int i = 0; i < mFlyList.Count; i++)
            {
                if (mFlyList[i] != null)
                {
                    Destroy((GameObject)mFishList[i]);
                }
            }
        }

        if (_ObjUiInterface != null)
        {
            _ObjUiInterface.SetInteractive(true);
        }
        // Removes the replay dialog left from the previous round.
        Destroy(mUiRestart);
        _Disabled = false;
        //---------Get overall play count and scale into level range between 1 and _MaxLevel----------------
        UiCursorManager.SetDefaultCursor(_Cursor, true);
        _GameCount = SceneData.GetGoldStars(_StarSignModuleName);
        // Five gold stars per level, plus one, capped at _MaxLevel. With _MaxLevel 3, 7 stars give
        // 7/5=1 then level 2, and 20 stars give 4, which is clamped to 3.
        mLevel = _GameCount / 5; //5 gold stars for each level
        if (mLevel < _MaxLevel)
        {
            mLevel++;
        }
        if (mLevel > _MaxLevel)
        {
            mLevel = _MaxLevel;
        }

        // Rebuilt for the new level before DisplayHoverflies reads it.
        mUtCaLevelInfo = new UtCaLevelInfo(_Type, mLevel, _TableName);
        //--------------------------------------------------------------------------

        DisplayHoverflies();

        // Must follow DisplayHoverflies, because the fish are sampled from mFlyList.
        mFishList = GetRandomFish();  // added to check for the fishing game

        // Restarts the jump sequence at the first fish.
        mFishCounter = 0;

        AudioClip musicclip = (AudioClip)mBundle.Load(_BackgroundMusic);
        SnIChannel loopchannel = SnChannel.Play(musicclip, "Music_Pool", true);
        loopchannel.pLoop = true;
    }

    /// <summary>
    /// Displaying all hoverfly on the map with multiple splines for the current chosen level, which is defined by the number of "GameCount"
    /// </summary>
    private void DisplayHoverflies()
    {
        // The level's group object must exist in the scene. Its whole hierarchy is activated.
        mGroup = GameObject.Find(mUtCaLevelInfo.pGroupName);
        mGroup.SetActiveRecursively(true);

        _FlyCnt = mUtCaLevelInfo.pNumCorrectHoverflies;
        Debug.Log(":::::::::::::::::::::::::::::::::::::::::::FlyCnt -> " + _FlyCnt + ";;;;;;;;;;;;;;;;;;;;;;;;;;;;;");

        int numIncorrectFlys = 0;     //Store the number of incorrect fly
        int fixedFlys = 0;            //Store the number for only incorrect fly

        // total flyies on screen
        numIncorrectFlys = mUtCaLevelInfo.pMaxHoverflies - mUtCaLevelInfo.pNumCorrectHoverflies;
        // Keeps the count, because the while loop below counts numIncorrectFlys down to zero. With
        // max 8 and 3 correct, this is 5.
        fixedFlys = numIncorrectFlys;     //save the number of incorrect-fly for adding them to array list

        //Declare array of string to hold incorrect texture and correct texture
        string[] incorrecttexturearray = new string[numIncorrectFlys + 1];
        string[] correcttexturearray = new string[mUtCaLevelInfo.pNumCorrectHoverflies + 1];

        System.Collections.ArrayList incorrecttextures;
        System.Collections.ArrayList correcttexture;

        mUtCaLevelInfo.GetRandomTextures(out correcttexture, out incorrecttextures);      // randomized hoverfly types

        int textureIdx = 0;

        //setting the corrtect array list 
        int arr_counter = 0;
        for (int i = 0; i < mUtCaLevelInfo.pNumCorrectHoverflies; i++)
        {
            // Every correct hoverfly gets the first correct texture, so all correct ones look
            // alike.
            correcttexturearray[i] = (string)correcttexture[0]; // used for literately same color
        }

        arr_counter = 0;
        textureIdx = 0;
        // Cycles through the incorrect textures and wraps to the start. Five slots from textures A
        // and B give A, B, A, B, A. A wrap pass fills no slot.
        while (numIncorrectFlys != 0)
        {
            if (textureIdx >= incorrecttextures.Count)
            {
                textureIdx = 0;
            }
            else
            {
                incorrecttexturearray[arr_counter] = (string)incorrecttextures[textureIdx++];
                numIncorrectFlys--;
                arr_counter++;
            }
        }

        //get the total count of correct-fly and incorrect-fly 
        System.Collections.ArrayList splines = mUtCaLevelInfo.GetRandomSplines();                         // collect the spline names for this level
        GameObject game_obj_hover;

        // i_counter carries over from the correct loop, so incorrect hoverflies take the following
        // splines. splines needs at least pMaxHoverflies entries.
        int i_counter = 0;
        //Loop for the number of correct
        for (i_counter = 0; i_counter < mUtCaLevelInfo.pNumCorrectHoverflies; i_counter++)
        {
            game_obj_hover = AddHoverfly((string)splines[i_counter], correcttexturearray[i_counter], correcttexturearray[i_counter], mUtCaLevelInfo.pHoverflySpeed, mUtCaLevelInfo.pNumCorrectHoverflies, true);
            mFlyList.Add(game_obj_hover);
        }

        for (int j_counter = 0; j_counter < fixedFlys; j_counter++)
        {
            // Incorrect hoverflies also receive the correct texture as their right colour, so
            // their script can compare the two.
            game_obj_hover = AddHoverfly((string)splines[i_counter], incorrecttexturearray[j_counter], correcttexturearray[0], mUtCaLevelInfo.pHoverflySpeed, mUtCaLevelInfo.pNumCorrectHoverflies, false);
            i_counter++;
            mFlyList.Add(game_obj_hover);
        }


        _AudioCorrect = mUtCaLevelInfo.pCorrectAudio;
        string[] audio;

        // The intro plays only in the first round. Later rounds play just the prompt for the
        // correct colour.
        if (mAudio)
        {
            audio = new string[2] { _AudioIntro, _AudioCorrect };
            mAudio = false;
        }
        else
            audio = new string[1] { _AudioCorrect };

        string[] SFXsound = new string[1] { _SoundAppear };


        // Stops any voice prompt still playing before the new ones start.
        SnChannel.StopPool("VO_Pool");
        PlaySoundFiles(audio);
        if (mPlaySFX)
        {
            PlaySoundFiles(SFXsound, "SFX_Pool");
        }
    }

    /// <summary>
    /// A function that adding hoverfly and decide the status of correct -- true, incorrect -- false
    /// </summary>
    private GameObject AddHoverfly(string splineType, string hovertexture, string correcttexture, float hoverspeed, int ncorrect, bool correcthover)
    {
        // A prefab type is picked at random for each hoverfly.
        string mPrefabType = mUtCaLevelInfo.GetRandomType();

        GameObject object_hover;
        if (_Type == CatchGameType.CATCHING)
        {
            object_hover = (GameObject)Instantiate(mBundle.Load(mPrefabType));
        }
        else
        {
            object_hover = (GameObject)Instantiate(mBundle.Load(mPrefabType));
        }

        object_hover.transform.parent = transform;
        ChangeTexture(object_hover, hovertexture);

        // add spline control
        SplineControl spline = object_hover.AddComponent("SplineControl") as SplineControl;
        spline.SplineObject = GameObject.Find(splineType).transform;
        spline.Speed = hoverspeed;
        spline.Looping = true;

        // add type controller, i.e.fishing or hoverfly
        // set parameters of controllers here so don't have to
        // search for the script component anywhere else
        if (_Type == CatchGameType.CATCHING)
        {
            HoverflyScript script = object_hover.AddComponent("HoverflyScript") as HoverflyScript;
            script._RightColor = correcttexture;
            script._HoverflyColor = hovertexture;
            script._Type = _Type;
        }
        else
        {
            // add FishScript component
            FishScript script = object_hover.AddComponent("FishScript") as FishScript;
            script._RightColor = correcttexture;
            script._FishColor = hovertexture;
            script._Type = _Type;

            // align tangents has to be true to make the fish not use the same asimuth angle
            spline.AlignTangent = true;
        }
        return object_hover;
    }

    int mFishCounter;
    /// <summary>
    /// This function is used for choosing fish randomly from fish list for fish jumping
    /// </summary>
    public ArrayList GetRandomFish()
    {
        // Draws pMaxHoverflies objects from mFlyList without repeats, giving a random jump order.
        // DisplayHoverflies adds correct plus incorrect, which equals pMaxHoverflies entries.
        System.Random rand = new System.Random();
        ArrayList fishlist = (ArrayList)mFlyList.Clone();
        ArrayList fish = new ArrayList();

        int random;
        for (int i = 0; i < mUtCaLevelInfo.pMaxHoverflies; i++)
        {
            random = rand.Next(0, fishlist.Count);
            fish.Add((GameObject)fishlist[random]);
            fishlist.RemoveAt(random);
        }
        return fish;
    }
    /// <summary>
    /// Initiate fish to "jump"
    /// </summary>
    public void JumpFish()
    {
        // Once every fish has jumped, further calls do nothing until LoadResource resets the
        // counter.
        if (mFishCounter < mFishList.Count)
        {
            GameObject game_obj = (GameObject)mFishList[mFishCounter];
            FishScript script = (FishScript)game_obj.GetComponent("FishScript");
            script._StartJump = true;
            mFishCounter++;
        }
    }

    /// <summary>
    /// For resetting up the texture for each hoverfly
    /// </summary>
    private void ChangeTexture(GameObject game_obj, string new_color)
    {
        // If the texture is missing, the object keeps its existing material.
        Texture texture = (Texture)mBundle.Load(new_color);
        if (texture == null)
        {
            Debug.Log("*****************************Invalid Color********************************");
            return;
        }

        Component[] rend_arry = game_obj.GetComponentsInChildren(typeof(Renderer));
        foreach (Component rend_obj in rend_arry)
        {
            Renderer rend = (Renderer)rend_obj;
            // Renderer.material gives each renderer its own material instance, so retexturing one
            // hoverfly leaves the others unchanged.
            rend.material.mainTexture = texture;
        }
    }

    //****************************************************
    // PROPERTIES
    //****************************************************

    public int pJumpSpeed
    {
        get
        {
            return mUtCaLevelInfo.pJumpSpeed;
        }
    }
    public float pJumpHeight
    {
        get
        {
            return mUtCaLevelInfo.pJumpHeight;
        }
    }
    public int pHangTime
    {
        get
        {
            return mUtCaLevelInfo.pHangTime;
        }
    }
    public float pInterval
    {
        get
        {
            return mUtCaLevelInfo.pInterval;
        }
    }
    //Audio parts ---------------------------------------------
    /// <summary>
    /// Playing bundle audio from the resource files
    /// </summary>
    public float PlaySoundFiles(string[] strAudioFileNames)
    {
        // Returns the total length of the queued clips in seconds, or 0 without mCatchGame. Clips
        // of 3.2 s and 1.5 s give 4.7. Every name must load a clip, because .length is read
        // unchecked.
        int i = 0;
        float fCreateTime = 0.0f;

        AudioClip[] audio = new AudioClip[strAudioFileNames.Length];
        for (i = 0; i < strAudioFileNames.Length; i++)
        {
            audio[i] = (AudioClip)mBundle.Load(strAudioFileNames[i]);
            fCreateTime += audio[i].length;
            Debug.Log("<><><><><><><><><><><><><><><> Play in queue index " + i + ": " + audio[i].name);
        }

        if (mCatchGame != null)
        {
            SnChannel.Play(audio, "VO_Pool", 0, false, mCatchGame);
        }
        else
        {
            fCreateTime = 0f;
        }

        return fCreateTime;
    }

    /// <summary>
    /// Plays the clips on the given pool. This overload never sums clip lengths and always returns
    /// 0.
    /// </summary>
    public float PlaySoundFiles(string[] strAudioFileNames, string strPoolname)
    {
        int i = 0;
        float fCreateTime = 0.0f;

        AudioClip[] audio = new AudioClip[strAudioFileNames.Length];
        for (i = 0; i < strAudioFileNames.Length; i++)
        {
            audio[i] = (AudioClip)mBundle.Load(strAudioFileNames[i]);
        }

        if (mCatchGame != null)
        {
            SnChannel.Play(audio, strPoolname, 0, false, mCatchGame);
        }
        else
        {
            fCreateTime = 0f;
        }

        return fCreateTime;
    }


    /// <summary>
    /// SEGMENT OF THE FUNCTIONS THAT DETECTING FEEDBACK FROM "SnDispatcher.pInstance.AddSnEventListener"
    /// </summary>
    public void OnSnPlay(SnEvent snEvent)
    {
        // These handlers track whether a voice prompt is playing. Only VO_Pool events change the
        // flag.
        if (snEvent.mPool == "VO_Pool")
        {
            mbIsSpeakerOn = true;
        }
    }

    public void OnSnEnd(SnEvent snEvent)
    {
        if (snEvent.mPool == "VO_Pool")
        {
            mbIsSpeakerOn = false;
        }
    }

    public void OnSnEndQueue(SnEvent snEvent)
    {
        if (snEvent.mPool == "VO_Pool")
        {
            mbIsSpeakerOn = false;
        }

        string[] audio = new string[1];
        // The replay dialog and the play-again prompt follow only when the finished clip is
        // _AudioRight, which is queued by OnRestart.
        if (snEvent.mClip.name == _AudioRight)
        {
            Debug.Log("_AudioRight done playing");
            DisplayReplayDialog();
            audio[0] = _AudioPlayAgain;
            PlaySoundFiles(audio);
        }
    }

    public void OnSnStop()
    {
        mbIsSpeakerOn = false;
    }

    public bool IsSpeakerTurnOn()
    {
        return mbIsSpeakerOn;
    }

    //----------------------Ui state changes --------------------------
    // Ui for the restarting a new game state
    public void OnRestart()
    {
        Debug.Log("<><><><><><><><><>CatchGame::Restart()");
        // Checks task completion, stops current prompts, locks the UI, plays the success sound and
        // _AudioRight, and adds a gold star. The replay dialog opens later, when _AudioRight
        // finishes.
        if (_Type == CatchGameType.CATCHING)
        {
            TaskManager.CheckForTaskCompletion("NPCGame", "NPCs.unity3d/PfElenK");
        }
        else
        {
            TaskManager.CheckForTaskCompletion("NPCGame", "NPCs.unity3d/PfCJK");
        }
        Debug.Log("<><><><><><><><><> Done task checking");

        _ObjUiInterface.SetInteractive(false);
        SnChannel.StopPool("VO_Pool");      //This is for WRONG/CORRECT Answer will stop immediately 
        SnChannel.StopPool("SFX_Pool");
        // Stays true until LoadResource clears it for the next round.
        _Disabled = true;
        string[] audio;
        audio = new string[1] { _SoundRight };
        string[] audioright;
        audioright = new string[1] { _AudioRight };

        if (mPlaySFX)
        {
            PlaySoundFiles(audio, "SFX_Pool");
        }
        Debug.Log("<><><><><><><><><> Play _AudioRight");
        PlaySoundFiles(audioright);
        // The next LoadResource reads the new star count, so the level can go up on replay.
        SceneData.AddGoldStar(_StarSignModuleName);
    }
    // Ui for exiting a game which brings you back to the original level
    public void OnExit()
    {
        // restore
        SnChannel.StopAll();

        // Restores the ambient light saved in Start.
        RenderSettings.ambientLight = mSavedAmbientColor;


        // An empty _LoadLevel keeps the player in the current level. The start marker is set only
        // when a level is loaded.
        if (_LoadLevel.Length > 0)
        {
            if (_StartMarker != "")
            {
                AvAvatar.pStartLocation = _StartMarker;
            }

            RsResourceManager.LoadLevel(_LoadLevel);
        }
    }

    

    private void DisplayReplayDialog()
    {
        // Yes sends "LoadResource" and No sends "OnExit" to this object by name, so those method
        // names must not be renamed.
        mUiRestart = (GameObject)Instantiate(Resources.Load(_InterfaceGenericDB));
        // set properties on generic db
        UiGenericDB db = (UiGenericDB)mUiRestart.GetComponent(_ClassGenericDB);
        db._MessageObject = gameObject;
        db._YesMessage = "LoadResource";
        db._NoMessage = "OnExit";
        UiItem Ok = db.FindItem("YesBtn");
        Ok.SetToolTipSound((AudioClip)mBundle.Load(_AudioYes));
        UiItem btnNo = db.FindItem("NoBtn");
        btnNo.SetToolTipSound((AudioClip)mBundle.Load(_AudioNo));

        //Disable the ui controllers while the conversation
        //occurs
        _ObjUiInterface.SetInteractive(false);
    }

    //----------------------Ui state changes --------------------------
    private GameObject mCatchGame;
}
