/*
 * Runs the pet diner screen. Initialize hides the UI and starts a PetDinerBundleLoader on the pet
 * unlock table. When its bundles are ready, the loader calls BundleAllLoaded, which loads the food
 * and help voice clips, starts the idle manager and shows the UI. The first Update after that
 * switches cameras, starts a tutorial and poses the pet. SetFood spawns food that the pet eats or
 * refuses, the menu stays disabled while that food is active, and the Back button restores the
 * pet's scale and returns to Petland.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity can show and save these clips as one group in the inspector.
/// </summary>
[Serializable]
public class PgSoundFXList
{
	public AudioClip _BrushNotLike;
	public AudioClip _BrushLike;
	public AudioClip _HatGood;
	public AudioClip _HatRemove;
	public AudioClip _NewContent;
	public AudioClip _RinceNoSoap;
	public AudioClip _SoapNotLike;
	public AudioClip _AddHat;
	public AudioClip[] _AddSoap;
	public AudioClip _PetIsClean;
	public AudioClip _Shake;
	public AudioClip _PullLevel;
	public AudioClip _Shower;
	public AudioClip _ReadyShower;
	
};
public class UiPetDiner : UiInterface
{
	public Camera 				_Camera;
	public float 				_PetScale;
	public TextAsset 			_TutorialTextAsset;	
	public MenuPetDiner			mDinerMenu;
	public PetDinerBundleLoader	mBundleLoader;

	private AudioClip			_FoodNeg;
	private AudioClip			_FoodPos1;
	private AudioClip			_FoodPos2;

	private float 				mOldPetScale;
	private bool				mCameraSwitched;
	private PsPet				mPet;
	private Transform			mFoodObj;
	private Vector3				mFoodPos;
	private Quaternion			mFoodRot;
	private CoIdleManager		mIdleMgr;
	private bool				mDataReady = false;

	public void BundleAllLoaded(RsBundle bd)
	{
		_FoodNeg=CoBundleLoader.LoadAudioClip( bd, "DlgHopsPDFoodNeg");
		_FoodPos1=CoBundleLoader.LoadAudioClip( bd, "DlgHopsPDFoodPos1");
		_FoodPos2=CoBundleLoader.LoadAudioClip( bd, "DlgHopsPDFoodPos2");
		// mIdleMgr is fetched in Initialize, which also creates the loader, so it is set before
		// this callback can run.
		mIdleMgr._VOs = new AudioClip[2];
		mIdleMgr._VOs[0]=CoBundleLoader.LoadAudioClip( bd, "DlgHopsPDHelp01");
		mIdleMgr._VOs[1]=CoBundleLoader.LoadAudioClip( bd, "DlgHopsPDHelp02");
		mIdleMgr.ShuffleIdles();
		mIdleMgr.StartIdles();

		mDataReady = true;

		SetVisibility(true);
	}

	public override void Initialize()
	{
		base.Initialize();
		GameObject go = GameObject.Find("PfMarker_PetFood");
		mFoodPos = go.transform.position;
		mFoodRot = go.transform.rotation;
		mIdleMgr = (CoIdleManager)gameObject.GetComponent("CoIdleManager");
		SetVisibility(false);

		mDataReady = false;
		mBundleLoader = new PetDinerBundleLoader();
		mBundleLoader.mMainUI = this;
		mBundleLoader.SetLocked(true);
        mBundleLoader.LoadMainTable("RS_DATA/TbPetKits.xml", "tnPetUnlocks");
    }

    public override void Update()
    {
		if(!mDataReady)
			return;
		if(!mCameraSwitched)
		{
			// The return tutorial starts only when the intro one does not.
			if(!TutorialManager.StartTutorial(_TutorialTextAsset, "tnPetDinerIntro", true, 12))
				TutorialManager.StartTutorial(_TutorialTextAsset, "tnPetDinerReturn", false, 12);
			mCameraSwitched = true;
			_Camera.gameObject.active = true;
			RsResourceManager.DestroyLoadScreen();
			GameObject petPfm = GameObject.Find("PfMarker_Pet");
			GameObject petObj = GameObject.Find("Pet");
			mPet = (PsPet)petObj.GetComponent("PsPet");
			mPet._FollowAvatar = false;
			mPet._IdleAnimName = "EatBeg";
			mPet.SetState(Character_State.idle);
			mPet.Initialize(_Camera, 0);
			// Only the x scale is stored; Back restores it to all three axes.
			mOldPetScale = petObj.transform.localScale.x;
			petObj.transform.localScale = new Vector3(_PetScale, _PetScale, _PetScale);
			petObj.transform.position = petPfm.transform.position;
			petObj.transform.rotation = petPfm.transform.rotation;
			UiCursorManager.SetDefaultCursor("Arrow");
			MarkInputProcessed();
			Input.ResetInputAxes();
		}
		if(mFoodObj !=null)
		{
			// Food that has gone inactive is destroyed and the menu is re-enabled; while the food
			// stays active, the menu is disabled every frame.
			if(!mFoodObj.gameObject.active)
			{
				Destroy(mFoodObj.gameObject);
				mFoodObj = null;
				mDinerMenu.Enable();
			}
			else
			{
				mDinerMenu.Disable();
			}
		}
		base.Update();
	}

	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);
		if(item.GetName() == "BackBtn")
		{
			// Clearing mCameraSwitched means a later Update would redo the camera and pet setup.
			mCameraSwitched = false;
			_Camera.active = false;
			SetInteractive(false);
			base.gameObject.active = false;
			mPet.gameObject.transform.localScale = new Vector3(mOldPetScale, mOldPetScale, mOldPetScale);
			SnChannel.StopPool("VO_Pool");
			TutorialManager.StopTutorials();
			AvAvatar.pStartLocation="PfMarker_DinerExit";
			RsResourceManager.LoadLevel("Petland");
		}
		else if ( item.GetName() == "HelpBtn" )
		{
			mIdleMgr.OnIdlePlay();
		}
	}

	public void SetFood(PetDinerItemData fd)
	{
        if (fd.PetLiked(mPet.GetPetType()))
        {
            mFoodObj = (Transform)Instantiate(fd._Object, mFoodPos, mFoodRot);
            mFoodObj.gameObject.active = true;
            mPet.DoEat(mFoodObj);
			mPet._IdleAnimName = "NavSitIdle";
			// Random.value lies in [0, 1], so each positive line plays about half the time.
			if(UnityEngine.Random.value > 0.5f)
			{
				SnChannel.Play(_FoodPos1, "VO_Pool", true, null);
			}
			else
			{
				SnChannel.Play(_FoodPos2, "VO_Pool", true, null);
			}
			TaskManager.CheckForTaskCompletion("PetNurture", "GiveFood");
        }
        else
        {
            mFoodObj = (Transform)Instantiate(fd._Object, mFoodPos, mFoodRot);
            mFoodObj.gameObject.active = true;
            // Refused food has its animation stopped before the pet plays its refusal.
            mFoodObj.gameObject.animation.Stop();
            mPet.DoRefuseEat(mFoodObj);
            SnChannel.Play(_FoodNeg, "VO_Pool", true, null);
        }

	}
}
