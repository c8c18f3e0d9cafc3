/*
 * Runs the grocery-store screen: it loads question tables, builds a shopping ticket for the
 * current level, handles placing a picked food in the cart, and advances play through a chain of
 * audio clips. Initialize wires sibling components, hides the UI, reads stars and requests the
 * question table. The load callback, on success or error, sets mLevel and mNeedTicket so that the
 * next Update generates a ticket. SetFood stores the chosen food in mSelected and turns the cursor
 * into its picture. PlaceFood offers that food to the level's questions and either plays the place
 * sound or flies the picture back. OnSnEvent reacts to each finished clip by playing the next one,
 * awarding stars or re-enabling input.
 */
using System.Collections.Generic;

using UnityEngine;

public class UiGroceryStore : UiInterface
{
  public TextAsset _TutorialTextAsset;
  
  public GrLevelQuestion[] _Questions;
  public int _StarsPerLevel = 10;
  public Texture2D[] _FoodIcons;
  public AudioClip[] _FoodIconSound;
    
  public GsSoundFXList _UISoundFXs;

  public int mCompletedRounds = 0;
  public UiMenu[] mFoodMenus;
  public UiItem mCustomCursor = null;

  public GrFoodSelection mSelected;
  public UiCartMenu mCartMenu;
  
  /// <summary>
  /// Set once the questions are ready; Update generates a ticket and clears it, but only when
  /// mLevel is not negative.
  /// </summary>
  bool mNeedTicket = false;
  public int mLevel = -1;
  public bool mInMission = true;

  UiItem mFlyBackItem = null;

  public CoIdleManager mIdleMgr = null;
  public UiGroceryMain mMainUI = null;
  public UiGroceryPopUp mPopup = null;

  public void PlayVO(AudioClip clip)
  {
    SnChannel.Play(clip, "VO_Pool", 100, true, gameObject);
  }

  public void PlayFX(AudioClip clip)
  {
    SnChannel.Play(clip, "SFX_Pool", 100, true, gameObject);
  }

  public void OnMainTableLoadingEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, System.Object inObject)
  {
    switch (inEvent)
    {
      case RsResourceLoadEvent.START:
        break;
      case RsResourceLoadEvent.COMPLETE:
        Dictionary<string, UtTable> tableCollections = new Dictionary<string, UtTable>();
        UtDataIO.TableCollectionResAssign((byte[])inObject, tableCollections);

        // Every level uses six items per category, and _Questions needs at least six entries; a
        // table name missing from the dictionary throws.
        _Questions[0].LoadFromTable(6, tableCollections["tnGroceryLevel01"]);
        _Questions[1].LoadFromTable(6, tableCollections["tnGroceryLevel02"]);
        _Questions[2].LoadFromTable(6, tableCollections["tnGroceryLevel03"]);
        _Questions[3].LoadFromTable(6, tableCollections["tnGroceryLevel04"]);
        _Questions[4].LoadFromTable(6, tableCollections["tnGroceryLevel05"]);
        _Questions[5].LoadFromTable(6, tableCollections["tnGroceryLevel06"]);

        mNeedTicket = true;
        RsResourceManager.DestroyLoadScreen();
        SetVisibility(true);
        // Level = stars / stars per level, so 25 stars at 10 per level gives level 2;
        // GenerateTicket clamps it to the last level.
        mLevel = mCompletedRounds / _StarsPerLevel;
        Debug.Log("!!!Grocery question table downloaded successfully.");
        // The first-time tutorial is tried first, and the revisit tutorial runs only if that one
        // does not start.
        if (!TutorialManager.StartTutorial(_TutorialTextAsset, "tnGroceryStoreFirstTime", true))
          TutorialManager.StartTutorial(_TutorialTextAsset, "tnGroceryStoreRevisit", false);

        break;
      case RsResourceLoadEvent.ERROR:
        // On error the inspector-set questions are used; mLevel is set here so Update builds a
        // ticket from them.
        mNeedTicket = true;
        RsResourceManager.DestroyLoadScreen();
        SetVisibility(true);
        mLevel = mCompletedRounds / _StarsPerLevel;
        Debug.LogWarning("Using default grocery question table.");
        break;
    }
  }

  public override void Initialize()
  {
    SceneData.Init("GroceryStore");

    base.Initialize();
    // Four slots indexed by GrFoodType, which each food menu fills in its own Initialize.
    mFoodMenus = new UiMenu[4];
    mMainUI = (UiGroceryMain)this.gameObject.GetComponent("UiGroceryMain");
    mMainUI.mGroceryUI = this;
    mPopup = (UiGroceryPopUp)this.gameObject.GetComponent("UiGroceryPopUp");
    mIdleMgr = (CoIdleManager)this.gameObject.GetComponent("CoIdleManager");
    mIdleMgr.StartIdles();

    foreach (GrLevelQuestion gq in _Questions)
    {
      // Uses the same items per category as LoadFromTable, so the inspector-set questions also
      // work if the load fails.
      gq.mNumItems = 6;
    }

    SetVisibility(false);

    mNeedTicket = false;
    LoadStatus();
    RsResourceManager.Load("RS_DATA/TbGroceryQuestions.xml", new RsResourceEventHandler(this, "OnMainTableLoadingEvent"));
  }

  public void LoadStatus()
  {
    mCompletedRounds = SceneData.GetGoldStars("GroceryStore");
    // A negative level keeps Update from building a ticket until the table load callback sets the
    // level.
    mLevel = -1;
  }

  public void GenerateTicket()
  {
    mLevel = mCompletedRounds / _StarsPerLevel;
    if (mLevel >= _Questions.Length)
    {
      mLevel = _Questions.Length - 1;
    }
    Debug.Log("***********Current grocery level = " + mLevel);
    _Questions[mLevel].GenerateQuestions(this);
    mCartMenu.ClearCart();
    mIdleMgr.ResetIdles();
  }

  public void SetFood(GrFoodType ft, int idx, UiItem item, AudioClip nameClip, AudioClip nameSClip)
  {
    mCartMenu.SetInteractive(true);
    mIdleMgr.ResetIdles();

    mSelected.mType = ft;
    mSelected.mIndex = idx;
    mSelected.mTexture = GetItemTexture(ft, idx);
    mSelected.mNameSound = nameClip;
    mSelected.mNameSoundS = nameSClip;
    mSelected.mCartMenu = mCartMenu;
    // The center of the item's menu rect is kept as the spot a rejected food flies back to.
    Rect rt = mFoodMenus[(int)ft].GetMenuItemRect(idx);
    mSelected.mPos.x = rt.x + rt.width * 0.5f;
    mSelected.mPos.y = rt.y + rt.height * 0.5f;

    UiCursorManager.SetCursor("Custom", true);
    mCustomCursor.SetTexture(mSelected.mTexture);
    mCustomCursor.SetCenterReg(true);
    mCustomCursor.SetScaleInPixels(100.0f, 100.0f);
    UiCursorManager.SetDefaultCursor("Custom", true);
  }

  public bool PlaceFood()
  {
    mIdleMgr.StopIdles();
    // An index of -1 means nothing is held, and it is set back to -1 after every placement.
    if (mSelected.mIndex == -1)
      return false;

    // Input stays off until the sound chain in OnSnEvent calls EnableUI.
    SetInteractive(false);
    mMainUI.SetInteractive(false);
    mCartMenu.SetInteractive(false);

    // Cleared before the questions see the food, so a true left over from an earlier try cannot
    // pick the no-more sound.
    mSelected.mEnough = false;
    bool rt = _Questions[mLevel].PlaceFood(mSelected);

    if (rt)
    {
      PlayFX(_UISoundFXs._Place);
    }
    else
    {
      PlayFX(_UISoundFXs._Wrong);
      // One fly-back item is created on first use and reused afterwards.
      if (mFlyBackItem == null)
      {
        mFlyBackItem = mMainUI.AddItem(mSelected.mTexture, 0, 0, 1);
        mFlyBackItem.SetCenterReg(true);
      }
      else
      {
        mFlyBackItem.SetVisibility(true);
        mFlyBackItem.SetTexture(mSelected.mTexture);
      }
      Vector2 v2Start = UiCursorManager.GetCursorPos();
      Vector3 start = new Vector3(v2Start.x, v2Start.y, 0);
      Vector3 end = new Vector3(mSelected.mPos.x, mSelected.mPos.y, 0);
      float dist = Vector3.Distance(start, end);
      // The duration scales with distance at 1000 units per second, so a distance of 500 takes 0.5
      // seconds.
      mFlyBackItem.MoveTo(start, end, dist / 1000.0f);
    }

    mSelected.mIndex = -1;
    UiCursorManager.SetDefaultCursor("Arrow", true);
    return rt;
  }

  public AudioClip GetItemSound(GrFoodType ft, int idx)
  {
    int fidx = (int)ft;
    // A negative index means the whole category, which uses the category sound or icon.
    if (idx >= 0)
    {
      return mFoodMenus[fidx].FindItemAt(idx).GetToolTipSoundClip();
    }
    else
    {
      return _FoodIconSound[fidx];
    }
  }

  public Texture GetItemTexture(GrFoodType ft, int idx)
  {
    int fidx = (int)ft;
    if (idx >= 0)
    {
      return mFoodMenus[fidx].FindItemAt(idx).GetTexture();
    }
    else
    {
      return _FoodIcons[fidx];
    }
  }

  public override void Update()
  {
    base.Update();

    // The custom cursor is created once, on the first frame, and SetFood reuses it.
    if (mCustomCursor == null)
    {
      mCustomCursor = UiCursorManager.AddTextureCursor("Custom", null, 0.0f, 0.0f, false);
      UiCursorManager.SetDefaultCursor("Arrow", true);
    }

    if (mNeedTicket && mLevel >= 0)
    {
      mNeedTicket = false;
      GenerateTicket();
    }
  }

  public void EnableUI()
  {
    mIdleMgr.StartIdles();
    SetInteractive(true);
    mMainUI.SetInteractive(true);
    // The cart stays off until a food is picked, and SetFood turns it on.
    mCartMenu.SetInteractive(false);
  }

  public void OnSnEvent(SnEvent snEvent)
  {
    // Only finished or stopped clips advance the chain.
    if (snEvent.mType != SnEventType.COMPLETE && snEvent.mType != SnEventType.STOP)
      return;

    // For a placed food the chain runs _Place, then the spoken count, then the food name, then
    // either _Done or re-enabled input. _Done adds a star and plays GreatJobStar or GreatJob.
    if (snEvent.mClip == _UISoundFXs._Done)
    {
      mCompletedRounds++;
      SceneData.AddGoldStar("GroceryStore");
      if (mInMission)
      {
        PlayVO(_UISoundFXs._GreatJobStar);
      }
      else
      {
        PlayVO(_UISoundFXs._GreatJob);
      }
    }
    else if (snEvent.mClip == _UISoundFXs._GreatJobStar)
    {
      // Clearing mInMission means later completions play GreatJob, which leads straight to a new
      // ticket.
      mInMission = false;
      mPopup.Show(true);
    }
    else if (snEvent.mClip == _UISoundFXs._GreatJob)
    {
      EnableUI();
      GenerateTicket();
    }
    else if (snEvent.mClip == _UISoundFXs._Wrong)
    {
      // Both NoMore and Oopse lead back to EnableUI when they finish.
      if (mSelected.mEnough)
      {
        PlayFX(_UISoundFXs._NoMore);
      }
      else
      {
        PlayVO(_UISoundFXs._Oopse);
      }
    }
    else if (snEvent.mClip == _UISoundFXs._NoMore)
    {
      EnableUI();
    }
    else if ( snEvent.mClip == _UISoundFXs._Oopse)
    {
      EnableUI();
    }
    else if (snEvent.mClip == mSelected.mNameSound)
    {
      // Cleared first so this branch cannot match a later clip until a new food is picked.
      mSelected.mNameSound = null;
      if (_Questions[mLevel].IsAllMet())
      {
        PlayFX(_UISoundFXs._Done);

        if (TaskManager.CheckForTaskCompletion("Creative", "GroceryStore", "", "") != null)
        {
          TaskManager.pInstance.SaveQuestData();
        }
      }
      else
      {
        EnableUI();
      }
    }
    else if (snEvent.mClip == _UISoundFXs._Place)
    {
      // GetNumPlaced must be at least 1 to index the number clips.
      PlayVO(_UISoundFXs._Number[mSelected.GetNumPlaced() - 1]);
    }
    else
    {
      // When a spoken number finishes, the food's name plays next.
      foreach (AudioClip ac in _UISoundFXs._Number)
      {
        if (ac == snEvent.mClip)
        {
          PlayVO(mSelected.mNameSound);
        }
      }
    }
  }
}
