/*
 * Runs the pet grooming screen, where the player soaps, brushes, showers and dresses the pet shown
 * in front of a dedicated camera. Initialize hides the UI and starts the bath loader,
 * BundleAllBathLoaded fills the sound list and starts the hat loader, and BundleAllHatLoaded shows
 * the UI and sets mDataReady, which Update waits for. The first ready frame of Update places the
 * pet and sets up the camera and cursor. After that, Update moves the shower chain and keeps the
 * bubble spot over the pet's head. Clicks on the spot stamp suds, brush or remove a hat depending
 * on the selected tool, and three stamps allow a shower whose fade-out ends in EndColorBlendTo.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiPetGroom : UiInterface
{
    public TextAsset _TutorialTextAsset;

    public Camera _Camera;

    /// <summary>
    /// Filled by BundleAllBathLoaded; the clips are null until that bundle callback has run.
    /// </summary>
    private PgSoundFXList _UISoundFXs = new PgSoundFXList();

    /// <summary>
    /// Uniform scale applied to the pet while grooming; mOldPetScale keeps its previous x scale so
    /// the Back button can restore it.
    /// </summary>
    public float _PetScale = 0.9f;

    private float mOldPetScale;

    /// <summary>
    /// False until Update has done its one-time scene setup; the Back button resets it so the next
    /// visit sets up again.
    /// </summary>
    private bool mCameraSwitched;

    public MenuPetBath mBathMenu;
    public MenuPetHat mHatMenu;

    private PsPet mPet;

    private PetShampooItemData mCurShampoo;
    private PetBrushItemData mCurBrush;

    private UiItem mCursor;

    private UiItem mBubbleSpot;
    
    /// <summary>
    /// Sud texture of the current shampoo; when it is non-null, clicks on the bubble spot stamp
    /// suds instead of brushing.
    /// </summary>
    private Texture mStampTexture;

    /// <summary>
    /// Upper bound on sud stamps kept as children of the bubble spot; past it, stamps are recycled.
    /// </summary>
    private int mMaxNumSuds = 15;
    private List<UiItem> mBubbleList = new List<UiItem>();

    /// <summary>
    /// Set when the shower's last fade ends so that Update, not the fade callback, clears the
    /// bubble spot's children.
    /// </summary>
    private bool mClearBubbleList;

    private Transform mPullChainObj;
    private float mPullMoveSpeed = 0.7f;
    public ObClickable mPullChainClick;

    /// <summary>
    /// Vertical chain speed in world units per second: negative while pulled down, positive while
    /// returning, zero at rest.
    /// </summary>
    private float mPullSpeed;
    private float mPullStartY;
    private float mPullEndY;

    /// <summary>
    /// Pixel size of each sud stamp; half of it is used as the stamp radius in the bounds test.
    /// </summary>
    private float mStampW = 64f;

    /// <summary>
    /// Counts sud stamps since the last shower; three are required before a click can start the
    /// shower.
    /// </summary>
    private int mSoapTimes;

    private CoIdleManager mIdleMgr;

    public PetBathBundleLoader mBBundleLoader;
    public PetHatBundleLoader mHBundleLoader;

    /// <summary>
    /// Gate for Update: stays false until both bath and hat bundles have been handled.
    /// </summary>
    private bool mDataReady;


    //BUNDLE ASSIGNMENTS

    public void BundleAllBathLoaded(RsBundle bd)
    {
        // Dialogue clips for the pet's reactions, loaded by name from the bath bundle.
        _UISoundFXs._BrushNotLike = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGBrushDoesntLike");
        _UISoundFXs._BrushLike = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGBrushLike");
        _UISoundFXs._HatGood = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGHatGoodFeedback");
        _UISoundFXs._HatRemove = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGHatRemove");
        _UISoundFXs._NewContent = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGNewContent");
        _UISoundFXs._RinceNoSoap = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGRinseNoSoap");
        _UISoundFXs._SoapNotLike = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGSoapDoesntLike");

        //Sound FX

        _UISoundFXs._AddHat = CoBundleLoader.LoadAudioClip(bd, "SndPetGroomingAddHat");

        // Three soap variants, one of which is picked at random on each stamp.
        _UISoundFXs._AddSoap = new AudioClip[3];
        _UISoundFXs._AddSoap[0] = CoBundleLoader.LoadAudioClip(bd, "SndPetGroomingApplySoap01");
        _UISoundFXs._AddSoap[1] = CoBundleLoader.LoadAudioClip(bd, "SndPetGroomingApplySoap02");
        _UISoundFXs._AddSoap[2] = CoBundleLoader.LoadAudioClip(bd, "SndPetGroomingApplySoap03");

        _UISoundFXs._PetIsClean = CoBundleLoader.LoadAudioClip(bd, "SndPetGroomingPetIsClean");
        _UISoundFXs._Shake = CoBundleLoader.LoadAudioClip(bd, "SndPetGroomingPetShaking");
        _UISoundFXs._PullLevel = CoBundleLoader.LoadAudioClip(bd, "SndPetGroomingPullLever");
        _UISoundFXs._Shower = CoBundleLoader.LoadAudioClip(bd, "SndPetGroomingShower");

        //IDLE VO

        _UISoundFXs._ReadyShower = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGFlashChain");

        // Idle help lines handed to the idle manager; ShuffleIdles and StartIdles only run later,
        // in BundleAllHatLoaded.
        mIdleMgr._VOs = new AudioClip[4];

        mIdleMgr._VOs[0] = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGHelp");
        mIdleMgr._VOs[1] = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGHelp02");
        mIdleMgr._VOs[2] = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGHelp03");
        mIdleMgr._VOs[3] = CoBundleLoader.LoadAudioClip(bd, "DlgHopsPGHelp04");


        // The hat loader is started only after the bath bundle has loaded, so the two loads run
        // one after the other.
        mHBundleLoader = new PetHatBundleLoader();
        mHBundleLoader.SetLocked(true);
        mHBundleLoader.mMainUI = this;
        mHBundleLoader.LoadMainTable("RS_DATA/TbPetKits.xml", "tnPetUnlocks");

    }

    public void BundleAllHatLoaded()
    {

        // Last step of loading: idle voice lines start, the UI appears and Update is unblocked.
        mIdleMgr.ShuffleIdles();
        mIdleMgr.StartIdles();

        SetVisibility(true);
        mDataReady = true;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Reserves room for the sud stamp limit up front.
        mBubbleList.Capacity = mMaxNumSuds;

        // The bubble spot is a 256x256 centre-registered hot spot that Update keeps over the pet's
        // head and that collects sud stamps as child items.
        mBubbleSpot = AddButton(new Rect(0f, 0f, 256f, 256f), 7);
        mBubbleSpot.SetCenterReg(true);

        mBubbleSpot.SetHotSpotVisible(true);

        mClearBubbleList = false;

        mPullChainObj = GameObject.Find("GroomHandle").transform;

        mPullChainClick = (ObClickable)mPullChainObj.gameObject.GetComponent("ObClickable");

        mIdleMgr = (CoIdleManager)gameObject.GetComponent("CoIdleManager");

        // The UI stays hidden and Update stays idle until the bundle callbacks set this back to
        // true.
        mDataReady = false;

        SetVisibility(false);

        mBBundleLoader = new PetBathBundleLoader();
        mBBundleLoader.SetLocked(true);
        mBBundleLoader.mMainUI = this;
        mBBundleLoader.LoadMainTable("RS_DATA/TbPetKits.xml", "tnPetUnlocks");
    }

    public override void Update()
    {
        if (!mDataReady)
        {
            return;
        }

        if (!mCameraSwitched)
        {
            // The intro tutorial is tried first; if it does not start, the shorter return tutorial
            // is tried.
            if (!TutorialManager.StartTutorial(_TutorialTextAsset, "tnPetGroomIntro", true, 12))
            {
                TutorialManager.StartTutorial(_TutorialTextAsset, "tnPetGroomReturn", false, 12);
            }

            mCameraSwitched = true;
        
            _Camera.gameObject.active = true;
        
			RsResourceManager.DestroyLoadScreen();
			
            // Pauses the pet's dirt timer while grooming; the Back button unpauses it.
            PsPet._DirtyTimerPaused = true;
            GameObject petMarker = GameObject.Find("PfMarker_PetGroom");

            GameObject pet = GameObject.Find("Pet");

            mPet = (PsPet)pet.GetComponent("PsPet");
            mPet._FollowAvatar = false;
            mPet.SetState(Character_State.idle);
            mPet.Initialize(_Camera, 0);
            // The previous scale is saved before the pet is rescaled and moved onto the grooming
            // marker.
            mOldPetScale = pet.transform.localScale.x;
            pet.transform.localScale = new Vector3(_PetScale, _PetScale, _PetScale);
            pet.transform.position = petMarker.transform.position;
            pet.transform.rotation = petMarker.transform.rotation;
                    
            UiCursorManager.SetDefaultCursor("Arrow", true);

            // The groom cursor item is looked up by name and only created when missing, so return
            // visits reuse it.
            mCursor = UiCursorManager.FindCursorItem("GroomCursor");

            if (mCursor == null)
            {
                mCursor = UiCursorManager.AddTextureCursor("GroomCursor", null, 0f, 0f, false);
            }

            mPullSpeed = 0f;

            // Consumes the input of this setup frame so the click that opened the screen does not
            // also act on it.
            MarkInputProcessed();
            Input.ResetInputAxes();
        }

        //Move chain

        if (mPullSpeed != 0f)
        {
            Vector3 newpos = mPullChainObj.position;

            newpos.y += (mPullSpeed * Time.deltaTime);

            // The chain goes down until it reaches mPullEndY, 0.3 units below its start, then
            // reverses. At the 0.7 speed set by OnClick, that takes about 0.43 s each way.
            if (mPullSpeed < 0f && newpos.y <= mPullEndY)
            {
                newpos.y = mPullEndY;
                mPullSpeed = -mPullSpeed;
            }
            else if (mPullSpeed > 0f)
            {
                // On the way up the test uses the position before this frame's step, then clamps
                // to the start height and stops the chain.
                if (mPullChainObj.position.y >= mPullStartY)
                {
                    newpos.y = mPullStartY;
                    mPullSpeed = 0f;
                }
            }

            mPullChainObj.position = newpos;
        }

        //Set Bubble spot



        Vector3 screenPos = _Camera.camera.WorldToScreenPoint(mPet.GetHeadPosition());

        // WorldToScreenPoint counts y from the bottom, so it is flipped to top-down before
        // converting to GUI space.
        Vector2 gui_point = new Vector2(screenPos.x, Screen.height - screenPos.y);

        gui_point = ScreenToGUIPoint(gui_point);

        // Keeps the spot 40 GUI units above the projected head point.
        mBubbleSpot.SetPosition(gui_point.x, gui_point.y - 40f);


        // The space key runs the same shower logic as a click.
        if (Input.GetKeyUp("space"))
        {
            OnClick(gameObject);
        }

        if (mClearBubbleList)
        {
            mClearBubbleList = false;
            mBubbleSpot.ClearChildItems();
        }

        base.Update();

    }

    /// <summary>
    /// Starts the shower once three suds have been stamped. Otherwise the pet reacts negatively and
    /// the rinse-without-soap line plays.
    /// </summary>
    public void OnClick(GameObject obj)
    {		
		Debug.LogError("ON CLICKED");

        if (_NotInteractive)
        {
            return;
        }

        if (mSoapTimes >= 3)
        {
            mSoapTimes = 0;
            SetInteractive(false);

            // All stamps fade to transparent. The first one takes 6.2 s instead of 6.0 s, so its
            // fade finishes last, and EndColorBlendTo treats it as the end of the shower.
            for (int i = 0, imax = mBubbleSpot.GetNumChildren(); i < imax; ++i)
            {
                if (i == 0)
                {
                    mBubbleSpot.FindChildItemAt(i).ColorBlendTo(Color.white, new Color(1.0f, 1.0f, 1.0f, 0f), 6.2f);
                }
                else
                {
                    mBubbleSpot.FindChildItemAt(i).ColorBlendTo(Color.white, new Color(1.0f, 1.0f, 1.0f, 0f), 6.0f);
                }
            }

            transform.root.gameObject.animation["Wash"].wrapMode = WrapMode.Once;
                        
            transform.root.gameObject.animation.CrossFade("Wash");

            // Drops the current tool so no further stamping or brushing happens during the shower.
            ClearToolSelection();

            SnChannel.Play(_UISoundFXs._Shower, "SFX_Pool", false, null);

            // Starts the chain moving down from where it is now; Update handles the return trip
            // and stops it.
            mPullSpeed = -mPullMoveSpeed;

            mPullStartY = mPullChainObj.position.y;

            mPullEndY = mPullChainObj.position.y - 0.3f;

            TaskManager.CheckForTaskCompletion("PetNurture", "Groom", "", "");
        }
        else
        {
            mPet.PlayAnim("NavReactNegative", 0, 1.0f);
            SnChannel.Play(_UISoundFXs._RinceNoSoap, "VO_Pool", false, null);
        }

    }

  
    /// <summary>
    /// Each click resets the idle timer. After the base class handles the click, the named buttons
    /// and the bubble spot are handled here.
    /// </summary>
    public override void ProcessClicked(UiItem item)
    {
        mIdleMgr.ResetIdles();
        base.ProcessClicked(item);

        if (item.GetName() == "HelpBtn")
        {
            mIdleMgr.OnIdlePlay();
        }
        else if (item.GetName() == "BackBtn")
		{
            // Back undoes the grooming setup: it restores the pet's scale, hides and drops the
            // suds, resumes the dirt timer, stops the chain and voice lines, then leaves for the
            // Petland level at the groom exit marker.
            ClearToolSelection();

            mCameraSwitched = false;
            gameObject.active = false;

            SetInteractive(false);
                        
            UiCursorManager.SetDefaultCursor("Arrow", true);

            mPet.gameObject.transform.localScale = new Vector3(mOldPetScale, mOldPetScale, mOldPetScale);

            mSoapTimes = 0;
            for(int i = 0, imax = mBubbleSpot.GetNumChildren(); i < imax; ++i)
            {
                mBubbleSpot.FindChildItemAt(i).SetVisibility(false);
            }
            mBubbleSpot.ClearChildItems();

            PsPet._DirtyTimerPaused = false;

            mPullSpeed = 0f;

            SnChannel.StopPool("VO_Pool");

            TutorialManager.StopTutorials();

            AvAvatar.pStartLocation = "PfMarker_PetGroomExit";

            RsResourceManager.LoadLevel("Petland");
        }
        else if (item == mBubbleSpot)
        {
            // Mouse y is flipped to top-down to match the GUI coordinates of the bubble spot.
            Vector2 gui_point = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

            Vector2 bubble_origin = mBubbleSpot.GetPosition();

            if (mStampTexture != null) //STAMP SOAP ON HEAD
            {
                gui_point = ScreenToGUIPoint(gui_point);

                // With the spot's 256-pixel area centred on its origin, the test keeps a 64-pixel
                // stamp fully inside the 128 radius. For example, a click 90 units away passes (90
                // + 32 < 128), and one 100 units away does not.
                if ((Vector2.Distance(bubble_origin, gui_point) + mStampW * 0.5f) < 128f) //make sure we're in bounds
                {
                    //Soap Stamping

                    UiItem newstamp = null;

                    // At 15 stamps, the child at index 0 is taken out, reset to opaque white with
                    // the current texture, and added again instead of creating a new item.
                    if (mBubbleSpot.GetNumChildren() == mMaxNumSuds)
                    {//we're going to remove the first element in the chain and reuse it to avoid recreation.

                        newstamp = mBubbleSpot.FindChildItemAt(0);

                        mBubbleSpot.RemoveChildItem(newstamp);

                        newstamp.SetBlendColor(Color.white);

                        newstamp.SetVisibility(true);

                        newstamp.SetTexture(mStampTexture);
                    }
                    else
                    {
                        newstamp = new UiItem(mStampTexture, 0f, 0f, 3);
                        newstamp.SetScaleInPixels(mStampW, mStampW);
                        newstamp.SetCenterReg(true);
                        newstamp.SetInteractive(false);
                    }

                    mBubbleSpot.AddChildItem(newstamp);

                    // Stamp positions are stored relative to the bubble spot, so the suds follow
                    // the head as Update moves the spot.
                    newstamp.SetPosition(gui_point.x - bubble_origin.x, gui_point.y - bubble_origin.y);
                    SnChannel.Play(_UISoundFXs._AddSoap[Random.Range(0, _UISoundFXs._AddSoap.Length)], "SFX_Pool", false, null);
                    mSoapTimes++;

                    // The shower voice line plays only on the third stamp, not on later ones.
                    if (mSoapTimes == 3)
                    {
                        SnChannel.Play(_UISoundFXs._ReadyShower, "VO_Pool", false, null);
                    }
                }
            }
            else if (mCurBrush != null) //BRUSH THE PET
            {
                // The brush branch runs only when no shampoo is selected, because SetBrush clears
                // mStampTexture. A click more than 50 units below the spot counts as the body, and
                // any other click counts as the head.
                if (mCurBrush.PetLiked(mPet.GetPetType()))
                {
                    if ((gui_point.y - bubble_origin.y) > 50f)
                    {
                        mPet.PlayAnim("NavRubReactBody", 0, 1.0f);
                    }
                    else
                    {
                        mPet.PlayAnim("NavRubReactHead", 0, 1.0f);
                    }
                    SnChannel.Play(_UISoundFXs._BrushLike, "VO_Pool", false, null);
                }
                else
                {
                    mPet.PlayAnim("NavReactNegative", 0, 1.0f);
                    SnChannel.Play(_UISoundFXs._BrushNotLike, "VO_Pool", false, null);
                }
            }
            else if (mSelectedMenu == mHatMenu) //REMOVE THE CURRENT HAT
            {
                // With the hat menu selected, only clicks more than 65 units below the spot take
                // the hat off, and the removal is saved at once.
                if ((gui_point.y - bubble_origin.y) > 65f)
                {
                    SnChannel.Play(_UISoundFXs._AddHat, "SFX_Pool", false, null);
                    mPet.SetHat(null, "", "");
                    mPet.SaveAsCurrent();
                }
            }
        }
    }

    /// <summary>
    /// Called when a stamp's fade ends. Each stamp is hidden, and only the item at index 0, which
    /// fades longest, finishes the shower: it sets cleanliness to 1, plays the shake, restores
    /// interaction and asks Update to clear the stamps.
    /// </summary>
    public override void EndColorBlendTo(UiItem item)
    {
        item.SetBlendColor(Color.white);
        item.SetVisibility(false);

        if (mBubbleSpot.FindChildItemIndex(item) == 0)
        {
            transform.root.gameObject.animation["Still"].wrapMode = WrapMode.Loop;

            transform.root.gameObject.animation.CrossFade("Still");

            mPet.SetCleaness(1f, true);
            mPet.PlayAnim("NavShakeFur", 0, 1.0f);
            SnChannel.Play(_UISoundFXs._PetIsClean, "SFX_Pool", false, null);
            SetInteractive(true);
			
			mClearBubbleList = true;
        }
    }

    /// <summary>
    /// Instantiates the hat prefab and applies its optional texture. The pet receives the hat with
    /// its prefab and texture resource paths in "bundle/name" form and is saved at once.
    /// </summary>
    public void SetHat(PetHatItemData hat)
    {
        hat.InstanceData();

        Transform hat_instance = (Transform)GameObject.Instantiate(
            hat._Object,
            Vector3.zero,
            Quaternion.identity);

        if (hat._Texture != null)
        {
            UtUtilities.SetObjectTexture(hat_instance.gameObject, 0, hat._Texture);
        }

        mPet.SetHat(hat_instance, hat._PrefabResBundleName + "/" + hat._PrefabResName, hat._TextureResBundleName + "/" + hat._TextureResName);
                
        mPet.SaveAsCurrent();

        SnChannel.Play(_UISoundFXs._HatGood, "VO_Pool", false, null);
        SnChannel.Play(_UISoundFXs._AddHat, "SFX_Pool", false, null);

        TaskManager.CheckForTaskCompletion("PetNurture", "DressUp", "", "");
    }

    /// <summary>
    /// Selecting a shampoo clears the brush and turns on sud stamping with that shampoo's sud
    /// texture.
    /// </summary>
    public void SetShampoo(PetShampooItemData sd)
    {
        mCurBrush = null;
        mCurShampoo = sd;

		Debug.Log("Shampoo cursor is " + mCurShampoo._CursorTex.name );
		
        mCursor.SetTexture(mCurShampoo._CursorTex);

        UiCursorManager.SetDefaultCursor("GroomCursor", true);

        mStampTexture = mCurShampoo._SudTex;
    }

    /// <summary>
    /// Selecting a brush clears the shampoo and the stamp texture, so bubble-spot clicks go to the
    /// brush branch.
    /// </summary>
    public void SetBrush(PetBrushItemData sd)
    {
        mCurShampoo = null;
        mCurBrush = sd;

        mCursor.SetTexture(mCurBrush._CursorTex);

		Debug.Log("Brush cursor is " + mCurBrush._CursorTex.name);
        UiCursorManager.SetDefaultCursor("GroomCursor", true);

        mStampTexture = null;
    }

    /// <summary>
    /// Resets to no tool and the arrow cursor; used by Back and at the start of a shower.
    /// </summary>
    public void ClearToolSelection()
    {
        mCurShampoo = null;
        mCurBrush = null;
        UiCursorManager.SetDefaultCursor("Arrow", true);

        mStampTexture = null;
    }
}
