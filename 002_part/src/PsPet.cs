using UnityEngine;

/// <summary>
/// The player's pet in a level: loaded from the current pet's saved data (Init), it follows the
/// avatar, plays its idle and its tricks, eats, fetches the ball, wears a hat and gets dirty over
/// time while its dirt timer runs. The static side holds the current pet and its saved data
/// (mData), which SaveAsCurrent writes back to the game's save data.
/// </summary>
public class PsPet : MonoBehaviour
{
	/// <summary>
	/// First column of the pet kit tables' bundle names; the bundle of each Pet_Bundle_Type follows
	/// in the enum's order.
	/// </summary>
	private const int BUNDLE_FIELD_START = 3;

	/// <summary>
	/// While set, pets don't get dirtier (the pet house, the groom and the show pause it).
	/// </summary>
	public static bool _DirtyTimerPaused = false;
	public static PetDataPet mData = null;
	public static bool mIsReady = false;

	private static PsPet mCurrentPet = null;
	private static Pet_Bundle_Type mGlobalBundleType = Pet_Bundle_Type.Navigation;
	private static float mCurrentCleanness = 1.0f;
	private static Texture[] mDirtyTextures = null;
	private static PetKitLoader mKitLoader = null;

	public string _Name = "";
	public string _PfName = "";
	public string _TexName = "";
	public string _Type = "";
	public Texture2D _SkinTexture = null;
	public string _IdleAnimName = "NavStand";
	public string _WalkAnimName = "NavWalk";
	public string _RunAnimName = "NavRun";
	public string _EatAnimName = "EatEat";
	public string _RefuseAnimName = "NavReactNegative";
	public string[] _AnimSeq = null;
	public bool _FollowAvatar = true;
	public bool _FollowFront = false;
	public float _FollowDistance = 1.5f;
	public float _WalkSpeed = 2.0f;
	public float _RunSpeed = 5.0f;
	public string _HeadBoneName = "Head";
	public float _HeadHeight = 0.8f;
	/// <summary>
	/// Seconds of play after which the pet is one step dirtier.
	/// </summary>
	public float _DirtyTime = 300.0f;
	public float _DirtyStep = 0.25f;

	[System.NonSerialized]
	public Transform mBallObj = null;
	[System.NonSerialized]
	public BallPlayGround mPlayGround = null;

	private Character_State mState = Character_State.idle;
	private float mCleanness = 1.0f;
	private float mDirtyTimer = 0.0f;
	private float mMoveSpeed = 2.0f;
	private Transform mMoveTarget = null;
	private Transform mEatObj = null;
	private Transform mHat = null;
	private string mHatGeometry = "";
	private string mHatTexture = "";
	private string mCurAnim = "";
	private int mSeqIdx = -1;
	private int mSeqCount = 0;
	private Camera mCamera = null;

	#region Static: the current pet

	/// <summary>
	/// Loads the current pet of the saved data in the bundle of the global bundle type, puts the
	/// marker under it and makes it the current pet; mIsReady is set once it stands in the level.
	/// </summary>
	public static void Init(Transform inMarker, PetDataPet inData)
	{
		mData = inData;
		mIsReady = false;
		mKitLoader = new PetKitLoader(inMarker, inData, mGlobalBundleType);
		mKitLoader.SetLocked(false);
		mKitLoader.LoadMainTable("RS_DATA/TbPetKits.xml", "tnPetUnlocks");
	}

	public static PsPet GetCurrentPet()
	{
		return mCurrentPet;
	}

	public static void SetGlobalBundleType(Pet_Bundle_Type inType)
	{
		mGlobalBundleType = inType;
	}

	/// <summary>
	/// The column of a pet kit table that names the pet's bundle for this room.
	/// </summary>
	public static int GetBundleFieldIndex(Pet_Bundle_Type inType)
	{
		return BUNDLE_FIELD_START + (int)inType;
	}

	public static void HideCurrentPet(bool inHide)
	{
		if (mCurrentPet != null)
		{
			mCurrentPet.gameObject.SetActiveRecursively(!inHide);
		}
	}

	public static void SetFollowAvatar(bool inFollow)
	{
		if (mCurrentPet != null)
		{
			mCurrentPet._FollowAvatar = inFollow;
		}
	}

	/// <summary>
	/// The player gave the pet back: no current pet in the save data any more.
	/// </summary>
	public static void SetNoCurrentPet()
	{
		mData = null;
		mCurrentCleanness = 1.0f;
		if (WsWebService.mWiiSaveGame != null)
		{
			WsWebService.mWiiSaveGame.pCurrentPetData = null;
		}
	}

	/// <summary>
	/// Loads the dirt overlays, cleanest first, which SetCleaness puts on the pets.
	/// </summary>
	public static void LoadDirtyTextures()
	{
		if (mDirtyTextures == null)
		{
			RsResourceManager.Load("RS_DATA/PetDirt.unity3d", new RsResourceEventHandler(typeof(PsPet), "OnDirtBundleEvent"));
		}
	}

	public static void OnDirtBundleEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		RsBundle bundle = inObject as RsBundle;
		if (inEvent == RsResourceLoadEvent.COMPLETE && bundle != null)
		{
			Object[] all = bundle.LoadAll(typeof(Texture));
			mDirtyTextures = new Texture[all.Length];
			for (int i = 0; i < all.Length; i++)
			{
				mDirtyTextures[i] = (Texture)all[i];
			}
		}
		else if (inEvent == RsResourceLoadEvent.ERROR)
		{
			Debug.LogError("ERROR: Pet dirt textures failed to load from " + inURL);
		}
	}

	#endregion

	#region Setup and state

	/// <summary>
	/// Puts the pet in a room's view: drawn by inCamera on layer inLayer, facing it.
	/// </summary>
	public void Initialize(Camera inCamera, int inLayer)
	{
		mCamera = inCamera;
		SetLayer(transform, inLayer);
		mMoveTarget = null;
		mBallObj = null;
	}

	private static void SetLayer(Transform inRoot, int inLayer)
	{
		inRoot.gameObject.layer = inLayer;
		foreach (Transform child in inRoot)
		{
			SetLayer(child, inLayer);
		}
	}

	public Character_State GetState()
	{
		return mState;
	}

	public void SetState(Character_State inState)
	{
		mState = inState;
		if (inState == Character_State.idle)
		{
			mMoveTarget = null;
			mSeqIdx = -1;
			PlayAnim(_IdleAnimName);
		}
	}

	public string GetPetType()
	{
		return _Type;
	}

	public Vector3 GetHeadPosition()
	{
		Transform head = FindBone(transform, _HeadBoneName);
		if (head != null)
		{
			return head.position;
		}
		return transform.position + Vector3.up * _HeadHeight;
	}

	private static Transform FindBone(Transform inRoot, string inName)
	{
		if (inRoot.name == inName)
		{
			return inRoot;
		}
		foreach (Transform child in inRoot)
		{
			Transform found = FindBone(child, inName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	#endregion

	#region Animations

	public void PlayAnim(string inName)
	{
		PlayAnim(inName, 0, 1.0f);
	}

	/// <summary>
	/// Plays an animation once (inLoop 0) or looping, at inSpeed; a one-off returns the pet to
	/// its idle when it ends.
	/// </summary>
	public void PlayAnim(string inName, int inLoop, float inSpeed)
	{
		if (inName == null || inName.Length == 0)
		{
			return;
		}
		mCurAnim = inName;
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.CrossFade(inName);
			AnimationState state = anim[inName];
			if (state != null)
			{
				bool loop = inLoop != 0 || inName == _IdleAnimName;
				state.wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
				state.speed = inSpeed;
			}
		}
		if (inName != _IdleAnimName && mState == Character_State.idle)
		{
			mState = Character_State.action;
		}
	}

	private bool IsAnimDone()
	{
		Animation anim = GetComponent<Animation>();
		return anim == null || anim[mCurAnim] == null || !anim.IsPlaying(mCurAnim);
	}

	/// <summary>
	/// Plays the first inCount animations of _AnimSeq one after the other (a trick).
	/// </summary>
	public void DoAnimSeq(int inCount)
	{
		if (_AnimSeq == null || _AnimSeq.Length == 0)
		{
			return;
		}
		mSeqCount = Mathf.Min(inCount, _AnimSeq.Length);
		mSeqIdx = 0;
		mState = Character_State.action;
		PlayAnim(_AnimSeq[0]);
	}

	public void StopAnimSeq()
	{
		SetState(Character_State.idle);
	}

	#endregion

	#region Actions

	public void DoEat(Transform inFood)
	{
		mEatObj = inFood;
		mState = Character_State.action;
		PlayAnim(_EatAnimName);
	}

	public void DoRefuseEat(Transform inFood)
	{
		mEatObj = inFood;
		mState = Character_State.action;
		PlayAnim(_RefuseAnimName);
	}

	/// <summary>
	/// Walks (or with inRun runs) to the target; the play ground's ball is picked up there.
	/// </summary>
	public void DoMoveTo(Transform inTarget, bool inRun)
	{
		mMoveTarget = inTarget;
		mMoveSpeed = inRun ? _RunSpeed : _WalkSpeed;
		mState = Character_State.move;
		PlayAnim(inRun ? _RunAnimName : _WalkAnimName, 1, 1.0f);
	}

	public void SetMoveSpeed(float inSpeed)
	{
		mMoveSpeed = inSpeed;
	}

	/// <summary>
	/// Puts the pet beside (or with _FollowFront in front of) the avatar, facing its way.
	/// </summary>
	public void MoveToAvatar()
	{
		GameObject avatar = AvAvatar.pObject;
		if (avatar == null)
		{
			return;
		}
		transform.position = FollowPosition(avatar.transform);
		transform.rotation = avatar.transform.rotation;
		if (mBallObj != null)
		{
			mBallObj.parent = null;
			mBallObj.position = transform.position + transform.forward * 0.5f;
			mBallObj = null;
			if (mPlayGround != null)
			{
				mPlayGround._BallThrown = false;
			}
		}
		SetState(Character_State.idle);
	}

	private Vector3 FollowPosition(Transform inAvatar)
	{
		Vector3 offset = _FollowFront ? inAvatar.forward : inAvatar.right;
		return inAvatar.position + offset * _FollowDistance;
	}

	/// <summary>
	/// Puts the hat (or none) on the pet's head and remembers its "bundle/resource" names for
	/// saving.
	/// </summary>
	public void SetHat(Transform inHat, string inGeometry, string inTexture)
	{
		if (mHat != null)
		{
			Destroy(mHat.gameObject);
		}
		mHat = inHat;
		mHatGeometry = (inHat != null && inGeometry != null) ? inGeometry : "";
		mHatTexture = (inHat != null && inTexture != null) ? inTexture : "";
		if (mHat != null)
		{
			Transform head = FindBone(transform, _HeadBoneName);
			mHat.parent = (head != null) ? head : transform;
			mHat.localPosition = (head != null) ? Vector3.zero : Vector3.up * _HeadHeight;
			mHat.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// 1 is clean, 0 as dirty as it gets; the matching dirt overlay goes on the pet. With inSave
	/// the value is kept as the current pet's.
	/// </summary>
	public void SetCleaness(float inCleanness, bool inSave)
	{
		mCleanness = Mathf.Clamp01(inCleanness);
		mDirtyTimer = 0.0f;
		if (inSave || this == mCurrentPet)
		{
			mCurrentCleanness = mCleanness;
		}
		if (mDirtyTextures != null && mDirtyTextures.Length > 0)
		{
			int idx = Mathf.Clamp((int)((1.0f - mCleanness) * mDirtyTextures.Length), 0, mDirtyTextures.Length - 1);
			Renderer r = GetComponentInChildren<Renderer>();
			if (r != null)
			{
				r.material.SetTexture("_DirtTex", mCleanness >= 1.0f ? null : mDirtyTextures[idx]);
			}
		}
	}

	/// <summary>
	/// This pet becomes the player's pet: its names, type and hat are written to the save data's
	/// current pet.
	/// </summary>
	public void SaveAsCurrent()
	{
		if (mData == null)
		{
			mData = new PetDataPet();
		}
		mData.Geometry = _PfName;
		mData.Texture = _TexName;
		mData.Name = _Name;
		mData.Type = _Type;
		mData.AccessoryGeometry = mHatGeometry;
		mData.AccessoryTexture = mHatTexture;
		mCurrentCleanness = mCleanness;

		if (WsWebService.mWiiSaveGame != null)
		{
			PetData current = new PetData();
			current.Pet = new PetDataPet[] { mData };
			WsWebService.mWiiSaveGame.pCurrentPetData = current;
		}
	}

	#endregion

	/// <summary>
	/// The pet wears its skin and starts in its state's animation.
	/// </summary>
	private void Start()
	{
		Renderer r = GetComponentInChildren<Renderer>();
		if (r != null && _SkinTexture != null)
		{
			r.material.mainTexture = _SkinTexture;
		}
		if (mState == Character_State.idle)
		{
			PlayAnim(_IdleAnimName);
		}
	}

	private void Update()
	{
		if (!_DirtyTimerPaused && mCleanness > 0.0f)
		{
			mDirtyTimer += Time.deltaTime;
			if (mDirtyTimer >= _DirtyTime)
			{
				SetCleaness(mCleanness - _DirtyStep, this == mCurrentPet);
			}
		}

		switch (mState)
		{
			case Character_State.move:
				UpdateMove();
				break;
			case Character_State.action:
				UpdateAction();
				break;
			case Character_State.idle:
				if (_FollowAvatar && AvAvatar.pObject != null)
				{
					Vector3 target = FollowPosition(AvAvatar.pObject.transform);
					if (Vector3.Distance(transform.position, target) > _FollowDistance)
					{
						transform.position = StepTowards(transform.position, target, _WalkSpeed * Time.deltaTime);
					}
				}
				break;
		}
	}

	private static Vector3 StepTowards(Vector3 inFrom, Vector3 inTo, float inMaxStep)
	{
		Vector3 d = inTo - inFrom;
		float dist = d.magnitude;
		return (dist <= inMaxStep) ? inTo : inFrom + d * (inMaxStep / dist);
	}

	private void UpdateMove()
	{
		if (mMoveTarget == null)
		{
			SetState(Character_State.idle);
			return;
		}
		transform.position = StepTowards(transform.position, mMoveTarget.position, mMoveSpeed * Time.deltaTime);
		if (Vector3.Distance(transform.position, mMoveTarget.position) > 0.3f)
		{
			return;
		}

		if (mPlayGround != null && mMoveTarget == mPlayGround._Ball)
		{
			// Fetched: the ball goes in the pet's mouth and back to the avatar.
			mBallObj = mMoveTarget;
			mBallObj.parent = transform;
			mBallObj.localPosition = Vector3.up * _HeadHeight;
			MoveToAvatar();
			return;
		}
		SetState(Character_State.idle);
	}

	private void UpdateAction()
	{
		if (!IsAnimDone())
		{
			return;
		}
		if (mSeqIdx >= 0 && mSeqIdx + 1 < mSeqCount)
		{
			mSeqIdx++;
			PlayAnim(_AnimSeq[mSeqIdx]);
			return;
		}
		if (mEatObj != null)
		{
			// Eaten, or refused: the food is taken away.
			mEatObj.gameObject.active = false;
			mEatObj = null;
		}
		SetState(Character_State.idle);
	}

	/// <summary>
	/// Finds the saved pet in the pet kit tables and loads its bundle for the room, then puts the
	/// pet in the level.
	/// </summary>
	private class PetKitLoader : CoPetBundleLoader
	{
		private Transform mMarker;
		private PetDataPet mPetData;
		private Pet_Bundle_Type mType;
		private string mPrefabName = "";
		private string mTextureName = "";

		public PetKitLoader(Transform inMarker, PetDataPet inData, Pet_Bundle_Type inType)
		{
			mMarker = inMarker;
			mPetData = inData;
			mType = inType;
		}

		/// <summary>
		/// The saved names are "RS_DATA/house bundle/resource"; the row whose house bundle,
		/// prefab and texture match gives the bundle of this room.
		/// </summary>
		public override void OnMainTableLoaded()
		{
			int houseIdx = GetBundleFieldIndex(Pet_Bundle_Type.House);
			int typeIdx = GetBundleFieldIndex(mType);
			for (int i = 0; i < _MasterTbl.GetRecordCount(); i++)
			{
				if (_MasterTbl.GetValue<string>((int)Bundle_Tbl_Columns.NAME, i) != "Pets")
				{
					continue;
				}
				UtTable tbl = _TableParser[_MasterTbl.GetValue<string>((int)Bundle_Tbl_Columns.TABLE, i)];
				for (int r = 0; r < tbl.GetRecordCount(); r++)
				{
					string house = "RS_DATA/" + tbl.GetValue<string>(houseIdx, r) + "/";
					if (mPetData.Geometry == house + tbl.GetValue<string>(1, r) && mPetData.Texture == house + tbl.GetValue<string>(2, r))
					{
						mPrefabName = tbl.GetValue<string>(1, r);
						mTextureName = tbl.GetValue<string>(2, r);
						ProcessBundle("RS_DATA/" + tbl.GetValue<string>(typeIdx, r));
					}
				}
			}
			if (_BundleNames.Count == 0)
			{
				Debug.LogError("ERROR: Pet [" + mPetData.Geometry + ", " + mPetData.Texture + "] is not in the pet kits.");
				return;
			}
			ProcessHatBundle(mPetData.AccessoryGeometry);
			ProcessHatBundle(mPetData.AccessoryTexture);
			base.OnMainTableLoaded();
		}

		private void ProcessHatBundle(string inName)
		{
			if (inName == null)
			{
				return;
			}
			string[] s = inName.Split('/');
			if (s.Length == 3)
			{
				ProcessBundle(s[0] + "/" + s[1]);
			}
		}

		public override void OnAllBundlesLoaded()
		{
			base.OnAllBundlesLoaded();
			GameObject prefab = LoadGameObject(_Bundles[0], mPrefabName);
			if (prefab == null)
			{
				return;
			}
			GameObject pet = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			pet.name = "Pet";
			pet.active = true;
			PsPet p = pet.GetComponent<PsPet>();
			if (p == null)
			{
				Debug.LogError("ERROR: Pet prefab " + mPrefabName + " has no PsPet.");
				return;
			}
			p._PfName = mPetData.Geometry;
			p._TexName = mPetData.Texture;
			p._Name = mPetData.Name;
			p._Type = mPetData.Type;
			p._SkinTexture = LoadTexture(_Bundles[0], mTextureName) as Texture2D;
			if (mMarker != null)
			{
				Transform marker = (Transform)Instantiate(mMarker, pet.transform.position, Quaternion.identity);
				marker.parent = pet.transform;
			}
			Transform hat = LoadHat(mPetData.AccessoryGeometry);
			if (hat != null)
			{
				p.SetHat(hat, mPetData.AccessoryGeometry, mPetData.AccessoryTexture);
			}
			p.SetCleaness(mCurrentCleanness, false);
			mCurrentPet = p;
			mIsReady = true;
		}

		private Transform LoadHat(string inName)
		{
			string[] s = (inName != null) ? inName.Split('/') : new string[0];
			if (s.Length != 3)
			{
				return null;
			}
			GameObject hat = LoadGameObject(FindBundle(s[0] + "/" + s[1]), s[2]);
			return (hat != null) ? ((GameObject)Instantiate(hat, Vector3.zero, Quaternion.identity)).transform : null;
		}
	}
}
