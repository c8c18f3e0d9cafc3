using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class GridManager : MonoBehaviour
{
    private static PersistString mRewardItem = new PersistString("GridGameRewardItem", "");
    public static string pRewardItem
    {
        get { return (string)mRewardItem; }
        set { mRewardItem.pValue = value; }
    }

    public SubGrid mSubGrid;
    public uint mCurrentGameType;

    public RsBundle mCurrentAssetBundle;
    string mPreviousLevelName;
    public UiGridplay mUiGridScript;

    public GameObject mPfGameFloor;
    public GameObject mPfWalls;
    public GameObject mPfWallDoor;
    public GameObject mPfWallEndCap;
    public GameObject mPfPrtMagicNotes;
    public GameObject mPfRewardItem;

    public Texture mGameFloorStart;
    public Texture mGameFloorFinish;
    public Texture mGameFloor;
    public Texture mGameFloorGrid;
    public Texture mGameFloorLeft;
    public Texture mGameFloorRight;
    public Texture mGameFloorDef;
    public Texture mGameFloorC;

    public AudioClip[] mAudioClips;

    public int _themeID = 2;

    public CoIdleManager mIdleMgr;

    public UtTable mDecorTable;
    public int mDecorTableSize;

    public GameObject mAvatar;

    public int mCurLocX;
    public int mCurLocY;
    Vector3 mMoveObject;
    Vector3 mMoveToTarget;
    Vector3 mMoveToStart;
    uint mMoveStartTime;
    uint mMovePeriod;
    GridNode mMainStartNode;
    GridNode mLastStartNode;

    public float _gridSize;
    public SubGrid _head;
    public SubGrid _currentGrid;
    public SubGrid _finalgrid;
    public SubGrid _hideGridAtStart;

    public Camera mCurrentCamera;

    public GridCamera mCamScript;

    public bool _setupComplete = false;
    public int _lastKey;
    public bool _allowInput = true;
    public string _lastIntro;
    public int _controlMod;

    public Vector3 _startMarker;

    public int _transitioning;
    public float _transitionStartTime;
    public uint _transitionPeriod;
    public uint _transitionType;

    // camera
    float _cameraMoveTime;
    float _cameraStartTime;
    float _cameraOutTime;
    float _cameraInTime;
    int _cameraMoveState;
    Spline _cameraSpline;
    float _cameraPosition;
    float _cameraDestPosition;
    float _cameraStartPosition;
    float _cameraIn;
    float _cameraOut;

    float _lastMoveTime;
    float _panCameraBackTimeout;

    public static GridNode Node = null;
    public static int[] _controlDirX = new int[] { 0, 1, 0, -1 };
    public static int[] _controlDirY = new int[] { -1, 0, 1, 0 };
    static Vector3 lastat;
    static Vector3 lastup;

    public RaycastHit _hit;
    public string mTableCache;
    public TextAsset mTableLevel;
    public TextAsset mTableTerrain;
    public TextAsset mTableTerrainDecor;
    public TextAsset mTableTextures;

    // members:
    public string _avEndAnim;
    public GameObject _PfBanjo;
    private void Awake()
    {
        // Grab UiGridPlay
        GameObject pfUiGridPlay = GameObject.Find("PfUiGridplay");
        mUiGridScript = (UiGridplay)pfUiGridPlay.GetComponent("UiGridplay");
        mUiGridScript.enabled = false;
    }

    // All initialization is done here, in order to properly sequence the loading of textures
    // required for game.
    IEnumerator Start()
    {
        // RsResourceManager.pLastLevel chooses the game type and asset bundle here, and it is also
        // the level reloaded on exit. Any name other than Jungle or Town falls to type 0, and
        // SceneData is not initialised in that case.
        mPreviousLevelName = null;
        mPreviousLevelName = RsResourceManager.pLastLevel;
        Debug.Log("mPreviousLevelName = " + mPreviousLevelName.ToString());
        SetupRewardItem();

        // Do this, but the gametype should really be determined by the level
        if (mPreviousLevelName == "Jungle")
        {
            mCurrentGameType = 0;
            SceneData.Init("JungleCaverns");
        }
        else if (mPreviousLevelName == "Town")
        {
            mCurrentGameType = 1;
            SceneData.Init("CrystalCaverns");
        }
        else
        {
            mCurrentGameType = 0;
        }

        // The asset bundle and the decor models must finish loading before the rooms are built, so
        // this step is awaited before the load screen goes.
        yield return StartCoroutine(LoadLevelSpecificAssets());
        RsResourceManager.DestroyLoadScreen();

        SetupCamAndPanel();
        LoadLevelCatacomb();
        Enter();
    }

   void SetupRewardItem()
    {
        // Reset the Banjo Task so it shows up again
        TaskManager.OnLevelChange();
        TaskManager.OnUpdate();  // Makes it do it again immediately
    }

    void SetupCamAndPanel()
    {
        // Find the camera and set the right settings
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.enabled == true)
            {
                mCurrentCamera = cam;
                mCurrentCamera.clearFlags = CameraClearFlags.SolidColor;
                mCurrentCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

                GameObject pfCamera = GameObject.Find("PfAvatarCamera");
                mCamScript = (GridCamera)pfCamera.GetComponent("GridCamera");

                // Hide all UI stuff - this should really be done in the camera object
                var i = 0;
                for (; i < mUiGridScript.GetNumItems(); i++)
                {
                    UiItem item = mUiGridScript.FindItemAt(i);
                    item.SetVisibility(false);
                }

                // Set a reference to this grid manager in the RsGridPlay ui panel
                mUiGridScript.mGridManager = this;
                break;
            }
        }
    }


   /// <summary>
   /// Polls the resource manager once per frame until it returns a bundle. A path that never loads
   /// keeps this coroutine running forever.
   /// </summary>
   IEnumerator GetAssetBundle(string inFilePath)
   {
       while (mCurrentAssetBundle == null)
       {
           object bundle = RsResourceManager.Load(inFilePath, (RsResourceEventHandler)null);
           if (bundle != null)
           {
               mCurrentAssetBundle = (RsBundle)bundle;
           }
           yield return mCurrentAssetBundle;
       }
       yield return mCurrentAssetBundle;
   }

    void GetRewardItem()
    {
        string[] tokens = pRewardItem.Split('/');
        // Expects pRewardItem to contain at least one '/'. Without one, tokens[1] throws. Only the
        // banjo name selects a prefab.
        if (tokens[1] == "PfItemBanjo")
        {
            mPfRewardItem = _PfBanjo;
        }
    }

    public IEnumerator LoadLevelSpecificAssets()
    {
      
        mPfRewardItem = null;
        string pFilePath;

        // Catacombs
        if (mCurrentGameType == 0)
        {
            pFilePath = "RS_DATA/CatacombCJ.unity3d";
            yield return StartCoroutine(GetAssetBundle(pFilePath));
        }
        else
        {
            pFilePath = "RS_DATA/CatacombPierre.unity3d";
            yield return StartCoroutine(GetAssetBundle(pFilePath));
        }

        // Get PfRewardItem from resource file
        if(pRewardItem != "" && pRewardItem != null)
            GetRewardItem();

        // Here we get the decor table
        Dictionary<string, UtTable> tDecorTables = new Dictionary<string, UtTable>();
        UtDataIO.TableCollectionResAssign(mTableTerrainDecor.bytes, tDecorTables);
        if (mCurrentGameType == 0)
        {
            mDecorTable = tDecorTables["tnCatacombTerrainDecorM"];
        }
        else
        {
            mDecorTable = tDecorTables["tnCatacombTerrainDecorC"];
        }

        // Load the music
        AudioClip music = null;
        if (mCurrentGameType == 0)
            music = (AudioClip)mCurrentAssetBundle.Load("MusCatacombsMush");
        else
            music = (AudioClip)mCurrentAssetBundle.Load("MusCatacombsCrystal");
        if (music)
        {
            SnIChannel channel = SnChannel.Play(music, "Music_Pool", true);
            channel.pLoop = true;
        }

        // Now get the models from the decor table for later
        mDecorTableSize = mDecorTable.GetRecordCount();
        int fieldIndex = mDecorTable.GetFieldIndex("tfObject");

        // Each decor object is instantiated once with all its mesh renderers turned off. This
        // keeps the assets loaded while hiding them from view.
        for (int i = 0; i < mDecorTableSize; i++)
        {
            string value = mDecorTable.GetValue<string>(fieldIndex, i);
            GameObject newObject = (GameObject)mCurrentAssetBundle.Load(value);
            if (newObject != null)
            {
                newObject = (GameObject)Instantiate(newObject);
                // Turn off all renderers
                Component[] meshFilters = newObject.GetComponentsInChildren(typeof(MeshFilter));
                int l = meshFilters.Length;
                for (int j = 0; j < l; j++)
                {
                    MeshFilter meshFilter = (MeshFilter)meshFilters[j];
                    meshFilter.renderer.enabled = false;
                }
            }
        }
    }

    
   
    // Update is called once per frame
    void Update()
    {
        // All the waiting for everything to load is done - now for the real game
        if (_setupComplete == true)
        {
            if(_currentGrid != null && _allowInput == true)
            {
                HandleInput();
                HandleMouseInput();
            }

            if (_currentGrid == null)
            {
                return;
            }
            CameraSlice();
            mUiGridScript.Tick();
            _currentGrid.Tick();
            
        }

    }

    void LoadLevelCatacomb()
    {
        int type;
        int gametype;
        mMainStartNode = null;
        mLastStartNode = null;
        mSubGrid = null;
        _head = null;
        _currentGrid = null;
        _finalgrid = null;
        mIdleMgr = null;

        AvAvatar.Init();
        AvAvatar.pState = AvAvatarState.IDLE;
        AvAvatar.pObject.SetActiveRecursively(true);
        AvAvatarController lController = (AvAvatarController)AvAvatar.pObject.GetComponent("AvAvatarController");
        if (lController != null)
        {
            lController.enabled = false;
            //These're only stored when the avatar switches, so need to be reset at the beginning of every game
            AvAvatarAnimation lNewAnim = new AvAvatarAnimation("Idle");
            lNewAnim.mWrapMode = WrapMode.Loop;
            AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);
        }


        SubGrid subGrid = new SubGrid();
        Dictionary<string, UtTable> tableCollection = new Dictionary<string, UtTable>();
        UtDataIO.TableCollectionResAssign(mTableLevel.bytes, tableCollection);

        UtTable subgridtable;
        if (mCurrentGameType == 0)
        {
            subgridtable = tableCollection["tnCatacombLevel_G1_CJ_01"];
        }
        else              
        {
            subgridtable = tableCollection["tnCatacombLevel_PS_Pierre_01"];
        }

        int num = subgridtable.GetRecordCount();
        int fieldIndex1 = subgridtable.GetFieldIndex("tfRoomType");
        int fieldIndex2 = subgridtable.GetFieldIndex("tfGameType");
        int fieldIndex3 = subgridtable.GetFieldIndex("tfFloorParam");
        int fieldIndex4 = subgridtable.GetFieldIndex("tfGameParam");

        for (int i = 0; i < num; ++i)
        {
            type = subgridtable.GetValue<int>(fieldIndex1, i);
            gametype = subgridtable.GetValue<int>(fieldIndex2, i);

            if (type == 0 || type == 1)
            {
                int startsize = 4;
                int endsize = 8;
                int startwidth = 0;
                int endwidth = 3;
                float incline = 0;

                int size = subgridtable.GetArraySize(fieldIndex3, i);
                if (size > 0)
                {
                    startsize = subgridtable.GetArrayElementValue<int>(fieldIndex3, i, 0);
                }
                if (size > 1)
                {
                    endsize = subgridtable.GetArrayElementValue<int>(fieldIndex3, i, 1);
                }
                if (size > 2)
                {
                    startwidth = subgridtable.GetArrayElementValue<int>(fieldIndex3, i, 2);
                }
                if (size > 3)
                {
                    endwidth = subgridtable.GetArrayElementValue<int>(fieldIndex3, i, 3);
                }

                // Both width bounds are halved here, after the table values are read. So the
                // defaults of 0 and 3 become 0 and 1, and a table width of 6 becomes 3.
                startwidth = startwidth / 2;
                endwidth = endwidth / 2;

                int incfield = subgridtable.GetFieldIndex("tfIncline");
                incline = subgridtable.GetValue<float>(incfield, i);

                if (mMainStartNode == null)
                {
                    // The main start node is built only once, by the first room record. Its floor
                    // mesh width becomes the grid size that is copied into every room after it.
                    _gridSize = CreateMainStartNode();
                }

                // DoCreateSub replaces subGrid with a new instance and appends it to the _head
                // chain, linking its start node to the previous room's end node. Game types
                // outside the switch keep the previous room object.
                DoCreateSub(gametype, ref subGrid, this);
                subGrid._gridSize = _gridSize;
                subGrid._roomType = type;

                // Only the first table record creates the GridPlayer and asks for the intro. Later
                // rooms get the avatar copied across in GotoNextSub.
                if (i == 0)
                {
                    // Set the avatar stuff up without avdb
                    subGrid._gridAvatar = new GridPlayer();
                    subGrid._gridAvatar._avatar = AvAvatar.pObject;
                    subGrid._doIntro = 1;
                }

                subGrid._transitionToTargetID = -1;
                // After the loop this holds the last room built. The end cap and the reward are
                // placed on it.
                _finalgrid = subGrid;
                subGrid._incline = incline;

                if (endsize > startsize)
                {
                    // Picks a room length in [startsize, endsize) using a 0..99 roll taken modulo
                    // the span. For example, 4 and 8 give 4 plus (roll % 4), so 4 to 7, and
                    // endsize itself is never reached.
                    subGrid._length = startsize + (UnityEngine.Random.Range(0, 100) % (endsize - startsize));
                }
                else
                {
                    subGrid._length = startsize;
                }
                // Adds one tile to the length so the room also covers the step from the shared
                // start node onto its own floor. With a rolled 5 the room is built 6 long.
                subGrid._length++; // Just for the distance to the start node

                if (endwidth > startwidth)
                {
                    // Uses the same roll-modulo pattern as the length, so the floor width lands in
                    // [startwidth, endwidth) of the halved bounds. Equal or reversed bounds fall
                    // back to startwidth.
                    subGrid._floorWidth = startwidth + (UnityEngine.Random.Range(0, 100) % (endwidth - startwidth));
                }
                else
                {
                    subGrid._floorWidth = startwidth;
                }

                // Obviously, other types will be loaded from the data - but this can do for the base
                subGrid.CreateType(ref mLastStartNode, type);

                subGrid.ApplyElevationChanges();

                // Setup the game after we create the path of the maze
                subGrid.SetGameType(gametype);

                // Or cast using downcast
                GridGamePattern gamegpattern = (GridGamePattern)subGrid;

                if (gametype != 0) // zero is plainwalk, so no game setup
                {
                    // All game subtypes have this: every game's board is a path of the texture
                    // set's colours, and the first game parameter is the length of its pattern
                    int patternSequence = subgridtable.GetArrayElementValue<int>(fieldIndex4, i, 0);
                    gamegpattern.LoadTextureSet();
                    gamegpattern.AddPatternEntry(patternSequence, false);
                    // Setup the randomness of the enemies and how many of each, stuff related to maze and defend games
                    if(gametype == 8 || gametype == 9)
                    {
                        int powerups_min = subgridtable.GetArrayElementValue<int>(fieldIndex4, i, 0);
                        int powerups_max = subgridtable.GetArrayElementValue<int>(fieldIndex4, i, 1);
                        int powerups;
                        if (powerups_min == powerups_max)
                        {
                            powerups = powerups_min;
                        }
                        else
                        {
                            // When the bounds differ, the roll modulo the span gives a count in
                            // [min, max), so max is never produced. For example, min 2 and max 5
                            // give 2, 3 or 4, and min greater than max yields a negative modulo.
                            powerups = UnityEngine.Random.Range(0, 255) % (powerups_max - powerups_min) + powerups_min;
                        }
                        int msPerGrid = subgridtable.GetArrayElementValue<int>(fieldIndex4, i, 2);
                        
                        // This cast throws unless gametype 8 or 9 produced a GridGameNPCMaze.
                        // DoCreateSub only builds one for 9, so type 8 depends on the object left
                        // over from an earlier room.
                        GridGameNPCMaze npc = (GridGameNPCMaze)subGrid;
                        // The powerup count stored is one more than the rolled value, and the
                        // absolute count is one more again. With 3 rolled this gives 4 and 5.
                        npc._powerUpCnt = powerups+1; // Yeah this is the same thing
                        npc._absPowerUpCnt = npc._powerUpCnt + 1; // Just because the count says +1?
                        npc._msPerGrid = msPerGrid;
                    }


                    // Check to see if we need to add the play roomtype
                    int size1 = subgridtable.GetArraySize(fieldIndex4, i);
                    // Any game parameter list with more than two entries turns on the shifting
                    // room type, whatever the game type.
                    if(size1 > 2)
                    {
                        gamegpattern._shiftingType = 1;
                    }
                    // Setup the board--we have to do it now because we use the colors later
                    // might move this stuff earlier for "type" s
                   
                    if (gametype == 3)
                    {
                        // The board rectangle extends 4 rows before the start and 4 after the end,
                        // and the outer rectangle extends one further row each way plus the floor
                        // width on each side.
                        gamegpattern.SetupGameBoard(subGrid._startGridX, subGrid._startGridY - 4, subGrid._endGridX, subGrid._endGridY + 4,
                                             subGrid._startGridX - subGrid.GetFloorWidth(), subGrid._startGridY - 5, subGrid._endGridX + subGrid.GetFloorWidth(), subGrid._endGridY + 5);
                    }
                    else
                    {
                        GridGameNPCMaze npc = (GridGameNPCMaze)subGrid;
                        npc.SetupGameBoard(subGrid._startGridX, subGrid._startGridY - 4, subGrid._endGridX, subGrid._endGridY + 4,
                                             subGrid._startGridX - subGrid.GetFloorWidth(), subGrid._startGridY - 5, subGrid._endGridX + subGrid.GetFloorWidth(), subGrid._endGridY + 5);
                    }
                }

                gamegpattern.ApplyColors();
            }
        }
        _finalgrid.SetEndCap();

        // set off the last part of the game - the finish marker/rewards blocking the exit
        if (mPfRewardItem != null)
        {
            // The reward prefab is placed on the final room's end tile. Without a reward the end
            // tile gets a gold star item instead.
            GameObject rewardobj = (GameObject)Instantiate(mPfRewardItem, _finalgrid._gridArray[_finalgrid._endGridX, _finalgrid._endGridY]._floorObj.transform.position, Quaternion.identity);
            _finalgrid.SetAnimVisibility(ref rewardobj, true);
        }
        else
        {
            GridNode lastNode = _finalgrid._gridArray[_finalgrid._endGridX, _finalgrid._endGridY];
            lastNode.AddItem("PfItemGoldStar", null, false, true); 
        }

        // finally move to beginning of the doppleganger
        mSubGrid = _currentGrid;

        mUiGridScript.enabled = true;
        // Update does nothing until this flag is set, so the flag must be set last, once every
        // room exists.
        _setupComplete = true;
    }

    public void GridRewardSequence()
    {
        // We're waiting until the reward spin is over before moving on
        Animation av_anims = AvAvatar.pAnimation;
        if(av_anims.IsPlaying(_avEndAnim) == false)
            Exit(true, true); 
    }

    public void GridFailFallSequence()
    {
        // Need to reset the avatar
        if (_currentGrid._gridAvatar._fallTimer > Time.time * 1000.0f)
        {
            _currentGrid._gridAvatar._state = AVATARSTATES.NORMAL;
            // Game type 0 assumes the current room is a GridGameNPCMaze, and any other type
            // assumes a GridGamePattern. The wrong pairing throws on the cast.
            if (mCurrentGameType == 0)
            {
                GridGameNPCMaze npc = (GridGameNPCMaze)_currentGrid;
                npc.RestartGame();
            }
            else
            {
                GridGamePattern grid = (GridGamePattern)_currentGrid;
                grid.RestartGame();
            }
            _allowInput = true;
        }
        else
        {
            Vector3 pos = _currentGrid._gridAvatar._avatar.transform.position;
            pos.y = pos.y - 0.1f; 
            _currentGrid._gridAvatar._avatar.transform.position = pos;
        }
    }

    void OnSnEvent(SnEvent snEvent)
    {
        if (_currentGrid != null)
        {
            _currentGrid.SndCallback((uint)snEvent.mType, snEvent.mClip.name);

        }
    }

    // Just see if you're over a stage's collider - doesn't matter yet
    // Now returns if the mouseover is at the same position as the desired floorobj
    public bool CheckForMouseOverObject(ref GameObject _floorObj)
    {
        Ray ray = mCurrentCamera.ScreenPointToRay(Input.mousePosition);

        // Casts only against layer 9, up to 1000 units. Only a BoxCollider at exactly the floor
        // object's position counts as hovering that tile.
        if (!Physics.Raycast(ray, out _hit, 1000, 1 << 9))
            return false;

        BoxCollider hoverCollider = _hit.collider as BoxCollider;

        if (hoverCollider == null)
            return false;

        if (hoverCollider.transform.position == _floorObj.transform.position)
            return true;
        else
            return false;
    }


    // If you mouseover an adjacent item, just highlight it?
    private void HandleMouseInput()
    {
        // Mouse over, visual highlight (lift and highlight), 
        // If it's walkable, it checks to see if you're an adjacent node
        for (int i = 0; i < 4; ++i)
        {
            // _controlDirX and _controlDirY
            int curX = _currentGrid._gridAvatar._curLocX + _controlDirX[i];
            int curY = _currentGrid._gridAvatar._curLocY + _controlDirY[i];

            GridNode node = null;
            // A negative Y means the step leaves the room forward. The target is then the tile one
            // row before the next room's start, and when there is no next room the direction is
            // skipped.
            if (curY < 0)
            {

                if (_currentGrid._next != null)
                {
                    node = _currentGrid._next._gridArray[_currentGrid._next._startGridX, _currentGrid._next._startGridY - 1];
                }
                else
                {
                    continue;
                }
            }
            else
            {

                if (curX < 0 || curX >= _currentGrid._gridWidth || curY < 0 || curY >= _currentGrid._gridHeight)
                {
                    // Fall off
                    continue;
                }
                node = _currentGrid._gridArray[curX, curY];
            }

            if (node != null && node._walkable != 0 && _currentGrid._gridAvatar._moveState == 0)
            {
                if (!UiPauseMenu.pGamePaused && CheckForMouseOverObject(ref node._floorObj))
                {
                    // Sideways steps onto off tiles are never highlighted. Backward steps are only
                    // highlighted while playing and onto tiles that are not off, start or finish.
                    if (!((_controlDirX[i] != 0 && node._gameState == GGNODESTATE.eOff) || _controlDirY[i] == 1 &&
                        (_currentGrid._playing == false || node._gameState == GGNODESTATE.eOff || node._gameState == GGNODESTATE.eStart || node._gameState == GGNODESTATE.eFinish)))
                    {   // we actually select this, mH something
                        if (node._gameState != GGNODESTATE.eOff)
                            _currentGrid.SetHiLiteEnable(ref node, true, -1f);
                    }


                    // Not too nice to steal an input button from the uiplay panel - maybe your "let go" action will be different?
                    if (UiInterface.mClickProcessedFrame != Time.frameCount && Input.GetButtonUp("MouseLeft"))
                    {
                        MoveAvatar(ref _currentGrid._gridAvatar, i);
                        _currentGrid.SetHiLiteEnable(ref node, false, 0f);
                    }
                }
                else
                {
                    // An answer node
                    if ((node._gameState != GGNODESTATE.eOff && node._gameState != GGNODESTATE.eStart && node._gameState != GGNODESTATE.eFinish))
                    {
                        _currentGrid.SetHiLiteEnable(ref node, false, 0f);
                    }
                    // Shut them all the way off
                    else
                    {
                        _currentGrid.SetHiLiteEnable(ref node, false, 0f);
                    }
                }
            }
        }
    }

    // Input between on boards
    public void HandleInput()
    {
        if (_currentGrid == null || _allowInput == false || UiPauseMenu.pGamePaused)
            return;

        float axish = Input.GetAxis("Horizontal");
        float axisv = Input.GetAxis("Vertical");

        // Only the stronger axis is kept, so a diagonal press moves along a single direction.
        if (Mathf.Abs(axish) > Mathf.Abs(axisv))
            axisv = 0.0f;
        else
            axish = 0.0f;

        if (axish > 0)
        {
            if (MoveAvatar(ref _currentGrid._gridAvatar, 1))
            {
                _lastKey = 0;
            }
        }
        else if (axish < 0)
        {
            if (MoveAvatar(ref _currentGrid._gridAvatar, 3))
            {
                _lastKey = 2;
            }
        }
        else if (axisv < 0)
        {
            if (MoveAvatar(ref _currentGrid._gridAvatar, 2))
            {
                _lastKey = 1;
            }
        }
        else if (axisv > 0)
        {
            if (MoveAvatar(ref _currentGrid._gridAvatar, 0))
            {
                _lastKey = 3;
            }
        }

        // Key releases are checked after the axes and can issue a second move in the same frame.
        // MoveAvatar rejects it while a move is already in progress.
        if (Input.GetKeyUp("right"))
        {
            if (MoveAvatar(ref _currentGrid._gridAvatar, 1))
            {
                _lastKey = 0;
            }
        }
        else if (Input.GetKeyUp("left"))
        {
            if (MoveAvatar(ref _currentGrid._gridAvatar, 3))
            {
                _lastKey = 2;
            }
        }

        else if (Input.GetKeyUp("down"))
        {
            if (MoveAvatar(ref _currentGrid._gridAvatar, 2))
            {
                _lastKey = 1;
            }
        }
        else if (Input.GetKeyUp("up"))
        {
            if (MoveAvatar(ref _currentGrid._gridAvatar, 0))
            {
                _lastKey = 3;
            }
        }
        else
        {
            _lastKey = -1;
        }

        if (_lastKey == -1)
        {
            if (_currentGrid._gridAvatar._moveState != 1)
            {
                Animation av_anims = AvAvatar.pAnimation;
                if (av_anims != null && !av_anims.IsPlaying("Idle"))
                {
                    //these don't set anything meaningful. only used when avatar switches
                    AvAvatarAnimation lNewAnim = new AvAvatarAnimation("Idle");
                    lNewAnim.mWrapMode = WrapMode.Loop;
                    AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public void DoRewardExitSequence()
    {
        int animid = UnityEngine.Random.Range(4, 7);
        _allowInput = false;
        mUiGridScript.EnableButton("CcHelp", false);
        mUiGridScript.EnableButton("CcExit", false);

        string[] anims = { "ReactPos01", "ReactPos02" };
        Vector3 campos = new Vector3(0.0f, 3.0f, 2.1f);
        mCamScript.SetMoveToPosition(campos, 5.0f);

        animid = UnityEngine.Random.Range(0, anims.Length);
        _avEndAnim = anims[animid];
        AvAvatarAnimation lNewAnim = new AvAvatarAnimation(_avEndAnim);
        lNewAnim.mWrapMode = WrapMode.Once;
        AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);
        // After the anim done, I think it just goes IDLE, which works here

        _currentGrid._gridAvatar._state = AVATARSTATES.REWARD;
        mUiGridScript.EnableButton("CcExit", false);
    }

    public void TeleportToWithEffect(ref GridPlayer gridplayer, Vector3 newposition)
    {
        gridplayer._avatar.transform.position = newposition;
        GameObject teleportobj = GameObject.Find("PfTeleport");
        teleportobj = (GameObject)Instantiate(teleportobj, newposition, Quaternion.identity);

        Teleport teleport = (Teleport)teleportobj.GetComponent("Teleport");
        teleport.played = false;
        _currentGrid.SetAnimVisibility(ref teleportobj, true);
    }

    public bool MoveAvatar(ref GridPlayer gridavatar, int direction)
    {

        if (mIdleMgr)
        {
            mIdleMgr.StopIdles();
        }

        // _controlMod rotates the input direction by one step. The result wraps within 0..3, so 0
        // - 1 becomes 3 and 3 + 1 becomes 0.
        int modifydirection = direction + _controlMod;
        if (modifydirection < 0)
        {
            modifydirection = 3;
        }

        if (modifydirection > 3)
        {
            modifydirection = 0;
        }

        return MoveAvatar(ref gridavatar, _controlDirX[modifydirection], _controlDirY[modifydirection], true);
    }

    // Because again, you can supply whatever you want and get an adjacency, this supplies an input based thing
    // Assumes no wall
    private bool MoveAvatar(ref GridPlayer gridavatar, int gridoffx, int gridoffy,  bool keypress)
    {
        // we're assuming you see nothing, presumed east
        int yawDegrees = 180;

        bool gototransition = false;
        uint period = 300;

        // Do a pre-move. (same as a loop below)
        int pre_newx = gridavatar._curLocX + gridoffx;
        int pre_newy = gridavatar._curLocY + gridoffy;

        // Only one move at a time. A move that is still playing blocks new input until its state
        // returns to 0.
        if (gridavatar._moveState > 0)
        {
            return false;
        }

        // If the position about to be stepped on is the exitnode, and the transitiontoid is not -1, we're transitioning to the next bit
        if (pre_newx >= 0 && pre_newy >= 0 && pre_newx < _currentGrid._gridWidth && pre_newy < _currentGrid._gridHeight)
        {
            if (_currentGrid._gridArray[pre_newx, pre_newy] == _currentGrid._exitNode && _currentGrid._transitionToTargetID != -1)
            {
                gototransition = true;
            }
        }

        // If you walk on the finisher tile, when it's finishing, you need to transition directly.. .this is an imperfect solution
        if (_currentGrid._gridArray[gridavatar._curLocX, gridavatar._curLocY] == _currentGrid._exitNode)
        {
            if (_currentGrid._endNodeDirection == 0.0f)
            {
                if (gridoffy == -1)
                {
                    GotoNextSub();
                    return false;
                }
            }
            else if (_currentGrid._endNodeDirection == Mathf.PI / 2)
            {
                if (gridoffx == -1)
                {
                    GotoNextSub();
                    return false;
                }
            }
            else if (_currentGrid._endNodeDirection == -Mathf.PI / 2)
            {
                if (gridoffx == 1)
                {
                    GotoNextSub();
                    return false;
                }
            }
        }

        // Bounds are checked before any array access, so a step off the grid just returns to idle.
        if (pre_newx < 0 || pre_newx >= _currentGrid._gridWidth || pre_newy < 0 || pre_newy >= _currentGrid._gridHeight)
        {
            Animation av_anims = AvAvatar.pAnimation;
            if (!av_anims.IsPlaying("Idle"))
            {
                //these don't set anything meaningful. only used when avatar switches
                AvAvatarAnimation lNewAnim = new AvAvatarAnimation("Idle");
                lNewAnim.mWrapMode = WrapMode.Loop;
                AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);
            }
            // We're done. This animation needs to get stopped, because at this point we're resetting
            return false;
        }

        // Why not check here for the game state? Any game state means an invalid move
        if (_currentGrid._gridArray[pre_newx, pre_newy] == null || _currentGrid._gridArray[pre_newx, pre_newy]._walkable == 0)
        {
            Animation av_anims = AvAvatar.pAnimation;
            if (!av_anims.IsPlaying("Idle"))
            {
                //these don't set anything meaningful. only used when avatar switches
                AvAvatarAnimation lNewAnim = new AvAvatarAnimation("Idle");
                lNewAnim.mWrapMode = WrapMode.Loop;
                AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);
            }
            return false;
        }

        if (!_currentGrid.CheckMoveTo(pre_newx, pre_newy))
        {
            Animation av_anims = AvAvatar.pAnimation;
            if (!av_anims.IsPlaying("Idle"))
            {
                //these don't set anything meaningful. only used when avatar switches
                AvAvatarAnimation lNewAnim = new AvAvatarAnimation("Idle");
                lNewAnim.mWrapMode = WrapMode.Loop;
                AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);
            }
            return false;
        }

        // Set the newx and newy in the grid
        gridavatar._curLocX = pre_newx;
        gridavatar._curLocY = pre_newy;

        // Setup the right forward vector for rotations
        if (gridoffx < 0)
        {
            yawDegrees = 90;
        }
        else if (gridoffx > 0)
        {
            yawDegrees = 270;
        }
        else if (gridoffy > 0)
        {
            yawDegrees = 0;
        }

        // FOR TRANSITION BIT
        int hoptime = 0;
        // Hop tiles and steps that lead into a transition start after a 100 ms delay, using the
        // hop animation and sound. Every keyboard or mouse step lasts 300 ms.
        if (_currentGrid._gridArray[gridavatar._curLocX, gridavatar._curLocY]._walkType == 1 || gototransition == true)
        {
            hoptime = 100;
            AvAvatarAnimation lNewAnim = new AvAvatarAnimation("Hop");
            lNewAnim.mWrapMode = WrapMode.Loop;
            AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);

            SnChannel.Play(mAudioClips[0], "SFX_Pool", true, _currentGrid.mGridManager.gameObject);
        }
        else
        {
            Animation av_anims = AvAvatar.pAnimation;
            AvAvatarAnimation lNewAnim = new AvAvatarAnimation("Walk");
            if (!av_anims.IsPlaying("Walk"))
            {
                lNewAnim.mWrapMode = WrapMode.Loop;
                AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);
            }
        }

        // for our next tile
        Vector3 target =
            _currentGrid._gridArray[gridavatar._curLocX, gridavatar._curLocY]._floorObj.transform.position;
        // Move, ai-path style

        MoveTo(ref gridavatar, gridavatar._avatar.transform.position, target, (int)period, hoptime);

        // Rotate avatar
        int rotation = (int)gridavatar._avatar.transform.eulerAngles.y;
        // Facing is set from a fixed yaw per direction: 90 for -X, 270 for +X, 0 for +Y and 180
        // otherwise.
        if (yawDegrees != rotation)
        {
            gridavatar._avatar.transform.localEulerAngles = Vector3.up * yawDegrees;
        }

        _lastMoveTime = Time.time * 1000.0f;

        return true;
    }

    public void SetupCamera()
    {
        if (mCurrentGameType == 0)
        {
            Vector3 campos = new Vector3(0f, 1.75f, 4.0f);
            mCamScript.SetCameraOffset(campos);
            mCamScript.SetTarget(_currentGrid._gridNPC._avatar.transform);
        }
        else
        {
            Vector3 campos = new Vector3(-1.8f, 1.0f, 1.0f);
            mCamScript.SetCameraOffset(campos);
            mCamScript.SetTarget(AvAvatar.pObject.transform);
            campos = new Vector3(0.0f, 4.0f, 3.1f);
            mCamScript.SetMoveToPosition(campos, 5.0f);
        }
    }

    // Everything is done, we just need to set the camera up and get an idle animation playing
    public void Enter()
    {
        // Setup the UI stuff
        UiItem uiObj = mUiGridScript.FindItemAt(0);
        uiObj.SetVisibility(true);
        uiObj = mUiGridScript.FindItemAt(1);
        uiObj.SetVisibility(true);

        // Given that the camera pans out, the intro doesn't really even need to happen unless we're going for it

        // Move avatar into position, play some animation, etc
        // Run fireworks, cut back to overhead camera

        // Move avatar to Position given
        _currentGrid._startGridY = _currentGrid._startGridY - 3; // move it away from the start tile but not too far for teleports, etc
        ResetAvatar();

        _allowInput = true;
        Transition(1000, 1, 2);

        if (_currentGrid != null)
        {
            _currentGrid.NotifyStartRoom();
        }
        // Set the camera up to be moving
        SetupCamera();

        if(_currentGrid._gridArray[_currentGrid._gridAvatar._curLocX, _currentGrid._gridAvatar._curLocY]._gameState == GGNODESTATE.eStart)
        {
            _currentGrid.StartGame();
        }

    }


    public void Exit(bool finished, bool teleport)
    {
        _currentGrid.EndGame(finished); // Level wide cleanup

        if (finished == true && mPreviousLevelName != null)
        {
            string levelName = null;
            if (mPreviousLevelName == "Jungle")
            {
                levelName = "JungleCaverns";
            }
            else if(mPreviousLevelName == "Town")
            {
                levelName = "CrystalCaverns";
            }

            // Add the gold star for the level and update the PfSceneDoor
            SceneData.AddGoldStar(levelName);
            TaskManager.CheckForTaskCompletion("GridPlay", "", "", "");
        }

        // Falls back to the head room unless the exit is both finished and a teleport.
        if (finished == false || teleport == false)
        {
            _currentGrid = _head; // Reset left over mess
        }

        // Hide the grid panel
        mUiGridScript.Show(false);

        // Reset the avatar to a generic animation
        AvAvatarAnimation lNewAnim = new AvAvatarAnimation("Idle");
        lNewAnim.mWrapMode = WrapMode.Loop;
        AvAvatar.pObject.BroadcastMessage("Animate", lNewAnim, SendMessageOptions.DontRequireReceiver);

        // Reset the process state - the avEndAnim finish will kick off this
        // not necessarily the right place to do it
        AvAvatarController lController = (AvAvatarController)AvAvatar.pObject.GetComponent("AvAvatarController");
        lController.enabled = true;

        SnChannel.StopAll();
        // Clears the saved reward so the next session starts without one.
        pRewardItem = "";
        AvAvatar.pStartLocation = "PfMarker_GridPlayExit";
        if (mPreviousLevelName != null)
        {
            // Stop everything in the level, avatar animation, grid thing
            _currentGrid._gridAvatar._state = AVATARSTATES.DONE;

            // Destroy current level and load old one
            RsResourceManager.LoadLevel(mPreviousLevelName);
        }
    }


    public void Transition(uint time, int direction, uint type)
    {
        _transitionStartTime = Time.time * 1000.0f;
        _transitionType = type;

        _transitionPeriod = time;
        _transitioning = direction;
    }

    public bool GotoNextSub()
    {
        // On the last room there is no next room, so the reward exit sequence plays instead.
        if (_currentGrid._next != null)
        {
            _currentGrid.NotifyEndRoom();
            _hideGridAtStart = _currentGrid;
            SubGrid nextsub = _currentGrid._next;
            _currentGrid = nextsub;
            mSubGrid = nextsub;

            // Copy the avatar from the last grids
            _currentGrid._gridAvatar = _hideGridAtStart._gridAvatar;
            _currentGrid._gridNPC = _hideGridAtStart._gridNPC;
            ResetAvatar();
            ResetCameraToRoom(false);
            _currentGrid.NotifyStartRoom();
            if (_currentGrid._autoWalkBetween)
            {
                // Assuming you're walking straight
                MoveAvatar(ref _currentGrid._gridAvatar, 0);
            }
            else if (_allowInput == false || _lastKey == -1)
            {
                _currentGrid._gridAvatar._avatar.animation.CrossFade("EngageIdleNorm", .5f);
            }

            return true;
        }
        else
        {
            DoRewardExitSequence();
            return false;
        }
    }

    public bool MoveNPCAvatar(ref GridPlayer gridavatar, int gridoffx, int gridoffy, int walktime, int startanimdelay, bool relativelocation, bool force)
    {
        // set up the fidget stuff
        NPCAvatar peir = (NPCAvatar)gridavatar._avatar.GetComponent("NPCAvatar");
        peir.SetFidgetOnOff(false);
        peir.ResetFidgetTimer();
        Debug.Log(">>>>>>>>>>>>>>\tOFF\tnpc.SetFidgetOnOff(false);");
        gridavatar._avatar.animation.Play("Hop");

        Debug.Log("FORCE PEIR TO PLAY HOP ANIMATION (0)");
        int pre_newx;
        int pre_newy;
        if (relativelocation)
        {
            pre_newx = gridavatar._curLocX + gridoffx;
            pre_newy = gridavatar._curLocY + gridoffy;
        }
        else
        {
            pre_newx = gridoffx;
            pre_newy = gridoffy;
        }

        // Do a pre-move. (same as a loop below)
        if (gridavatar._moveState > 0)
        {
            return false;
        }

        if (pre_newx < 0 || pre_newx >= _currentGrid._gridWidth || pre_newy < 0 || pre_newy >= _currentGrid._gridHeight)
        {
            return false;
        }

        // Why not check here for the game state? Any game state means an invalid move
        if (_currentGrid._gridArray[pre_newx, pre_newy] == null || _currentGrid._gridArray[pre_newx, pre_newy]._walkable == 0 && !force)
        {
            return false;
        }


        // Set the newx and newy in the grid
        gridavatar._curLocX = pre_newx;
        gridavatar._curLocY = pre_newy;

        // hits to this node are now available for this guy - Assuming he's using this crazy stuff to walk
        _currentGrid._gridArray[pre_newx, pre_newy]._hitcount++;


        Vector3 source = gridavatar._avatar.transform.position;

        Vector3 diff = _currentGrid._gridArray[pre_newx, pre_newy]._floorObj.transform.position - source;

        diff.Normalize();
        gridavatar._avatar.transform.forward = diff;

        Vector3 target =
            _currentGrid._gridArray[gridavatar._curLocX, gridavatar._curLocY]._floorObj.transform.position;

        MoveTo(ref gridavatar, source, target, walktime, startanimdelay);
        gridavatar._avatar.animation.Play("Hop");
        Debug.Log("FORCE PEIR TO PLAY HOP ANIMATION (1)");
        return true;
    }

    void MoveTo(ref GridPlayer gridplayer, Vector3 start, Vector3 target, int period, long startdelay)
    {
        gridplayer._moveObject = gridplayer._avatar;
        // Start time is in milliseconds and includes the delay. A 100 ms delay starts the move one
        // tenth of a second later.
        gridplayer._moveStartTime = Time.time * 1000.0f + startdelay;
        gridplayer._moveToStart = start;
        gridplayer._moveToTarget = target;
        gridplayer._movePeriod = (uint)period;
        gridplayer._moveState = 1; // 1 for playback, 2 means you're going past the node into the exitnode
    }

    void ResetAvatar()
    {
        // If the starting grid isn't the first one, we don't want a special start
        _currentGrid._gridAvatar._curLocX = _currentGrid._startGridX;
        _currentGrid._gridAvatar._curLocY = _currentGrid._startGridY;
        GameObject av = mSubGrid._gridAvatar._avatar;

        // place 
        Vector3 start = new Vector3();
        start = _currentGrid._gridArray[_currentGrid._gridAvatar._curLocX, _currentGrid._gridAvatar._curLocY]._floorObj.transform.position;
        av.transform.position = start;
        av.transform.localEulerAngles = Vector3.up * 180;
        SetCameraOrientation(ref mSubGrid, false);
    }

    // this is vestigial - the real camera we use doesn't have a movement pattern
    public void ResetCameraToRoom(bool resetcameraonspline)
    {
        if (_cameraSpline != null)
        {
            _cameraSpline = null;
        }
    }

    void UpdateCameraOnSpline(float val, bool offset)
    {
    }


    void SetCameraOrientation(ref SubGrid grid, bool snap)
    {
        // _cameraSpline is only ever cleared here, so this returns early and _controlMod stays as
        // it is.
        if (_cameraSpline == null)
        {
            return;
        }

        if (grid == null)
        {
            grid = _currentGrid;
        }

        // assumes a flat direction, NOT inclines or declines
        if (grid._roomType == 2 && grid._gridAvatar._curLocX != grid._startGridX)
        {
            _controlMod = -1;
        }
        else if (grid._roomType == 3 && grid._gridAvatar._curLocX != grid._startGridX)
        {
            _controlMod = 1;
        }
        else
        {
            _controlMod = 0;
        }

        // Orient using the end node of the grid
        Vector3 at = grid._endNode._floorObj.transform.forward;
        Vector3 up = grid._endNode._floorObj.transform.up;

        lastat.Normalize();
        at.Normalize();
        lastup.Normalize();
        up.Normalize();

        if (snap == false)
        {
            float thru = Time.time * 1000.0f;
            at = lastat + at * thru * 4.0f;
            up = lastup + up * thru * 4.0f;
        }
        else
        {
            lastat = at;
            lastup = up;
        }

        lastat = at;
        lastup = up;

        Vector3 p = grid._gridAvatar._avatar.transform.position;
        p.y = p.y + 3.0f; // assumes you're using PfUiCameraSetup

        Vector3 tmp = p - mCurrentCamera.transform.position;// get the diff, which gives us the forward

        mCurrentCamera.transform.forward = tmp;
        mCurrentCamera.transform.forward = up;
    }

    // Camera Pan
    void SetCameraExtents(float inc, float outc)
    {
        _cameraIn = inc;
        _cameraOut = outc;
        // Make sure the camera are at the incoming extents
        CameraMoveTo(_cameraIn, _cameraInTime);
    }


    // Move the camera to a position
    void CameraMoveTo(float dest, float period)
    {
        if (dest < _cameraPosition)
        {
            _cameraMoveState = -1;
        }
        else
        {
            _cameraMoveState = 1;
        }

        _cameraStartTime = Time.time * 1000.0f;
        _cameraStartPosition = _cameraPosition;
        _cameraDestPosition = dest;
        _cameraMoveTime = period;
    }

    void CameraSlice()
    {
        SetCameraOrientation(ref mSubGrid, false);

        if (_cameraMoveState != 0)
        {
            if (_cameraDestPosition != _cameraPosition)
            {
                float now = Time.time * 1000.0f;
                float diff = now - _cameraStartTime;
                // Progress is the elapsed fraction of the move time. At 1.5 s into a 1 s move it
                // goes over 1 and snaps to the destination.
                float current = diff / _cameraMoveTime;

                if (current > 1)
                {
                    _cameraPosition = _cameraDestPosition;
                    _cameraMoveState = 0;
                }
                else
                {
                    _cameraPosition = _cameraStartPosition + (((_cameraDestPosition - _cameraStartPosition) * current));
                }
                UpdateCameraOnSpline(_cameraPosition, false);
            }
        }

        // After the pan-back timeout with no moves and the camera at rest, the camera pans to the
        // outer extent.
        if (Time.time * 1000.0f > _lastMoveTime + _panCameraBackTimeout && _cameraMoveState == 0 && _cameraPosition != _cameraOut)
        {
            CameraMoveTo(_cameraOut, _cameraOutTime);
        }
    }

    float CreateMainStartNode()
    {
        mMainStartNode = new GridNode();
        mMainStartNode.Init();
        mMainStartNode.Create(ref mPfGameFloor, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
        mMainStartNode._walkable = 1;
        mMainStartNode._filled = 1;
        mMainStartNode._gameState = GGNODESTATE.eOff;

        MeshFilter mesh = (MeshFilter)mMainStartNode._floorObj.GetComponentInChildren(typeof(MeshFilter));

        // Grid spacing is the floor mesh's width in X, taken from local mesh bounds without the
        // object's scale.
        return mesh.mesh.bounds.size.x;
    }

    public void DoCreateSub(int gametype, ref SubGrid ioSubGrid, GridManager gm)
    {
        switch (gametype)
        {
            case 1:
            case 2:
                ioSubGrid = new GridGamePattern();
                ioSubGrid.mGridManager = gm;
                break;
            case 3:
                ioSubGrid = new GridGameFollowPattern();
                ioSubGrid.mGridManager = gm;
                break;
            case 9: // Both pierre / rack-jaw style and follow-the-leader-moth-style maze games
                ioSubGrid = new GridGameNPCMaze();
                ioSubGrid.mGridManager = gm;
                ((GridGameNPCMaze)ioSubGrid)._mazeGameType = 1;
                break;
            case 11:
                break;
            case 10:
                break;
        }

        // The first room becomes the head and starts at the main start node. Each later room is
        // appended at the tail and starts at its predecessor's end node.
        if (_head == null)
        {
            _head = ioSubGrid;
            GridNode startnode = mMainStartNode;
            _head._startNode = startnode;
            mLastStartNode = startnode;
            _currentGrid = _head;
        }
        else
        {
            SubGrid temp = _head;
            while (temp._next != null)
            {
                temp = temp._next;
            }

            temp._next = ioSubGrid;
            GridNode startnode = temp._endNode;
            temp._next._startNode = startnode;
            mLastStartNode = startnode;
            ioSubGrid = temp._next;
        }
    }
}
