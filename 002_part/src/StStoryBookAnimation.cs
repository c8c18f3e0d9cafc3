/*
 * Shows a picture storybook on an animated book mesh that has two sets of page materials, page 1
 * and page 2. Start reads the story index and loads that story's bundle asynchronously.
 * AssetBundleReady then builds the text, picture and voice data for each page from the bundle's
 * table, shows the UI and plays an intro voice clip. UiStStoryBook forwards button clicks to
 * TurnPage, TurnPageBack, TurnPageBackToStartFromEnd and PlayPageVO. These restage the two sheet
 * sides through FormatPage and play the page-turn clip forward or backward. Update watches the
 * clip, then re-enables the arrows and plays the new page's voice; mPageNum already holds the
 * destination page while a turn animates.
 */
using System.Collections.Generic;
using UnityEngine;

public class StStoryBookAnimation : MonoBehaviour {
	/// <summary>
	/// Together with _PageTextCamera, this supplies the GUIText and camera that FormatPage hands to
	/// GrTextDelayRenderer to draw page text into a render texture.
	/// </summary>
	public Transform 	_PageTextGUITextObj;
	public Transform 	_PageTextCamera;
	/// <summary>
	/// OnSnEnd chains _HelpVOs[0] after the intro clip, and UiStStoryBook's help button cycles
	/// through every entry.
	/// </summary>
	public AudioClip[]	_HelpVOs;
	public AudioClip	_ShortIntroVO;
	public AudioClip	_LongIntroVO;
    /// <summary>
    /// This starting value is replaced in AssetBundleReady by the Story table's record count. The
    /// last index, PAGE_COUNT-1, is the textless closing page.
    /// </summary>
    int PAGE_COUNT = 10;
    bool mTurningPage;
    /// <summary>
    /// Set once per turn when the clip crosses half its length, so the listen-again fade-in is
    /// triggered at most once per turn.
    /// </summary>
    bool mPastMidPoint;
    int mPageNum; //left page number
    string mAnimName = "Play";
    /// <summary>
    /// Page text is drawn into these 302x404 textures, which AssetBundleReady puts on the
    /// right-hand page materials; pictures go on the left-hand materials.
    /// </summary>
    RenderTexture mPage1Tex;
    RenderTexture mPage2Tex;

    Transform mJoint1Transform;
    Material mLeftPage1Mat;
    Material mRightPage1Mat;
    Material mLeftPage2Mat;
    Material mRightPage2Mat;

    int mStoryNum;
    PageData[] mPageData;
	RsBundle mAssetBundle;

    UiStStoryBook mInterface;
    UiButton mLeftButton;
    UiButton mRightButton;
    UiButton mListenAgainButton;
    UiXsAppButtons mToolbarInterface;
    UiButton mSpeakerButton;
    
    private void Awake() 
    {
        //get the story number from playerprefs
        mStoryNum = PlayerPrefs.GetInt("Storybook");
        Debug.Log("mStoryNum: " + mStoryNum);
        
        mJoint1Transform = gameObject.transform.Find("joint1");
        // Material slots 2, 4, 5 and 1 of the joint1 renderer are taken as the left and right
        // faces of the two page sets, so the mesh's material order must match.
        mLeftPage1Mat = mJoint1Transform.renderer.materials[2];
        mRightPage1Mat = mJoint1Transform.renderer.materials[4];
        mLeftPage2Mat = mJoint1Transform.renderer.materials[5];
        mRightPage2Mat = mJoint1Transform.renderer.materials[1];
        
        //register anim events
        AnimationEvent onEndAnimEvent = new AnimationEvent( );
        // All three events registered here call OnEndAnim, which is empty; a turn's end and
        // midpoint are detected by polling in Update instead.
        onEndAnimEvent.functionName = "OnEndAnim";
        onEndAnimEvent.time = animation.clip.length;
        onEndAnimEvent.data = "PageTurnEnd";
        animation.clip.AddEvent( onEndAnimEvent );
        
        AnimationEvent onBackEndAnimEvent = new AnimationEvent( );
        onBackEndAnimEvent.functionName = "OnEndAnim";
        onBackEndAnimEvent.time = 0;
        onBackEndAnimEvent.data = "PageTurnBackEnd";
        animation.clip.AddEvent( onBackEndAnimEvent );
        
        AnimationEvent onMidPointEvent = new AnimationEvent( );
        onMidPointEvent.functionName = "OnEndAnim";
        onMidPointEvent.time = animation.clip.length/2;
        onMidPointEvent.data = "PageTurnMiddle";  //actually means "change the page"
        animation.clip.AddEvent( onMidPointEvent );
    }

    // Use this for initialization
    void Start()
    {
        //setup the interface
        GameObject interfaceObj = GameObject.Find("PfUiStStoryBook");
        mInterface = interfaceObj.GetComponent("UiStStoryBook") as UiStStoryBook;
        mInterface.SetVisibility(false);

        //setup the buttons
        mLeftButton = mInterface.FindItem("BtnStScrollLeft") as UiButton;
        mRightButton = mInterface.FindItem("BtnStScrollRight") as UiButton;
        // The story opens on page 0, so there is no earlier page to go back to.
        mLeftButton.Disable();

        mListenAgainButton = mInterface.FindItem("BtnStListenAgain") as UiButton;
        // Listen-again starts fully transparent and unclickable; it is faded in only when the
        // closing page is reached.
        mListenAgainButton.SetBlendColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
        mListenAgainButton.SetInteractive(false);

        //setup the toolbar menu
        GameObject toolbarObj = GameObject.Find("PfUiXsAppButtons");
        mToolbarInterface = toolbarObj.GetComponent("UiXsAppButtons") as UiXsAppButtons;
        mToolbarInterface.SetVisibility(false);

        mSpeakerButton = mToolbarInterface.FindItem("XsBtnSpeaker") as UiButton;
		
		// The bundle name is one-based: story 0 loads StoryBook01.unity3d and story 2 loads
		// StoryBook03.unity3d.
		string assetURL = "RS_CONTENT/ContentStoryBooks/StStoryBook/StoryBook0" + (mStoryNum+1) + ".unity3d";
		ProductData.Init();
        // Loading is asynchronous. The interfaces stay hidden and mPageData stays null until
        // AssetBundleReady receives COMPLETE.
        RsResourceManager.Load(assetURL, new RsResourceEventHandler(AssetBundleReady));
    }

    public void AssetBundleReady( string inURL, RsResourceLoadEvent inEvent, float inProgress, System.Object inFile )
    {
        // Any load event other than COMPLETE is ignored.
        if(inEvent == RsResourceLoadEvent.COMPLETE)
        {
			mAssetBundle = (RsBundle)inFile;
            Debug.Log("Loaded assest inURL: " + inURL); 
            TextAsset textAsset = (TextAsset)mAssetBundle.Load("TbStStoryBook");
            Dictionary<string, UtTable> tableCol = new Dictionary<string, UtTable>();
            UtDataIO.TableCollectionResAssign(textAsset.bytes, tableCol);
            UtTable table = tableCol["Story"];
            // The record count becomes the page count: 12 records give pages 0 to 11, with page 11
            // as the closing page.
            PAGE_COUNT = table.GetRecordCount();
    
            mPageData = new PageData[PAGE_COUNT];
            for(int pd = 0; pd < PAGE_COUNT; pd++)
            {
                mPageData[pd] = new PageData();
                //the last page has no text
                if(pd != PAGE_COUNT-1)
                {
                    mPageData[pd]._text = table.GetValue<string>(table.GetFieldIndex("tfPage"), pd);
                }
                else
                {
                    mPageData[pd]._text = "";
                }
                
                string resource = table.GetValue<string>(table.GetFieldIndex("tfImage"), pd);
    			mPageData[pd]._texture = (Texture)mAssetBundle.Load(resource);
                
                //check if not the first or last page
                if(pd != 0 && pd != PAGE_COUNT-1)
                {
                    //get VO sounds
                    string vo_resource = table.GetValue<string>(table.GetFieldIndex("tfVo"), pd);
    				// The first and closing pages keep a null _VO; FormatPage disables the speaker
    				// button on exactly those pages.
    				mPageData[pd]._VO = (AudioClip)mAssetBundle.Load(vo_resource);
                }
            }
            
            mPage1Tex = new RenderTexture(302, 404, 0);
            mPage2Tex = new RenderTexture(302, 404, 0);
            mRightPage1Mat.mainTexture = mPage1Tex;
            mRightPage2Mat.mainTexture = mPage2Tex;

            // Page 1 is formatted after page 2 on purpose, because FormatPage also sets the
            // speaker button and the last call, for page 0, leaves it disabled. Reading page
            // mPageNum+1 needs at least two records.
            FormatPage( mPageNum+1, mPage2Tex, mLeftPage2Mat );
            FormatPage( mPageNum, mPage1Tex, mLeftPage1Mat );

            mInterface.SetVisibility(true);
            mToolbarInterface.SetVisibility(true);
            
            // unload screen
            RsResourceManager.DestroyLoadScreen();
            
            //determine which help VO to play
            bool bLongIntro = !ProductData.TutorialComplete("StStoryBook");
            Debug.Log("bLongIntro: " + bLongIntro);
            // The long intro plays until the StStoryBook tutorial is recorded, which OnSnEnd does
            // when either intro clip ends; after that, the short intro is used.
            if(bLongIntro == true)
            {
                SnChannel.Play( _LongIntroVO, "VO_Pool", true, gameObject );
            }
            else 
            {
                SnChannel.Play( _ShortIntroVO, "VO_Pool", true, gameObject );
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A turn finishes in one of three cases: reverse playback whose time has dropped below 0,
        // forward playback that reached the clip length, or a clip that has stopped playing with a
        // non-zero speed. A frozen pose with speed 0 never finishes on its own.
        if(mTurningPage)
        {
            if(animation.IsPlaying(mAnimName))
            {
                if(animation[mAnimName].speed < 0 && animation[mAnimName].time < 0 )
                {//done turning page back
                    Debug.Log("Done turning page back");
                    mTurningPage = false;
                    PlayPageVO();
                    // Each finish path plays the new page's voice and re-enables only the arrows
                    // that lead somewhere: left unless on page 0, right unless on the closing
                    // page.
                    if(mPageNum != 0)
                    {
                        mLeftButton.Enable();
                    }
                    if(mPageNum != PAGE_COUNT-1)
                    {
                        mRightButton.Enable();
                    }
                }
                else if(animation[mAnimName].speed > 0 && animation[mAnimName].time >= animation.clip.length )
                {//done turning page forward
                    Debug.Log("Done turning page forward");
                    mTurningPage = false;
                    PlayPageVO();
                    if(mPageNum != 0)
                    {
                        mLeftButton.Enable();
                    }
                    if(mPageNum != PAGE_COUNT-1)
                    {
                        mRightButton.Enable();
                    }
                }
                else if(mPastMidPoint == false)
                {
                    // Forward turns cross the half length going up and reverse turns cross it
                    // going down.
                    if((animation[mAnimName].speed > 0 && animation[mAnimName].time >= animation.clip.length/2)
                        || (animation[mAnimName].speed < 0 && animation[mAnimName].time <= animation.clip.length/2))
                    {
                        Debug.Log("PageTurn mid point");
                        //this is the middle of the anim
                        mPastMidPoint = true;
                        
                        //check if the last page has been turned
                        if(mPageNum == PAGE_COUNT-1)
                        {//fade in the "listen again" button
                            // TurnPage has already advanced mPageNum, so this fires while the
                            // sheet turns onto the closing page.
                            FadeInListenAgainButton();
                        }
                    }
                }
            }
            else if(animation[mAnimName].speed != 0)
            {//done turning page forward or back
                Debug.Log("Done turning page");
                mTurningPage = false;
                PlayPageVO();
                if(mPageNum != 0)
                {
                    mLeftButton.Enable();
                }
                if(mPageNum != PAGE_COUNT-1)
                {
                    mRightButton.Enable();
                }
            }
        }
    }
    
    private void OnSnEnd(SnEvent sndEvent)
    {
        // An ended intro clip marks the tutorial done and starts the first help clip. An ended
        // first help clip sets the right arrow flashing until TurnPage stops it on page 0.
        if(sndEvent.mClip == _ShortIntroVO || sndEvent.mClip == _LongIntroVO)
        {
            // add the tutorial to product data 
            if(ProductData.TutorialComplete("StStoryBook") == false)
            {
                ProductData.AddTutorial("StStoryBook");
            }
            
            SnChannel.Play( _HelpVOs[0], "VO_Pool", true, gameObject );
        }
        else if(sndEvent.mClip == _HelpVOs[0])
        {
            mRightButton.StartFlashing(0.5f, -1, true );

        }
    }

    /// <summary>
    /// Starts a forward turn from the first frame at double speed; Update completes it.
    /// </summary>
    public void PlayTurnPage() 
    {
        mTurningPage = true;
        mPastMidPoint = false;
        animation[mAnimName].speed = 2;
        animation[mAnimName].normalizedTime = 0;
        animation.Play(mAnimName); 
    }

    /// <summary>
    /// Starts a reverse turn from the last frame, playing backward at double speed.
    /// </summary>
    public void PlayTurnPageReverse() 
    {
        mTurningPage = true;
        mPastMidPoint = false;
        animation[mAnimName].speed = -2;
        animation[mAnimName].normalizedTime = 1;
        animation.Play(mAnimName);
    }

    /// <summary>
    /// Receives the three events registered in Awake and does nothing with them.
    /// </summary>
    private void OnEndAnim(AnimationEvent inEvent) 
    { 
    }

    /// <summary>
    /// Freezes the clip at its first frame with speed 0 while TurnPage restages the textures.
    /// mTurningPage stays true until PlayTurnPage gives the clip a speed.
    /// </summary>
    public void GotoStartTurnPage()
    {
        mTurningPage = true;
        mPastMidPoint = false;
        animation[mAnimName].speed = 0;
        animation[mAnimName].normalizedTime = 0;
        animation.Play(mAnimName);
    }

    /// <summary>
    /// Freezes the clip at its last frame with speed 0 while TurnPageBack restages the textures.
    /// </summary>
    public void GotoEndTurnPage()
    {
        mTurningPage = true;
        mPastMidPoint = false;
        animation.Play(mAnimName);
        animation[mAnimName].speed = 0;
        animation[mAnimName].normalizedTime = 1;
    }

    /// <summary>
    /// Stages one page onto a sheet side. The picture goes on leftPageMat at once, and the wrapped
    /// text is queued on the main camera's GrTextDelayRenderer to be drawn into pageTextBMP through
    /// _PageTextCamera. Page 0 text is centred and other pages are left-aligned.
    /// </summary>
    private void FormatPage( int pageNum, RenderTexture pageTextBMP, Material leftPageMat ) 
    {
        // set text alignment based on first page
        TextAlignment alignment = TextAlignment.Left;
        if( pageNum == 0 ) {
            alignment = TextAlignment.Center;
        }
        
        // manually wordwrap text, and throw that in the alignment
        string wrappedText = UtStringUtil.Wordwrap( mPageData[pageNum]._text, 19 );
        
        // The main camera is looked up on every call, and it must carry a GrTextDelayRenderer
        // component.
        GameObject cameraObj = GameObject.Find( "Main Camera" );
        GrTextDelayRenderer textRenderer = ( GrTextDelayRenderer )cameraObj.GetComponent("GrTextDelayRenderer");
        textRenderer.AddDelayedRender( _PageTextCamera.camera, _PageTextGUITextObj.gameObject.guiText, wrappedText, alignment, pageTextBMP, null );
        
        leftPageMat.mainTexture = mPageData[pageNum]._texture;
        
        //check for disabling the speaker button
        if(pageNum == 0 || pageNum == PAGE_COUNT-1)
        {
            // The first and closing pages have no voice clip, so the speaker is turned off there.
            mSpeakerButton.Disable();
        }
        else
        {
            mSpeakerButton.Enable();
        }
    }

    /// <summary>
    /// Example from page 3: page 3 is staged on the page-1 side, mPageNum becomes 4, page 4 is
    /// staged on the page-2 side and the forward clip plays. When the turn ends, Update plays page
    /// 4's voice.
    /// </summary>
    public void TurnPage()
    {
        //turns page forward
        
        //stop the flashing arrow (in case)
        if(mPageNum == 0)
        {
            // The right arrow flashes only after the first help clip, which plays while on page 0.
            mRightButton.StopFlashing();
        }
        
        //stop the VO that was playing 
        SnChannel.StopPool("VO_Pool");
        
        GotoStartTurnPage();
        
        Debug.LogError("TurnPage() first mPageNum: " + mPageNum);
        //first format the left page to the current page
        FormatPage( mPageNum, mPage1Tex, mLeftPage1Mat );
        
        // move to next page
        mPageNum++;
        // This is reached only if TurnPage is called while already on the closing page. The index
        // is clamped back and the sheet stays frozen at its start pose with no animation.
        if( mPageNum >= PAGE_COUNT ) {
            mPageNum = PAGE_COUNT - 1;
            return;
        }

        Debug.LogError("TurnPage() second mPageNum: " + mPageNum);
        //then format the second page to next page
        FormatPage( mPageNum, mPage2Tex, mLeftPage2Mat );
        
        //play the anim forward
        PlayTurnPage( );    

        // disable buttons while we animate
        mLeftButton.Disable();
        // Both arrows stay off until Update sees the turn finish, so a second click cannot restage
        // the textures mid-turn.
        mRightButton.Disable();        
    }
    
    /// <summary>
    /// Mirrors TurnPage. While the sheet is frozen turned, the current page goes on the page-2 side
    /// and the previous page on the page-1 side, then the clip plays backward. From page 4, page 4
    /// goes on side 2, mPageNum becomes 3 and page 3 goes on side 1.
    /// </summary>
    public void TurnPageBack()
    {
        //turns page backward

        //check if going to the end
        if( mPageNum == PAGE_COUNT -1 )
        {//fade out "listen again" button
            FadeOutListenAgainButton();
        }

        GotoEndTurnPage();

        FormatPage( mPageNum, mPage2Tex, mLeftPage2Mat );

        // go to prior page
        mPageNum--;
        if( mPageNum < 0 ) {
            // This clamp handles a call on page 0. It returns before stopping the voice or
            // animating, so the sheet stays frozen at its turned pose.
            mPageNum = 0;
            // do not call animation
            return;
        }
        
        FormatPage( mPageNum, mPage1Tex, mLeftPage1Mat );

        //stop the VO before turning the page
        SnChannel.StopPool("VO_Pool");
        
        //start anim
        PlayTurnPageReverse();

        // disable buttons while we animate
        mLeftButton.Disable();
        mRightButton.Disable();        
    }
    
    /// <summary>
    /// Jumps from the closing page straight back to page 0. Only the page-1 side is restaged, so
    /// the reverse turn uncovers page 0 while the page-2 side still holds what was staged for the
    /// closing page.
    /// </summary>
    public void TurnPageBackToStartFromEnd()
    {
        //turns page backward from the end
        
        //fade out the "listen again" button
        FadeOutListenAgainButton();
        
        // go take starting page and goto first page
        mPageNum = 0;
        FormatPage( mPageNum, mPage1Tex, mLeftPage1Mat );

        //stop the VO before turning the page
        SnChannel.StopPool("VO_Pool");

        //start anim
        PlayTurnPageReverse();

        // disable buttons while we animate
        mLeftButton.Disable();
        mRightButton.Disable();        
    }
    
    public void PlayPageVO()
    {
        // Called by Update after every turn and by the speaker button; on the first and closing
        // pages _VO is null because AssetBundleReady never assigns it there.
        SnChannel.Play( mPageData[mPageNum]._VO, "VO_Pool", true );
    }
    
    private void FadeInListenAgainButton()
    {
        // Blends from transparent to opaque over 0.5 seconds; the button becomes clickable only
        // when UiStStoryBook.EndColorBlendTo sees alpha 1.
        mListenAgainButton.ColorBlendTo(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, 0.5f);
    }
    
    private void FadeOutListenAgainButton()
    {
        // Clicks are blocked at once, before the half-second fade to transparent runs.
        mListenAgainButton.SetInteractive(false);
        mListenAgainButton.ColorBlendTo(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.5f);
    }
}

/// <summary>
/// Holds one page's content, filled by AssetBundleReady; index 0 is the first page and the last
/// index is the closing page.
/// </summary>
public class PageData
{
    public Texture _texture;
    public string _text;
    public AudioClip _VO;
}
