/*
 * Runs a page-turning storybook. It asks the content manager (CM) for a story, loads that story's
 * asset bundle, and builds one SrPageData per table row. Pages are shown on a book mesh whose
 * materials take page images or text drawn into two render textures. Setup is a callback chain
 * named by strings: Start → InitializeContent → InitialContentReady → LoadContent →
 * LoadContentFileReady → ReadContent → AssetBundleReady. The turn methods fill two page slots, set
 * mPageNum and start the clip; Update then watches the clip time to finish the turn, play the
 * page's voice-over and re-enable the controls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One story page as read from the bundle's "Story" table; the last page keeps empty text and a
/// null _VO.
/// </summary>
public class SrPageData
{
	public Texture _texture;
	public string _text;
	public AudioClip _VO;
}

public class SrStoryBookAnimation : MonoBehaviour {
	
	public Transform _PageTextGUITextObj;
	public Transform _PageTextCamera;
	
	public AudioClip[] _HelpVOs;
	public AudioClip[] _IntroVOs;
	public AudioClip[] _ListenAgainVOs;
	
	/// <summary>
	/// Only a placeholder until AssetBundleReady replaces it with the table's record count, so the
	/// label set in Start reads "1 of 14" before content arrives.
	/// </summary>
	private int PAGE_COUNT = 14;
	private SrPageData[] mPageData;
	
	private UiSrStoryRetell mInterface;
	
	private UiButton		mRightButton;
	private UiButton		mListenAgainButton;
	private UiButton		mHelpButton;
	private UiButton		mLeftButton;
	
	public float RightButtonFlashTime = 2;
	public float RightButtonFlashInterval = 5;
	
	private float mCurrentFlashTime;
	private float mCurrentFlashInterval;
	
	[System.NonSerialized]
	public bool mLeftPageclickEnable;
	[System.NonSerialized]
	public bool mRightPageclickEnable;
	
	private UiText mPageNumText;
	
	private UiXsAppButtons mToolbarInterface;
	private UiAnim2D	mSpeakerButton;
	
	/// <summary>
	/// Right-page text is drawn into these two textures; slot 1 is the page shown at clip time 0
	/// and slot 2 the page shown at the clip's end, and every turn refills both before the clip
	/// runs.
	/// </summary>
	private RenderTexture mPage1Tex;
	private RenderTexture mPage2Tex;
	private Transform	mJoint1Transform;
	
	/// <summary>
	/// The Page1 pair of materials shows slot 1 and the Page2 pair shows slot 2; the left ones take
	/// page images, the right ones the text textures.
	/// </summary>
	private Material 	mLeftPage1Mat;
	private Material 	mRightPage1Mat;
	private Material 	mLeftPage2Mat;
	private Material 	mRightPage2Mat;

	private string		mAnimName = "Play";
	/// <summary>
	/// mTurningPage is set by every Goto/Play turn method and cleared by Update when a turn
	/// completes; mPastMidPoint makes the midpoint check fire once per turn.
	/// </summary>
	private bool		mTurningPage;
	private bool		mPastMidPoint;
	
	/// <summary>
	/// Zero-based index into mPageData, clamped to 0..PAGE_COUNT-1 by the turn methods.
	/// </summary>
	private int mPageNum;
	private int mStoryNum;
	[System.NonSerialized]
	public CmInterface 		mCM;
	/// <summary>
	/// Record key of the chosen content item, passed back to SetResultExposed when the last page is
	/// reached.
	/// </summary>
	private CmRK			mCMRK;
	
	private RsBundle	mAssetBundle;
	[System.NonSerialized]
	public bool	mbStoryReadCompleted = false;
	
	
	// Use this for initialization
	void Awake () {
        mStoryNum = PlayerPrefs.GetInt("Storybook");
        Debug.Log("mStoryNum: " + mStoryNum);
        mJoint1Transform = this.gameObject.transform.Find("joint1");
        // The fixed material indexes must match the mesh's material order, or images and text land
        // on the wrong faces.
        mLeftPage1Mat = mJoint1Transform.renderer.materials[2];
        mRightPage1Mat = mJoint1Transform.renderer.materials[4];
        mLeftPage2Mat = mJoint1Transform.renderer.materials[5];
        mRightPage2Mat = mJoint1Transform.renderer.materials[1];
		
		// Three events are added to the clip at its end, start and midpoint, each calling
		// OnEndAnim; turn completion itself is detected by polling the clip time in Update.
		AnimationEvent animEvent = new AnimationEvent();
		animEvent.functionName = "OnEndAnim";
		animEvent.time = this.animation.clip.length;
		animEvent.data = "PageTurnEnd";
		this.animation.clip.AddEvent(animEvent);
		
		animEvent = new AnimationEvent();
		animEvent.functionName = "OnEndAnim";
		animEvent.time = 0;
		animEvent.data = "PageTurnBackEnd";
		this.animation.clip.AddEvent(animEvent);
		
		animEvent = new AnimationEvent();
		animEvent.functionName = "OnEndAnim";
		animEvent.time = this.animation.clip.length/2;
		animEvent.data = "PageTurnMiddle";
		this.animation.clip.AddEvent(animEvent);
		
		
		
	}
	
	// Use this for initialization
	void Start ()
	{
		mInterface = (UiSrStoryRetell)GameObject.Find("PfUiSrStoryRetell").GetComponent("UiSrStoryRetell");
		// The interface stays hidden until the bundle has loaded; the listen-again button starts
		// fully transparent and non-interactive.
		mInterface.SetVisibility(false);
		mRightButton = (UiButton)mInterface.FindItem("BtnSrScrollRight");
		mLeftButton = (UiButton)mInterface.FindItem("BtnSrScrollLeft");
		mListenAgainButton = (UiButton)mInterface.FindItem("BtnSrListenAgain");
		mListenAgainButton.SetBlendColor(new Color(1,1,1,0));
		mListenAgainButton.SetInteractive(false);
		mPageNumText = (UiText)mInterface.FindItem("PageNumberText");
		Debug.Log("mPageNumText: " + mPageNumText.GetName());
		DisplayPageNum();
		
		mToolbarInterface = (UiXsAppButtons)GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
		mToolbarInterface.SetVisibility(false);
		mSpeakerButton = (UiAnim2D)mToolbarInterface.FindItem("XsBtnSpeaker");
		mHelpButton = (UiButton)mToolbarInterface.FindItem("XsBtnHelp");
		
		// Controls stay disabled until the intro voice-over ends or is skipped.
		DisableButtons();
		
		InitializeContent();
	}
	
	// Calls CM to initialize story retell this session. 
	void InitializeContent()
	{
		// When no lesson menu configured the session, fall back to a fixed retell content table
		// and mastery settings.
		if (!CmLessonData.pSetByLessonMenu)
		{
			CmLessonData.pContentFile = "RetellStoryContent.xml";
			CmLessonData.pContentTableName = "RetellStoryContentEleanor";
			CmLessonData.pMinQuestionsPerRound = 1;
			CmLessonData.pTargetMasteryPercentage = 10;
		}
		
		mCM = new CmInterface();
		// The CM calls back the method named by this string on this game object once it is ready.
		mCM.InitCM(this.gameObject, "InitialContentReady");
	}
	
	public void InitialContentReady()
	{
		mCM.BeginRound();
		LoadContent();
	}

	// Call CM to load content from XML file. 
	void LoadContent()
	{
		mCM.LoadContentFile("LoadContentFileReady");
	} 

	public void LoadContentFileReady()
	{
		ReadContent();
	}
	
	// Gets content from CM. 
	void ReadContent()
	{
		// Array of expected resources
		string [] imageResources = {"85x85"};
		string [] resourceTypes = { "Host" };
		CmBasicContent input = mCM.GetContent<CmBasicContent>(CmRetrieveType.RANDOM, false, "BasicContent", resourceTypes, imageResources, null);
		// Only the first retrieved item is used; its StoryName parameter names the bundle, e.g.
		// "Name" loads RS_CONTENT/ContentStoryBooks/SrStoryRetell/Name.unity3d.
		mCMRK = input.pBasicList[0].pRK;
		
		foreach(KeyValuePair<string, object> kvpair in input.pBasicList[0].pParamList)
        {
            Debug.Log("pParamList kvpair key: " + kvpair.Key + " value :" + kvpair.Value);
        }

		string bundleName = (string)input.pBasicList[0].pParamList["StoryName"];
        Debug.Log("bundleName: " + bundleName);

        string url = "RS_CONTENT/ContentStoryBooks/SrStoryRetell/" + bundleName + ".unity3d";

        RsResourceManager.Load(url, new RsResourceEventHandler(this, "AssetBundleReady"));
	}
	
	public void AssetBundleReady(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile)
	{
		// Progress and other load events are ignored; everything below runs once, on completion.
		if (inEvent == RsResourceLoadEvent.COMPLETE)
		{
			mAssetBundle = (RsBundle)inFile; 
			Debug.Log("Loaded assest inURL: " + inURL);
			TextAsset asset = (TextAsset)mAssetBundle.Load("TbSrStoryRetell");
			var ht = new Dictionary<string, UtTable>();
			UtDataIO.TableCollectionResAssign(asset.bytes, ht);
			UtTable resultTable = ht["Story"];
			PAGE_COUNT = resultTable.GetRecordCount();
			mPageData = new SrPageData[PAGE_COUNT];
			
			for(int i=0; i<PAGE_COUNT; i++)
			{
				mPageData[i] = new SrPageData();
				// The last row is a closing page: its text is forced empty and no VO is loaded, so
				// its _VO stays null.
				if (i != PAGE_COUNT -1)
				{
					mPageData[i]._text = resultTable.GetValue<string>( resultTable.GetFieldIndex("tfPage"), i);
				}
				else
				{
					mPageData[i]._text = "";
				}
				string texName = resultTable.GetValue<string>( resultTable.GetFieldIndex("tfImage"), i);
				mPageData[i]._texture = (Texture) mAssetBundle.Load(texName);
				
				// There's no VO for the last page
				if (i != PAGE_COUNT -1)
				{
					string voName = resultTable.GetValue<string>( resultTable.GetFieldIndex("tfVo"), i);
					mPageData[i]._VO = (AudioClip) mAssetBundle.Load(voName);
				}
			}
			
			// Assigning these to the right-page materials makes text written by FormatPage appear
			// on those faces.
			mPage1Tex = new RenderTexture(302, 404, 0);
			mPage2Tex = new RenderTexture(302, 404, 0);
			
			mRightPage1Mat.mainTexture = mPage1Tex;
			mRightPage2Mat.mainTexture = mPage2Tex;
			
			// Freezes the clip on frame 0 with page 0 in slot 1 and page 1 in slot 2, so the table
			// needs at least two rows.
			GotoStartTurnPage();
			FormatPage(mPageNum+1, mPage2Tex, mLeftPage2Mat);
			FormatPage(mPageNum, mPage1Tex, mLeftPage1Mat);
			
			DisableButtons();
			
			mInterface.SetVisibility(true);
			mToolbarInterface.SetVisibility(true);
			
			RsResourceManager.DestroyLoadScreen();
			
			if (CmLessonData.pPlayTutorial)
            {
                CmLessonData.pPlayTutorial = false;
            }
			
			// OnSnEvent or a click in Update ends this intro and starts page 0's voice-over.
			SnChannel.Play(_IntroVOs, "VO_Pool", 0, true, gameObject);
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Re-disabled every frame on page 0, overriding the Enable done when a turn finishes.
		if (mPageNum <= 0)
		{
			mLeftButton.Disable();
			mLeftPageclickEnable = false;
		}
		
		// Idle flash cycle: once the interval reaches RightButtonFlashInterval the button flashes
		// until RightButtonFlashTime has passed, then both timers reset; with the defaults that is
		// 5 s quiet, 2 s flashing.
		if (mRightPageclickEnable)
		{
			mCurrentFlashInterval += Time.deltaTime;
			if (mCurrentFlashInterval >= RightButtonFlashInterval)
			{
				if (!mRightButton.IsFlashing())
				{
					mRightButton.StartFlashing(0.5f, -1, true);
				}
				mCurrentFlashTime += Time.deltaTime;
				
				if (mCurrentFlashTime >= RightButtonFlashTime)
				{
					mRightButton.StopFlashing();
					mCurrentFlashTime = 0;
					mCurrentFlashInterval = 0;
				}
			}
			
		}
		else
		{
			mRightButton.StopFlashing();
			mCurrentFlashInterval = 0;
			mCurrentFlashTime = 0;
		}
			
		SnIChannel vochannel = SnChannel.FindChannel("VO_Pool","VOChannel");
		// A click not already handled by a UI item this frame skips the intro, but only while
		// intro clip 0 or 1 is playing, so _IntroVOs needs at least two entries.
		if (Input.GetMouseButtonUp(0) && vochannel.pIsPlaying && UiInterface.mClickProcessedFrame != Time.frameCount)
		{
			if (vochannel.pClip == _IntroVOs[0] || vochannel.pClip == _IntroVOs[1])
			{
				Debug.Log("intro VO stopped");
				vochannel.Stop();
				EnableButtons();
				PlayPageVO();
			}
		}
		
		if (mTurningPage)
		{
			if(this.animation.IsPlaying(mAnimName))
			{
				// A reverse turn ends once the time drops below zero; a forward turn ends at or
				// past the clip length. Both play the new page's VO; on the last page they report
				// exposure to the CM and play the listen-again prompt instead of enabling the
				// right, help and speaker controls.
				if (this.animation[mAnimName].speed < 0 && this.animation[mAnimName].time < 0)
				{
					Debug.Log("Done turning page back");
					mTurningPage = false;
					PlayPageVO();
					if (mPageNum != PAGE_COUNT -1)
					{	
						EnableButtons();
					}
					else
					{
						mCM.SetResultExposed(mCMRK);
						mbStoryReadCompleted = true;
						SnChannel.Play(_ListenAgainVOs, "VO_Pool", 0, true, gameObject);
					}
					DisplayPageNum();
					mLeftButton.Enable();
					mLeftPageclickEnable = true;
				}
				else if (this.animation[mAnimName].speed > 0 && this.animation[mAnimName].time >= this.animation.clip.length)
				{
					Debug.Log("Done turning page forward");
					mTurningPage = false;
					
					PlayPageVO();
					if (mPageNum != PAGE_COUNT -1)
					{	
						EnableButtons();
					}
					else
					{
						mCM.SetResultExposed(mCMRK);
						mbStoryReadCompleted = true;
						SnChannel.Play(_ListenAgainVOs, "VO_Pool", 0, true, gameObject);
					}
					DisplayPageNum();
					mLeftButton.Enable();
					mLeftPageclickEnable = true;
				}
				else if (!mPastMidPoint)
				{
					// mPageNum already holds the destination, so crossing half the clip length in
					// either direction fades in listen-again only when turning onto the last page.
					if ((this.animation[mAnimName].speed > 0 && this.animation[mAnimName].time >= this.animation.clip.length/2) ||
						(this.animation[mAnimName].speed < 0 && this.animation[mAnimName].time <= this.animation.clip.length/2) )
					{
						Debug.Log("PageTurn mid point");
						mPastMidPoint = true;
						if (mPageNum == PAGE_COUNT-1)
						{
							FadeInListenAgainButton();
						}
					}
				}
					
			}
			else
			{
				// If the clip stops by itself after a forward turn, the turn is completed here the
				// same way.
				if (this.animation[mAnimName].speed > 0)
				{
					Debug.Log("Done turning page forward");
					mTurningPage = false;
					
					PlayPageVO();
					if (mPageNum != PAGE_COUNT -1)
					{	
						EnableButtons();
					}
					else
					{
						mCM.SetResultExposed(mCMRK);
						mbStoryReadCompleted = true;
						SnChannel.Play(_ListenAgainVOs, "VO_Pool", 0, true, gameObject);
					}
					DisplayPageNum();
					mLeftButton.Enable();
					mLeftPageclickEnable = true;
				}
			}
		}
	}
	
	protected virtual void OnSnEvent(SnEvent sndEvent)
	{
		// Intro clip 1 ending has the same effect as skipping it in Update; the current page's VO
		// stopping or ending unlocks the speaker button that PlayPageVO locked.
		if (sndEvent.mClip == _IntroVOs[1] && sndEvent.mType == SnEventType.Completed)
		{
			Debug.Log("intro VO ended");
			EnableButtons();
			PlayPageVO();
		}
		else if (sndEvent.mClip == mPageData[mPageNum]._VO)
		{
			if (sndEvent.mType == SnEventType.Stopped || sndEvent.mType == SnEventType.Ended)
				{ mSpeakerButton.Stop(); mSpeakerButton.SetInteractive(true);}
		}
		
	}
		
	public void PlayTurnPage()
	{
		mTurningPage = true;
		mPastMidPoint = false;
		// Speed 2 plays the clip at double rate from its first frame; the reverse variant runs at
		// -2 from the last frame, so Update sees the time fall below zero when done.
		this.animation[mAnimName].speed = 2.0f;
		this.animation[mAnimName].normalizedTime = 0;
		this.animation.Play(mAnimName);
		
	}
	
	public void PlayTurnPageReverse()
	{
		mTurningPage = true;
		mPastMidPoint = false;
		this.animation[mAnimName].speed = -2.0f;
		this.animation[mAnimName].normalizedTime = 1.0f;
		this.animation.Play(mAnimName);
	}
	
	private void OnEndAnim(AnimationEvent inEvent)
	{
	}

	public void GotoStartTurnPage()
	{
		mTurningPage = true;
		mPastMidPoint = false;
		// Speed 0 holds the clip on its first frame so the slots can be refilled without visible
		// motion; with zero speed no branch in Update completes this "turn".
		this.animation[mAnimName].speed = 0;
		this.animation[mAnimName].normalizedTime = 0f;
		this.animation.Play(mAnimName);
	}
	
	public void GotoEndTurnPage()
	{
		mTurningPage = true;
		mPastMidPoint = false;
		this.animation[mAnimName].speed = 0;
		this.animation[mAnimName].normalizedTime = 1;
		this.animation.Play(mAnimName);
	}
	
	private void FormatPage(int pageNum, RenderTexture pageTextBMP, Material leftPageMat)
	{
		TextAlignment align = TextAlignment.Left;
		// Page 0 is centered and the others left-aligned; text is wrapped with width 19 and queued
		// with the main camera's GrTextDelayRenderer to render through the page text camera into
		// the target texture.
		if (pageNum == 0)
		{
			align = TextAlignment.Center;
		} 
		string autoWrapPageString = UtStringUtil.Wordwrap(mPageData[pageNum]._text, 19);
		GameObject mainCam = GameObject.Find("Main Camera");
		GrTextDelayRenderer delayRenderer = (GrTextDelayRenderer)mainCam.GetComponent("GrTextDelayRenderer");
		delayRenderer.AddDelayedRender(_PageTextCamera.camera, _PageTextGUITextObj.gameObject.guiText, autoWrapPageString, align, pageTextBMP, null);
			
		leftPageMat.mainTexture = mPageData[pageNum]._texture;
	}

	public void TurnPage()
	{
		// From page 3, slot 1 gets page 3 and slot 2 page 4, then the clip plays forward. On the
		// last page the index is clamped back and no turn starts, though the clip is still reset
		// and slot 1 refilled.
		SnChannel.StopPool("VO_Pool");
		GotoStartTurnPage();
		FormatPage(mPageNum, mPage1Tex, mLeftPage1Mat);
		mPageNum++;
		if (mPageNum >= PAGE_COUNT)
		{
			mPageNum = PAGE_COUNT-1;
		}
		else
		{
			FormatPage(mPageNum, mPage2Tex, mLeftPage2Mat);
			PlayTurnPage();
		
			mLeftButton.Disable();
			mLeftPageclickEnable = false;
			DisableButtons();
		}
	}

	public void TurnPageBack()
	{
		// Going back from page 4, slot 2 keeps page 4 and slot 1 gets page 3, and the clip runs
		// backward from its end; on page 0 the index clamps to 0 and no animation plays.
		if (mPageNum == PAGE_COUNT-1)
		{
			FadeOutListenAgainButton();
		}
		
		GotoEndTurnPage();
		FormatPage(mPageNum, mPage2Tex, mLeftPage2Mat);
		mPageNum--;
		if (mPageNum < 0)
		{
			mPageNum = 0;
		}
		else
		{
			FormatPage(mPageNum, mPage1Tex, mLeftPage1Mat);
			SnChannel.StopPool("VO_Pool");
			PlayTurnPageReverse();
			
			mLeftButton.Disable();
			mLeftPageclickEnable = false;
			DisableButtons();
		}
	}

	public void TurnPageBackToStartFromEnd()
	{
		// Goes from the current page straight to page 0 in a single reverse turn: slot 2 keeps the
		// current page and slot 1 gets page 0.
		FadeOutListenAgainButton();
		
		GotoEndTurnPage();
		FormatPage(mPageNum, mPage2Tex, mLeftPage2Mat);
		mPageNum = 0;
		FormatPage(mPageNum, mPage1Tex, mLeftPage1Mat);
		SnChannel.StopPool("VO_Pool");
		PlayTurnPageReverse();
		
		mLeftButton.Disable();
		mLeftPageclickEnable = false;
		DisableButtons();
	}
	
	public void PlayPageVO()
	{
		// The speaker animation runs while the VO plays; the button stays non-interactive until
		// OnSnEvent sees the clip stop or end.
		mSpeakerButton.Play(0, 999999, 2);
		mSpeakerButton.SetInteractive(false);
		SnChannel.Play(mPageData[mPageNum]._VO, "VO_Pool", true, gameObject);
	}
	
	private void FadeInListenAgainButton()
	{
		mListenAgainButton.ColorBlendTo(new Color(1,1,1,0), Color.white, 0.5f);
	}
	
	private void FadeOutListenAgainButton()
	{
		// Interactivity is dropped at once; the fade-in restores it only when
		// UiSrStoryRetell.EndColorBlendTo sees full alpha.
		mListenAgainButton.SetInteractive(false);
		mListenAgainButton.ColorBlendTo(Color.white, new Color(1,1,1,0), 0.5f);
	}
	
	private void EnableButtons()
	{
		mHelpButton.Enable();
		mRightButton.Enable();
		mSpeakerButton.Enable();
		// This flag is also what drives the right-button flashing in Update.
		mRightPageclickEnable = true;
	}
	
	private void DisableButtons()
	{
		mHelpButton.Disable();
		mRightButton.Disable();
		mSpeakerButton.Stop();
		mSpeakerButton.SetInteractive(true);
		mSpeakerButton.Disable();
		mRightPageclickEnable = false;
		
	}
	
	private void DisplayPageNum()
	{
		// One-based label, e.g. mPageNum 2 with 12 pages gives "3 of 12".
		mPageNumText.SetText((mPageNum+1) + " of " + PAGE_COUNT);
	}
}
