/*
 * Runs a connect-the-stars puzzle made of one or more sets of up to ten stars. Setup is a callback
 * chain: Start loads the tables and requests the asset bundle, AssetBundleReady starts the content
 * manager, ContentManagerReady begins the round and loads the content file, and ContentFileReady
 * reads the puzzle parameters and lays out set 1. DotSelected checks each click against the
 * expected order and sends the comet. CometDoneMoving, the fade callbacks and OnSnEvent, which
 * reacts to finished voice clips, then carry the game through set completion, the next set and the
 * final image reveal.
 */
using UnityEngine;
using System.Collections.Generic;

public class DtDotsMain : MonoBehaviour {

	public Camera _MainCamera;
	public GameObject _PuzImagePlane;
	public GameObject _FullImagePlane;
	public Texture[] _CheaterImageList;
	public Texture[] _FullImageList;
	public GameObject _DotPrefab;
	public GameObject _LRPrefab;	//line renderer

	public AudioClip _LongIntroVO;
	public AudioClip _ShortIntroVO;
	public AudioClip _DirectionsVO;
	public AudioClip[] _CorrectVOs;
	public AudioClip[] _WrongVOs;
	public AudioClip[] _IdleVOs;
	public AudioClip[] _HelpVOs;
	public AudioClip _SetDoneVO;
	public AudioClip _WinVO;
	public AudioClip _LeaveEarlyVO;

	public AudioClip _SndComplete;
	public AudioClip _SndCorrect;
	public AudioClip _SndWrong;
	public AudioClip _SndFadeIn;
	public AudioClip _SndNewSet;
	public AudioClip _BackgroundMusic;

	public TextAsset _ContentDataTextAsset;

	CoIdleManager	mIdleMgr;
	CmInterface		mCM;
	CmRK 			mRK;
	CmBasicContent	mContent;
	RsBundle		mAssets;
	
	UtTable						mContentTable;
	Dictionary<string, UtTable>	mMasterTables;
	UiXsAppButtons				mToolbarInterface;
	UiAnim2D						mSpeakerButton;
	UiXsDoneDB					mDoneDB;
	UiXsIncompleteDB				mIncompleteDB;

	UiDtDots		mUiDots;
	UiText[]		mTxtDot;
	DtComet			mComet;

	string mPuzRootName;
	int mNumSets;
	bool mResetLabel;
	int mCurSet;
	int mLabelValue;
	int mCurSelect;
	int mSetLength;
	int mFadedStars;
	int mCurWrong;
	bool mIntro;

	void Awake()
	{
		// Without a lesson menu selection, it falls back to fixed content and bundle names so the
		// scene can run by itself.
		if( CmLessonData.pSetByLessonMenu == false ) 
		{
			CmLessonData.pContentFile = "ConnectStarsContent.xml";
			CmLessonData.pContentTableName = "ConnectStarsContent1to10";
			CmLessonData.pAssetBundleName = "ContentNumbers.unity3d";
			CmLessonData.pMinQuestionsPerRound = 1;				// must play at least 1 puzzle
		}
		else
		{
			Debug.Log("FromLessonMenu:");
			Debug.Log("CmLessonData.pContentFile: " + CmLessonData.pContentFile);
			Debug.Log("CmLessonData.pContentTableName: " + CmLessonData.pContentTableName);
			Debug.Log("CmLessonData.pAssetBundleName: " + CmLessonData.pAssetBundleName);
			Debug.Log("CmLessonData.pMinQuestionsPerRound: " +  CmLessonData.pMinQuestionsPerRound);
		}
	}

	// Use this for initialization
	void Start () {
		mIdleMgr = (CoIdleManager)GetComponent("CoIdleManager");
		mDoneDB = (UiXsDoneDB) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsDoneDB");
		mIncompleteDB = (UiXsIncompleteDB) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsIncompleteDB");
		mToolbarInterface = (UiXsAppButtons) GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons");
		mSpeakerButton = (UiAnim2D) mToolbarInterface.FindItem("XsBtnSpeaker");

		// Hide GUI
		mToolbarInterface.SetVisibility(false);
		
		mUiDots = (UiDtDots) GameObject.Find("PfUiDots").GetComponent("UiDtDots");
		mUiDots.SetVisibility(false);
		// Ten labels, TxtDot00 to TxtDot09, one per star slot; LoadStars caps a set at the same
		// ten.
		mTxtDot = new UiText[10];
		for( int i = 0; i < 10; i ++ ) {
			mTxtDot[i] = (UiText) mUiDots.FindItem ("TxtDot0" + i);
		}

		mComet = (DtComet) GameObject.Find("PfDtComet").GetComponent("DtComet");
		mMasterTables = new Dictionary<string, UtTable>();
		// Fills mMasterTables keyed by table name; LoadStars picks one coordinate table from it
		// per set.
		UtDataIO.TableCollectionResAssign( _ContentDataTextAsset.bytes, mMasterTables );
		
		string strContent = "RS_CONTENT/Assets/" + CmLessonData.pAssetBundleName;
		// Loading is asynchronous; AssetBundleReady receives the events and continues setup only
		// on COMPLETE.
		RsResourceManager.Load( strContent, new RsResourceEventHandler( this, "AssetBundleReady" ) );

	}

	public void AssetBundleReady( string inURL, RsResourceLoadEvent inEvent, float inProgress, object inFile )
	{
		if( inEvent == RsResourceLoadEvent.COMPLETE )
		{
			mAssets = (RsBundle)inFile;
			mCM = new CmInterface();
			mCM.InitCM(gameObject, "ContentManagerReady"); // init the manager, calls ContentManagerReady() when done
		}
	}
	
	public void ContentManagerReady()
	{
		mCM.BeginRound();
		mCM.LoadContentFile("ContentFileReady");
	}

	public void ContentFileReady()
	{
		string[] paramDefs = new string[]{"85x85"};		// /!\ strings /!\ 
		string[] paramNames = new string[]{"Host"};
		// Requests one content item and reads its RK and its parameters. CoordSet is the name root
		// for textures and tables, NumberSet is the set count, and a RestartLabel of 1 makes
		// labels restart at 1 each set.
		mContent = mCM.GetContent<CmBasicContent>(1, false, "BasicContent", paramNames, paramDefs, null);	//count, unique, type, paramDefs
		mRK = mContent.pBasicList[0].pRK;
		
		// parse some params
		mPuzRootName = (string) mContent.pBasicList[0].pParamList ["CoordSet"];
		mNumSets = (int) mContent.pBasicList[0].pParamList ["NumberSet"];
		mResetLabel = ( (int)	mContent.pBasicList[0].pParamList["RestartLabel"] == 1);
		
		mCurSet = 1;
		mLabelValue = 1;
		LoadPuzCheaterImage();
		LoadStars();

	}

	/// <summary>
	/// Both textures are picked by name from the inspector lists: root plus "01" for the puzzle
	/// plane and root plus "02" for the full image.
	/// </summary>
	private void LoadPuzCheaterImage() {
		Texture cheaterTx = FindCheaterTexture( mPuzRootName + "01");	// e.g. dot01A01 for puzzle 2
		UtUtilities.SetObjectTexture( _PuzImagePlane, 0, cheaterTx );
		
		Texture fullImgTx = FindFullImageTexture( mPuzRootName + "02");	// e.g. dot02F01 for puzzle 2
		UtUtilities.SetObjectTexture( _FullImagePlane, 0, fullImgTx );
	}

	private void LoadStars()
	{
		// Set 2 with root R reads table "R02"; a name missing from the dictionary throws
		// KeyNotFoundException.
		mContentTable = mMasterTables[mPuzRootName + "0" + mCurSet]; // get coord set table
		int totalItems = mContentTable.GetValue<int>(mContentTable.GetFieldIndex("tfTotalItems"), 0);
		// mSetLength is capped at ten, the number of stars that can be placed.
		mSetLength = Mathf.Min( totalItems, 10 );

		int XColIndex = mContentTable.GetFieldIndex ("tfDotX");
		int YColIndex = mContentTable.GetFieldIndex ("tfDotY");

		// Table coordinates are laid out for 800x600; on a 1600x1200 screen the point (100, 50)
		// becomes (200, 100).
		float scaledWidth = Screen.width / 800f;
		float scaledHeight = Screen.height / 600f;
		// The screen position of the puzzle plane's bounds maximum corner is the offset added to
		// each point.
		Vector3 max = _PuzImagePlane.renderer.bounds.max;
		Vector3 origin = _MainCamera.WorldToScreenPoint( max );
		
		if( totalItems > 10 ) {
			totalItems = 10;
		}

		for( int i = 0; i < totalItems; i ++ ) {
			float x = mContentTable.GetValue<int> ( XColIndex, i );				// coords are relative to upper left corner
			float y = mContentTable.GetValue<int> ( YColIndex, i );
			x *= scaledWidth;														// scale for host/client/phone resolution
			y *= scaledHeight;
			// Worked example on 800x600 with origin (200, 500): point (100, 50) gives x = 300 and
			// y = 600 + 50 - 500 = 150. The world y is then negated below.
			x += origin.x;
			y = Screen.height + y - origin.y;

			// This z only sets the depth used by ScreenToWorldPoint; the star's own z is then
			// fixed at 1.5.
			Vector3 newPos = new Vector3(x, y, _MainCamera.transform.position.z - 1);
			Vector3 starPos = _MainCamera.ScreenToWorldPoint( newPos );
			starPos.y = -1f * starPos.y;
			starPos.z = 1.5f;

			GameObject dotObj = (GameObject)Instantiate(_DotPrefab, starPos, _DotPrefab.transform.rotation);
			// Index i runs from 0 to 9, so names run from "Dot00" to "Dot09". DotSelected,
			// CometDoneMoving, DoneFadeDots and DtComet find stars by these names.
			dotObj.name = "Dot0" + i;
			
			DtStar dot = (DtStar)dotObj.GetComponent("DtStar");
			dot.pIdx = i;
			string clipName;
			// Clip names need two digits: label 7 loads "DgHostNum07" and label 12 loads
			// "DgHostNum12".
			if( mLabelValue < 10 ) {//had to do this for single digit numbers ugh
				clipName = "DgHostNum0" + mLabelValue;
			} else {
				clipName = "DgHostNum" + mLabelValue;
			}
			dot.SetVO( (AudioClip) mAssets.Load(clipName) ); //stores audio clip for number labelling
			mTxtDot[i].SetText(mLabelValue.ToString());
			Color clr = mTxtDot[i].GetBlendColor();
			clr.a = 100f;
			mTxtDot[i].SetBlendColor(clr);
			mTxtDot[i].SetVisibility(true);
			// Labels keep counting across sets unless ResetStars sets the value back to 1.
			mLabelValue ++;
			mTxtDot[i].SetPosition(x, y + 8 * scaledHeight, true);
		}
		// A value of -1 makes star 0 the first expected click.
		mCurSelect = -1;
		mCurWrong = 0;

		//Show the GUI on set 1 only, bg music plays on set 1 only
		if( mCurSet == 1 ) {
			mUiDots.SetVisibility(true);
			mToolbarInterface.SetVisibility(true);
			RsResourceManager.DestroyLoadScreen();

			SnIChannel chBGM = SnChannel.Play(_BackgroundMusic, "Music_Pool", true);
			chBGM.pLoop = true;
			// mIntro stays true until the directions clip first ends, letting the space key cut
			// the intro voice short.
			mIntro = true;

			if( CmLessonData.pPlayTutorial == true ) {
				SnChannel.Play(_LongIntroVO, "VO_Pool", true, gameObject);
			} else {
				SnChannel.Play(_ShortIntroVO, "VO_Pool", true, gameObject);
			}
		}
	}

	void Update( ) {

		//*** for debugging, skip the intro
		if( Input.GetKeyDown( KeyCode.Space )) {
			Debug.Log ("space key was pressed");
			if( mIntro ) {
				SnChannel.StopPool("VO_Pool");
			}
		}
	}

	/// <summary>
	/// Handles a star click. A click counts only for index mCurSelect + 1, so stars must be taken
	/// in order.
	/// </summary>
	public void DotSelected( int dotIdx ) {
		
		mIdleMgr.ResetIdles();
		GameObject dotObj = GameObject.Find("Dot0" + dotIdx );
		DtStar star = (DtStar) dotObj.GetComponent("DtStar");

		if( dotIdx == mCurSelect + 1 ) {// must click next dot in sequence
			Debug.Log ("Found the next dot in sequence!");
			SnChannel.Play(_SndCorrect, "SFX_Pool", true, gameObject);
			int idx = Random.Range(0, _CorrectVOs.Length);
			SnChannel.Play(_CorrectVOs[idx], "VO_Pool", true, gameObject);

			mCurWrong = 0;
			mCurSelect = dotIdx;
			GameObject prevDot;
			if( dotIdx != 0 ) {
				prevDot = GameObject.Find("Dot0" + (dotIdx - 1));
			} else {//first line in set
				prevDot = dotObj;

				//create new line renderer
				GameObject lrObj = (GameObject)Instantiate(_LRPrefab, dotObj.transform.position, _LRPrefab.transform.rotation);
				lrObj.name = "LR" + (mCurSet);
				mComet.SetLR(lrObj);
			}
			
			ObClickable clickable = (ObClickable) dotObj.GetComponent("ObClickable");
			clickable._Active = false;
			
			star.SpinStar();
			mComet.MoveComet(dotObj.transform.position, star.pIdx, prevDot.transform.position);
		} else {
			Debug.Log ("wrong dot");
			star.ShowWrong();
			SnChannel.Play(_SndWrong, "SFX_Pool", true, gameObject);
			int idx = Random.Range(0, _WrongVOs.Length);
			SnChannel.Play(_WrongVOs[idx], "VO_Pool", true, gameObject);
			
			mCurWrong ++;
			// mCurWrong resets on a correct click, so from the second wrong click in a row onward
			// the expected star is shown as next.
			if( mCurWrong >= 2 ) {
				GameObject expectObj = GameObject.Find("Dot0" + (mCurSelect + 1));
				DtStar nextStar = (DtStar) expectObj.GetComponent("DtStar");
				nextStar.ShowNext();
			}
		}
	}

	/// <summary>
	/// Called by the comet whenever its queue empties. It acts only when the last star of the set
	/// has been reached, fading every star together with its label and reporting each fade to
	/// DoneFadeDots.
	/// </summary>
	public void CometDoneMoving( ) {
		if( mCurSelect == mSetLength - 1 ) {//set complete
			Debug.Log ("found last dot in sequence!");
			mFadedStars = 0;
			for( int i = 0; i < mSetLength; i ++ ) {
				GameObject starObj = GameObject.Find("Dot0" + i);
				DtFadeObj fadeObj = (DtFadeObj)(starObj.GetComponent("DtFadeObj"));
				fadeObj.SetUiText(mTxtDot[i]);
				fadeObj.FadeOut(((MonoBehaviour)gameObject.GetComponent("DtDotsMain")), "DoneFadeDots", "star");

			}

			mComet.StopOrbit();

			// On the last set the toolbar and idle prompts stop, the full image fades in with
			// DoneRevealFullImg as its callback, and the comet and its lines fade out.
			if( mCurSet == mNumSets ) {	//puzzle complete
				Debug.Log ("Last set in puzzle.  Done!");
				mToolbarInterface.Disable();
				mIdleMgr.StopIdles();
				DtFadeObj fadeObj = (DtFadeObj)(_FullImagePlane.GetComponent("DtFadeObj"));
				fadeObj.FadeIn(((MonoBehaviour)gameObject.GetComponent("DtDotsMain")), "DoneRevealFullImg", "fullImg");
				mComet.FadeOut();
			}
		}
	}

	/// <summary>
	/// Counts finished star fades and ignores fades of any other type.
	/// </summary>
	public void DoneFadeDots(DtFadeTarget inObj) {
		if( inObj.pType == "star" ) {
			mFadedStars ++;
		} else {
			return;
		}

		// Cleanup runs once the count reaches mSetLength - 1, for example on the ninth star
		// callback in a set of ten; every star is then destroyed and its label hidden.
		if( mFadedStars == mSetLength - 1) {
			Debug.Log ("done fading dots");
			for( int i = 0; i < mSetLength; i ++ ) {
				GameObject starObj = GameObject.Find("Dot0" + i);
				starObj.active = false;
				Object.Destroy(starObj);
				mTxtDot[i].SetVisibility(false);
			}

			// Before the last set, the end of _SetDoneVO is what calls ResetStars through
			// OnSnEvent.
			if( mCurSet != mNumSets ) {
				SnChannel.Play( _SetDoneVO, "VO_Pool", true, gameObject);

			}
		}
		
	}


	/// <summary>
	/// Moves to the next set and lays it out, if one remains; mLabelValue goes back to 1 only when
	/// RestartLabel was 1.
	/// </summary>
	public void ResetStars( )
	{
		Debug.Log ("mNumSets: " + mNumSets + ", mCurSet: " + mCurSet);
		if( mCurSet != mNumSets ) {		//there is another set of dots to connect
			Debug.Log ("another set of dots to connect!");
			mCurSet ++;
			if( mResetLabel ) {
				mLabelValue = 1;
			}
			LoadStars();
		}
	}

	public void DoneRevealFullImg( DtFadeTarget inObj ) {
		Debug.Log ("done fade in full img");
		SnChannel.Play(_WinVO, "VO_Pool", true, gameObject);
	}

	private void PlayQuestion( )
    {
        // The speaker animates and stays unclickable only if the directions clip actually started;
        // OnSnEvent restores it when the clip ends.
        if( SnChannel.Play( _DirectionsVO, "VO_Pool", 10, false, gameObject ) != null )
        {
            mSpeakerButton.Play( 0, 999999, 2f );
			mSpeakerButton.SetInteractive(false);
        }
    }
	/// <summary>
	/// Dispatches toolbar and dialog clicks by item name. Back and both dialog buttons hide the UI
	/// and load the LearningHouse level.
	/// </summary>
	public void ProcessClicked( UiItem item )
	{
		string strName = item.GetName();
		
		if( strName == "XsBtnHelp" )
		{
			Debug.Log("HelpBtn");
			mIdleMgr.ResetIdles();
			int idx = UnityEngine.Random.Range( 0, _HelpVOs.Length );
			AudioClip clip = _HelpVOs[ idx ];
			SnChannel.Play( clip, "VO_Pool", -10, false, gameObject );
		}
		else if( strName == "XsBtnBack" )
		{
			mIdleMgr.StopIdles();
			mUiDots.SetVisibility(false);
			mUiDots.enabled = false;
			mToolbarInterface.SetVisibility(false);
			RsResourceManager.LoadLevel( "LearningHouse" );
		}
		else if( strName == "XsBtnSpeaker" )
		{
			PlayQuestion();
		}
		else if( strName == "BtnDoneDB" || strName == "BtnIncompleteDB" )
        {
			Debug.Log ("got DB button OK");
            mIdleMgr.StopIdles();
			mUiDots.SetVisibility(false);
			mUiDots.enabled = false;
            mToolbarInterface.SetVisibility(false);
            RsResourceManager.LoadLevel( "LearningHouse" );
        }
	}

	public void OnSnEvent( SnEvent sndEvent ) {
		// Stopped clips are treated like completed ones, so skipping the intro still moves on to
		// the directions.
		if( sndEvent.mType == SnEventType.COMPLETE || sndEvent.mType == SnEventType.STOPPED) {
			if( sndEvent.mClip == _LongIntroVO || sndEvent.mClip == _ShortIntroVO ) {
				Debug.Log ("Intro VO ended");
				SnChannel.Play (_DirectionsVO, "VO_Pool", true, gameObject);
			} else if( sndEvent.mClip == _DirectionsVO ) {
				// The first end of the directions starts the idle prompts; later ends only reset
				// them.
				if (mIntro ) {
					mIntro = false;
					mIdleMgr.StartIdles ();
				}else {
					mIdleMgr.ResetIdles ();
				}
				mSpeakerButton.Stop();
				mSpeakerButton.SetInteractive(true);
			} else if( IsInVoList(_CorrectVOs, sndEvent.mClip)) {
				Debug.Log ("Got end of CorrectVo");
				mIdleMgr.ResetIdles ();
			} else if( IsInVoList(_WrongVOs, sndEvent.mClip)) {
				Debug.Log ("Got end of WrongVo");
				mIdleMgr.ResetIdles ();
			} else if( sndEvent.mClip == _SetDoneVO ) {
				ResetStars();
			} else if( sndEvent.mClip == _WinVO ) { //game over!
				mIdleMgr.StopIdles();
				mContent.pState = CmBasicContent.CmState.RESULTS_EXPOSED;
				// EndRound's result chooses between the done dialog and the incomplete dialog.
				if( mCM.EndRound( true ) )
	            {
	                mDoneDB.Show( true );
	            }
	            else
	            {
	                mIncompleteDB.Show( true );
	            }
			}
		}
	}

	private bool IsInVoList(AudioClip[] list, AudioClip item) {
		for( int i = 0; i < list.Length; i ++ ) {
			if( list[i] == item ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Linear search by texture name; when nothing matches, it logs an error and returns the first
	/// entry.
	/// </summary>
	private Texture FindCheaterTexture( string strName ) {
		int i = 0;
		while( i < _CheaterImageList.Length
		      && _CheaterImageList[i].name != strName ) i++;
		if (i >= _CheaterImageList.Length)	// if cheater texture for given puzzle not found,
		{
			Debug.LogError( "Error: Cheater Image texture not found: " + strName );
			return _CheaterImageList[ 0 ];	// use first cheater image for the puzzle
		}
		return _CheaterImageList[i];
	}

	/// <summary>
	/// Same search as FindCheaterTexture, run over _FullImageList.
	/// </summary>
	private Texture FindFullImageTexture( string strName ) {
		int i = 0;
		while( i < _FullImageList.Length
		      && _FullImageList[i].name != strName ) i++;
		if (i >= _FullImageList.Length)	// if full image texture for given puzzle not found,
		{
			Debug.LogError( "Error: Full image texture not found: " + strName );
			return _FullImageList[ 0 ];	// use first full image for the puzzle
		}
		return _FullImageList[i];
	}
}
