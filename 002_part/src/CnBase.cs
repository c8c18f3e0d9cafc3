using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Drives one round: loads reveal data, then the asset bundle, then content, in that order through
/// callbacks, and routes every VO completion through OnSnEvent.
/// </summary>
public class CnBase : MonoBehaviour
{
    //in and out
    public GameObject[]  _ItemList;     //total items
    public GameObject[]  _SlotList;     //total clickable items
    protected CoIdleManager mIdleMgr;
    protected AudioClip mRhyme;

    public AudioClip _LongIntroVO;                              //this is the audio played the first time this lesson is run
    public AudioClip _ShortIntroVO;                             //this is a truncated version of the Intro VO, played on subsequent run-throughs
    public AudioClip _DirectionsVO;                             //this is the audio that will play when student clicks the HELP button
    public AudioClip[] _CorrectVOs;                             //this is the audio played when we find a match
    public AudioClip[] _WrongVOs;                               //this is the audio played when we DON'T find a match
    public AudioClip[] _IdleVOs;                                //this is the audio that plays when we idle
    public AudioClip[] _HelpVOs;                                //the audio for the HelpBtn
    public AudioClip _WinVO;                                    //this is the audio that plays when we complete the lesson
    public AudioClip _LeaveEarlyVO;                             //this is the audio that will play if the student clicks back before we're done
                                                                // AUDIO
    public AudioClip _SndComplete;                              //play this when up/down buttons pushed
    public AudioClip _SndFlip;                                  //play this when we flip
    public AudioClip _SndMatch;                                 //play this when we get a match
    public AudioClip _SndNoMatch;                               //play this when we don't get a match
    public AudioClip _SndRollover;                              //play this when an item gets highlighted
    public AudioClip _SndExitScreen;                            //play this when an item leaves the stage
    public AudioClip _SndTileRemove;
    public AudioClip _BackgroundMusic;
    /// <summary>
    /// Counts uncovered picture squares; reaching 9 (the full 3x3 grid, centre included) ends the
    /// lesson.
    /// </summary>
    protected int mRevealedSquares;                              //number of squares that have been clicked so far
    /// <summary>
    /// Holds at most MAX_OPEN item IDs; CompareItems and HideItems read only the first two entries.
    /// </summary>
    protected List<int> mOpenSquares;             //an array of indices to the items in the pItemList array that are 'open'
    protected AudioClip mCurrentItemVO;                          //this is the VO for the current item
    protected bool mFoundMatch;                                  //a boolean that's turned on when we find a match
    protected CmInterface mCM;                              //the content manager we use to manage our content
    protected CmMCOneToOne mContent;         //the structured object that contains our content
    protected List<CmPairItem> mRoundItems;    //contains the items that we're actually going to be showing this round
    protected RsBundle mAssets;                             //pointer to our assets (textures, audio, prefabs)
    protected List<string> mPromptVoNames;  //list of the names of the vo objects used for this contents prompt
    protected AudioClip[] mPromptVo;                              //list of the vo objects used for this contents prompt
    protected UiXsAppButtons mToolbarInterface;                  //the app buttons we use for this app
    protected UiAnim2D mSpeakerButton;                           //the speaker buttons used for the prompt
    protected UiXsDoneDB mDoneDB;                                //the message boxes used to indicate that the lesson completed or did not complete
    protected UiXsIncompleteDB mIncompleteDB;                    //the message boxes used to indicate that the lesson completed or did not complete
    protected System.Random rand = null;
    protected bool mIntroPlaying = true;
    protected bool mIntro;
    protected CnRevealImage mRevealImage = null;

    protected RevealData mRD;
    public bool mGameOver;


    //Intialized
    public virtual void Awake()
    {
        mRevealedSquares = 0;
        mIntroPlaying = true;

        // Without the lesson menu the content source falls back to these fixed values so the scene
        // can run on its own.
        if (!CmLessonData.pSetByLessonMenu)
        {
            // hardcoded content area set-up Area
            //	Change these values to modify	the content
            CmLessonData.pContentFile          = "DuckyContent.xml";
            CmLessonData.pContentTableName     = "DuckyContentLowItoQ";
            CmLessonData.pAssetBundleName      = "ContentLetters.unity3d";

            CmLessonData.pMinQuestionsPerRound = 4;
        }
        else
        {
            Debug.Log("FromLessonMenu:");
            Debug.Log("CmLessonData.pContentFile: " + CmLessonData.pContentFile);
            Debug.Log("CmLessonData.pContentTableName: " + CmLessonData.pContentTableName);
            Debug.Log("CmLessonData.pAssetBundleName: " + CmLessonData.pAssetBundleName);
            Debug.Log("CmLessonData.pMinQuestionsPerRound: " + CmLessonData.pMinQuestionsPerRound);
        }


    }
    // Use this for initialization
    public virtual void Start()
    {
        mIdleMgr = (CoIdleManager)GetComponent("CoIdleManager");
        mDoneDB = (UiXsDoneDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
        mIncompleteDB = (UiXsIncompleteDB)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");
        mRevealImage = (CnRevealImage)GameObject.Find("PfRevealPictureBG").GetComponent("CnRevealImage");

        mToolbarInterface = (UiXsAppButtons)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
        mSpeakerButton = (UiAnim2D)mToolbarInterface.FindItem("XsBtnSpeaker");
        mToolbarInterface.SetVisibility(false);

        SnIChannel channel = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
        channel.pLoop = true;

        // Slot 4 is the grid centre; it gets no item, so only 8 items receive content and the
        // centre square is revealed by PromptDone instead of by a match.
        _ItemList[4] = null; //set this square to NULL because we want this spot to be empty!
        mOpenSquares = new List<int>();
        mFoundMatch = false;

        // Nothing else loads until this callback returns, so assets and content wait on the reveal
        // data service.
        WsWebService.GetRevealData(RevealIndexDataReady, null);
    }

    public void RevealIndexDataReady(WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData)
    {
        // ERROR is handled like COMPLETE so a failed fetch still starts the game, with a null
        // result replaced by index 0.
        if (inEvent == WsServiceEvent.COMPLETE || inEvent == WsServiceEvent.ERROR)
        {
            switch (inType)
            {
                case WsServiceType.GET_REVEAL_INDEX:
                    mRD = ( RevealData ) inObject;
                    if (mRD == null)
                    {
                        mRD = new RevealData();
                        mRD.Index = 0;
                    }

                    CnRevealImage revealImage = (CnRevealImage)mRevealImage.GetComponent("CnRevealImage");
                    revealImage.SetRevealImage(mRD.Index);

                    String assetURL = "RS_CONTENT/Assets/" + CmLessonData.pAssetBundleName;
                    RsResourceManager.Load(assetURL, new RsResourceEventHandler(AssetBundleReady));
                    break;

                case WsServiceType.SET_REVEAL_INDEX:
                    Debug.Log("Return from SET_REVEAL_INDEX");
                    break;

                default:
                    break;
            }
        }
    }

    public void AssetBundleReady(string inURL,RsResourceLoadEvent inEvent, float inProgress, object inFile)
    {
        if (inEvent == RsResourceLoadEvent.COMPLETE)
        {
            mAssets = (RsBundle)inFile;
            mCM = new CmInterface();
            mCM.InitCM(gameObject, "ContentManagerReady");
        }
    }
    //called by the ContentManager
    public void ContentManagerReady()
    {
        mCM.BeginRound();
        mCM.LoadContentFile("ContentFileReady");
    }
    //called by the ContentManager
    public void ContentFileReady()
    {
        //get my content object from the content manager
        string[] mediaFilter = { "85x85" };
        string[] authenticFilter = { "Host" };

        // Asks for 4 pairs, giving 8 items, which fills exactly the 8 non-null slots of the 3x3
        // grid.
        mContent = mCM.GetContent<CmMCOneToOne>(
                                        4,
                                        true,
                                        "MCContentOneToOne",
                                        authenticFilter,  //authentics                                        
                                        mediaFilter,      //media filter
                                        null);            //expressions filter

        Debug.Log("get prompt vo names");
        // Only the first pair's Host prompt audio is used as the question for the whole round.
        mPromptVoNames = ((Dictionary<string, CmStringList>)mContent.pPairList[0].pPrompt.pAudio)["Host"];
        mPromptVo = new AudioClip[mPromptVoNames.Count];
        for(int i = 0; i < mPromptVoNames.Count; ++i)
        {
            mPromptVo[i] = (AudioClip)mAssets.Load(mPromptVoNames[i]);
        }

        //build a structured array that only contains the items for this round
        //note: this does not randomize the order that the songs are presented within this round.
        //      we use a different method to do that later.
        mRoundItems = new List<CmPairItem>();
        // Each pair adds both halves, so the list holds two entries sharing a pair ID per pair.
        for (int i = 0; i < mContent.pPairList.Length; ++i)
        {
            CmPairItem matchItem = mContent.pPairList[i].pMatchContent;
            CmPairItem altMatchItem = mContent.pPairList[i].pAnswer;
            mRoundItems.Add(matchItem);
            mRoundItems.Add(altMatchItem);
        }

        //now randomize our pixture indices
        mRoundItems.Sort(RandomCompare);

        SetUpItems();
    }
    //called by ContentFileReady which is a result of the CM interface
    public virtual void SetUpItems()
    {
        // counter advances only for non-null slots, so mRoundItems is consumed in order while the
        // empty centre is skipped; more slots than list entries would run past its end.
        int counter = 0;
        for (int iii = 0; iii < _ItemList.Length; iii++)
        {            
            if (_ItemList[iii] != null)
            {                
                CnBaseItemBehavior itemBehavior = (CnBaseItemBehavior)_ItemList[iii].GetComponent("CnBaseItemBehavior");
                if (itemBehavior == null)
                {
                    Debug.Log("can't find the item script! item index " + iii);
                }

                itemBehavior._ID = iii;

                //using the structured array of items we built above (attached to the CM)
                string puzzleTextureName;
                string voName;
                Texture puzzleTexture;
                AudioClip vo;
                puzzleTextureName = ((Dictionary<string, string>)mRoundItems[counter].pImage)["85x85"];
                voName = ((List<string>)((Dictionary<string, CmStringList>) mRoundItems[counter].pVo)["Host"])[0];
                puzzleTexture = ( Texture ) mAssets.Load(puzzleTextureName);
                vo = (AudioClip)mAssets.Load(voName);
                itemBehavior.AddContent(mRoundItems[counter], puzzleTexture, vo);
                itemBehavior.AddSFX(_SndRollover, _SndFlip, _SndExitScreen);
                counter++;
            }
        }

        mIntro = true;
        // Only the short intro is ever played here, so the long intro branch in OnSnEvent is
        // reached only if a subclass plays it.
        SnChannel.Play(_ShortIntroVO, "VO_Pool", true, this.gameObject);
    }//end of SetUpItems


    //SOUND HANDLER
    private void OnSnEvent(SnEvent sndEvent)
    {
        if (sndEvent.mType == SnEventType.COMPLETE ||
            sndEvent.mType == SnEventType.FADE_COMPLETE)
        {
            // Clip identity decides what finished, so the same clip used in two roles would hit
            // only the first matching branch.
            if (sndEvent.mClip == _LongIntroVO)
            {
                Debug.Log("Long Intro VO ended");
                mIntro = false;
                
                PlayQuestion();
            }
            else if (sndEvent.mClip == _ShortIntroVO)
            {
                Debug.Log("Short Intro VO ended");
                mIntro = false;

                PlayQuestion();
            }
            else if (sndEvent.mClip == mCurrentItemVO)
            {
                //one of the items of the two items just played that's VO
                Debug.Log("Got end of mCurretnItemVO");
                // An item's VO ending triggers comparison; with only one square open CompareItems
                // does nothing.
                CompareItems();
            }
            else if (IsInVoList(_CorrectVOs, sndEvent.mClip))
            {
                Debug.Log("Got end of CorrectVo");
                HideItems();
                mIdleMgr.ResetIdles();
            }
            else if (IsInVoList(_WrongVOs, sndEvent.mClip))
            {
                Debug.Log("Got end of WrongVo");
                HideItems();
                mIdleMgr.ResetIdles();
            }
            else if (sndEvent.mClip == mRhyme)
            {
                mIdleMgr.StopIdles();
                // EndRound's result picks the completion dialog over the incomplete one.
                if (mCM.EndRound(true))
                {
                    mDoneDB.Show(true);
                }
                else
                {
                    mIncompleteDB.Show(true);
                }
            }
            else if (IsInVoList(mPromptVo, sndEvent.mClip))
            {
                PromptDone();
            }
            else if  (sndEvent.mClip == mPromptVo[mPromptVo.Length-1])
            {
                PromptDone();
            }
        }
        else if (sndEvent.mType == SnEventType.STOPPED)
        {
            if (mIntro && (sndEvent.mClip == _LongIntroVO || sndEvent.mClip == _ShortIntroVO))
            {
                mIntro = false;
                PlayQuestion();
            }
            // A stopped prompt also ends the prompt, so the speaker button is re-enabled even when
            // playback is cut short.
            else if (sndEvent.mClip == mPromptVo[mPromptVo.Length - 1])
            {
                PromptDone();
            }
        }
    }

    void PromptDone()
    {        
        // The first prompt end unlocks clicking, uncovers the centre square 4 and starts idles;
        // later prompts only restore the speaker button.
        if (mIntroPlaying == true)
        {
            mIntroPlaying = false;

            CnBaseItemBehavior.pAllowClicks = true;
            //IF this is the first time we're playing this game, then set up an animation to open a square and tell the student that she should find its match.
            RevealSquare(4);

            mIdleMgr.StartIdles();
        }

        mSpeakerButton.Stop();
        mSpeakerButton.SetInteractive( true );


    }

    bool IsInVoList(AudioClip[] list, AudioClip item)
    {
        for (int iii = 0; iii < list.Length; iii++)
        {
            if (list[iii] == item)
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        // Test function to stop intro video
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Debug.Log("space key was pressed");
            // Stopping the VO pool during the intro raises a STOPPED event, not COMPLETE, which
            // OnSnEvent treats as the end of the intro.
            if ( mIntro )
            {
                SnChannel.StopPool("VO_Pool");
            }
        }
    }

    public void ProcessClicked(UiItem item)
    {
        string name = item.GetName();

        if (name == "XsBtnHelp")
        {
            Debug.Log("HelpBtn");
            mIdleMgr.ResetIdles();

            //which vo do we play
            int helpVo = UnityEngine.Random.Range(0, _HelpVOs.Length);
            AudioClip clip = (AudioClip) _HelpVOs[helpVo];

            SnChannel.Play(clip, "VO_Pool", -10, false, this.gameObject);
        }
        else if (name == "XsBtnBack")
        {
            mIdleMgr.StopIdles();
            mToolbarInterface.SetVisibility(false);
            RsResourceManager.LoadLevel("LearningHouse");
        }
        else if (name == "BtnDoneDB" || name == "BtnIncompleteDB")
        {
            mIdleMgr.StopIdles();
            mToolbarInterface.SetVisibility(false);

            RsResourceManager.LoadLevel("LearningHouse");
        }
        else if (name == "XsBtnSpeaker")
        {
            this.PlayQuestion();
        }
    }//end of processClicked

    virtual protected void PlayQuestion()
    {
        Debug.Log("Play speaker button");

        // The speaker animates and locks only if a channel was obtained; otherwise it stays
        // usable.
        SnIChannel channel = SnChannel.Play(mPromptVo, "VO_Pool", 5, false, gameObject);
        if (channel != null)
        {
            mSpeakerButton.Play(0, 999999, 2);
            mSpeakerButton.SetInteractive( false );
        }
    }


    //by recursion, RevealSquare() ends up calling this method if the item it tries to reveal is clickable
    public void OnItemReveal(int itemID)
    {
        Debug.Log("Got OnItemReveal on Item " + itemID);

        mIdleMgr.ResetIdles();

        mOpenSquares.Add(itemID);

        CnBaseItemBehavior itemClass = (CnBaseItemBehavior)_ItemList[itemID].GetComponent("CnBaseItemBehavior");
        mCurrentItemVO = itemClass.GetVO();

        Debug.Log("Playing item vo " + mCurrentItemVO.name);

        SnChannel.Play(mCurrentItemVO, "VO_Pool", 10, true, gameObject);
    }

    public void CompareItems()
    {
        // Only acts when exactly MAX_OPEN squares are open; the match VO ending later hides both.
        if (mOpenSquares.Count == CnBaseItemBehavior.MAX_OPEN)
        {
            CnBaseItemBehavior behavior1 = (CnBaseItemBehavior)_ItemList[mOpenSquares[0]].GetComponent("CnBaseItemBehavior");
            CnBaseItemBehavior behavior2 = (CnBaseItemBehavior)_ItemList[mOpenSquares[1]].GetComponent("CnBaseItemBehavior");

            if (behavior1.getPairID() == behavior2.getPairID())
            {
                Debug.Log("CompareItems: Found a match!!");
                mFoundMatch = true;
                int correctVo = UnityEngine.Random.Range(0, _CorrectVOs.Length);
                SnChannel.Play(_CorrectVOs[correctVo], "VO_Pool", 8, true, gameObject);
            }
            else
            {
                Debug.Log("CompareItems: No match");
                mFoundMatch = false;
                int wrongVo = UnityEngine.Random.Range(0, _WrongVOs.Length);
                SnChannel.Play(_WrongVOs[wrongVo], "VO_Pool", 8, true, gameObject);
            }
        }
    }

    void HideItems()
    {        
        CnBaseItemBehavior behavior1 = (CnBaseItemBehavior)_ItemList[mOpenSquares[0]].GetComponent("CnBaseItemBehavior");
        CnBaseItemBehavior behavior2 = (CnBaseItemBehavior)_ItemList[mOpenSquares[1]].GetComponent("CnBaseItemBehavior");

        behavior1.HideItem();
        behavior2.HideItem();        
    }

    public void OnItemHide(int itemID)
    {
        // Removing each hidden ID empties the list again after both items flip back.
        mOpenSquares.Remove(itemID);

        // A match sends both items swimming off; their arrival calls RevealSquare with their own
        // IDs, uncovering the squares under them.
        if (mFoundMatch)
        {
            CnBaseItemBehavior itemClass = (CnBaseItemBehavior)_ItemList[itemID].GetComponent("CnBaseItemBehavior");
            itemClass.ExitScreen();
        }

    }//end of OnItemHide

    public void RevealSquare(int squareID)
    {
        Debug.Log("RevealSquare, squareId " + squareID);
        _SlotList[squareID].animation.Play();
        SnChannel.Play(_SndTileRemove, "SFX_Pool", true, this.gameObject);

        mRevealedSquares++;
        // 8 items plus the centre give 9 reveals, so the win fires once, on the last matched
        // item's arrival.
        if (mRevealedSquares == 9)
        {
            //won the lesson
            mGameOver = true;
            mIdleMgr.StopIdles();
            mToolbarInterface.Disable();
            mCM.SetResultSuccess(mContent.pPairList[0].pMatchContent.pRK);

            mRhyme = mRevealImage.GetRhyme();

            SnChannel.Play(mRhyme, "VO_Pool", 15, true, gameObject);

            CnRevealImage revealImage = (CnRevealImage)mRevealImage.GetComponent("CnRevealImage");
            // Saves the next picture index (wrapping to 0) so the following session shows a new
            // picture; the rhyme above is taken first, for the current one.
            mRD.Index = revealImage.GetNextIndex();

            WsWebService.SetRevealData(mRD, RevealIndexDataReady, null);
        }
    }

    public int RandomCompare(object p, object q)
    {
        if (rand == null)
        {
            rand = new System.Random();
        }
        int result = rand.Next(0, 2);
        if (result == 0)
        {
            result = -1;
        }
        else
        {
            result = 1;
        }

        return result;
    }


}//end of class
