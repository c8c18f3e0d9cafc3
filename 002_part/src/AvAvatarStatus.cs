/*
 * Tracks the avatar's level and experience, which are kept in ProductData.pInstance as Level and
 * Mission, and shows a popup with a badge image for them. Init must run first. It finds or creates
 * the popup object, hides it and starts loading an asset bundle asynchronously.
 * ResourceEventHandler stores the bundle when loading completes; until then GetStatusImage returns
 * null. Show and Hide switch the avatar state and UI between the popup and normal play, and Show
 * builds the badge item on first use and swaps its texture afterwards.
 */
using UnityEngine;

public class AvAvatarStatus
{
	/// <summary>
	/// Result codes of CanChangeToLevel, which returns AS_NO_ERROR, AS_ERROR_NOT_ALLOWED or
	/// AS_ERROR_MAX_LEVEL.
	/// </summary>
	public const int	AS_NO_ERROR = 0; 
	public const int	AS_ERROR_NOT_ALLOWED = -100; 
	public const int	AS_ERROR_NO_DOWNLOAD = -101; 
	public const int	AS_ERROR_MAX_LEVEL = -102; 
	public const int	AS_ERROR_NO_SUPERGEM = -103; 
	public const string	AS_STATUS_UI_OBJ = "PfUiBookPopUp"; 
	public const string	AS_STATUS_UI_BKG = "BkgBookPopUp"; 
	public const string	AS_STATUS_UI_ITEM = "StatusImage"; 
	public const string	AS_ASSET_BUNDLE_URL = "RS_DATA/zzLiPSBooks.unity3d"; 
	/// <summary>
	/// GetStatusImage uses these three strings to turn a colour badge key into a stage key.
	/// </summary>
	public const string	AS_ASSET_BTN_PREFIX = "Btn"; 
	public const string	AS_ASSET_STAGE_PREFIX = "Stage"; 
	public const string	AS_ASSET_COMPLETE_SUFFIX = "Up"; 
	public const float	AS_IMAGE_WIDTH = 165.0f;
	public const float	AS_IMAGE_HEIGHT = 185.0f;
	public const string tfBadgeNsNameGreyKey = "tfBadgeNsNameGrey";
	public const string tfBadgeNsNameColorKey = "tfBadgeNsNameColor";

	private static UiBookPopUp		mStatusUI;
	private static GameObject		mStatusObj;
	private static RsBundle			mAssetBundle;
	private static bool				mInitialized;
	private static int				mMode;
	/// <summary>
	/// Cache for pExperienceNeeded, with the level it was read for.
	/// </summary>
	private static int				mExperienceNeeded = -1;
	private static int				mExperienceNeededLevel = -1;

	/// <summary>
	/// Also needs the bundle, which arrives only after ResourceEventHandler gets COMPLETE.
	/// </summary>
	public static bool pIsImageReady { get { return (pIsReady && mAssetBundle != null); } }
	public static bool pIsReady { get { return (mInitialized && ProductData.pInstance != null && CoLevelData.pIsReady); } }
	public static int pMaxNonMemberLevel { get { return 0; } }
	public static int pLevelCount { get { return CoLevelData.GetRecordCount(); } }

	public static int pLevel
	{
		get { return pIsReady ? ProductData.pInstance.Level : 0; }
		// Does nothing while not ready. A new level resets experience to 0 and invalidates the
		// cached requirement.
		set 
		{ 
			if (pIsReady)
			{
				ProductData.pInstance.Level = value;
				ProductData.pInstance.Mission = 0; 
				mExperienceNeeded = -1;
			}
		}
	}

	public static int pQuestCount 
	{ 
		get 
		{ 
			if(pIsReady)
			{
				UtData levelQuestData = CoLevelData.pQuestData;
				if(levelQuestData != null)
				{
					return levelQuestData.GetRecordCount();
				}
			}
			return 0;
		}
	}

	public static int pMode { get { return mMode; } }

	public static int pExperience
	{
		get { return pIsReady ? ProductData.pInstance.Mission : 0; }
		set { if (pIsReady) ProductData.pInstance.Mission = value; }
	}

	public static int  pExperienceNeeded
	{
		get 
		{ 
			// -1 marks the cached value as not yet read; it stays -1 while not ready or when the
			// params data is null. It is read again for a level set without the pLevel setter (a
			// completed play through).
			if (pIsReady && (mExperienceNeeded == -1 || mExperienceNeededLevel != pLevel))
			{
				mExperienceNeeded = -1;
				mExperienceNeededLevel = pLevel;
				UtData levelQuestParamsData = CoLevelData.pQuestLevelParamsData;
				if (levelQuestParamsData != null)
				{
					// The stored value is read as uint and cast to int.
					mExperienceNeeded = (int)levelQuestParamsData.GetValue<uint>(null, "tfExp", 0);
				}
			}
			return mExperienceNeeded;
		}
	}

	public static void		Init()
	{
		// mInitialized is what makes repeat calls do nothing, and pIsReady also depends on it.
		if (!mInitialized)
		{
			mInitialized = true;

			// Reuses a popup that already exists, such as one kept from earlier by
			// DontDestroyOnLoad, before loading the prefab.
			mStatusObj = GameObject.Find(AS_STATUS_UI_OBJ);
			if(mStatusObj == null)
			{
				mStatusObj = (GameObject)Object.Instantiate(Resources.Load(AS_STATUS_UI_OBJ));
				mStatusObj.name = AS_STATUS_UI_OBJ;
				GameObject.DontDestroyOnLoad(mStatusObj);
			}

			mStatusUI = (UiBookPopUp)mStatusObj.GetComponent(typeof(UiBookPopUp));
			mStatusUI.SetVisibility(false);

			// The handler is named by a string on this type, and the bundle reaches mAssetBundle
			// through it.
			RsResourceManager.Load(AS_ASSET_BUNDLE_URL,
				new RsResourceEventHandler(typeof(AvAvatarStatus), "ResourceEventHandler"));
		}
	}

	/// <summary>
	/// Goes through the pExperience setter, so it is ignored while not ready.
	/// </summary>
	public static void AddExperience(int inDelta) { pExperience += inDelta; }

	/// <summary>
	/// Negative levels are not checked and return AS_NO_ERROR in normal mode.
	/// </summary>
	public static int CanChangeToLevel(int inLevel)
	{
		if(WiiFrameUpdate.pGameMode != GameMode.Normal)
		{
			return AS_ERROR_NOT_ALLOWED;
		}
		// Levels past the last record are refused.
		if(inLevel >= CoLevelData.GetRecordCount())
		{
			// With 5 level records, levels 0–4 pass and level 5 gives -102.
			return AS_ERROR_MAX_LEVEL;
		}
		return AS_NO_ERROR;
	}

	public static void Show()
	{
		if(mStatusUI != null)
		{
			// Hide later sets PAUSED, not whatever state was active before this call.
			AvAvatar.pState = AvAvatarState.STATUS;

			AvAvatar.SetUIActive(false);

			// The reward message plays only when this resource id validates.
			string subTaskName = TaskManager.pInstance.pQuestDataRec.GetValue<string>("tfRewardIMNsName");
			if(TaskData.ValidateResourceID(subTaskName))
			{
				string imageName = TaskManager.pInstance.pQuestDataRec.GetValue<string>("tfRewardObjectNsName");
				CoMessageSystem.PlayMessage(imageName, TaskManager.pInstance.GetQuestDialog(subTaskName));
			}

			int curXP = pExperience;
			int curLevel = pLevel;

			// If the background item is missing, no image is added, but the popup is still shown.
			UiItem statusImage = mStatusUI.FindItem(AS_STATUS_UI_ITEM);
			if(statusImage == null)
			{
				UiItem bkg = mStatusUI.FindItem(AS_STATUS_UI_BKG);
				if(bkg != null)
				{
					// The texture may be null if the bundle has not loaded yet.
					statusImage = new UiItem(GetStatusImage(curLevel, curXP), 0.0f, 0.0f, 0);
					statusImage.SetName(AS_STATUS_UI_ITEM);

					statusImage.SetCenterReg(true);
					statusImage.SetScaleInPixels(AS_IMAGE_WIDTH, AS_IMAGE_HEIGHT);

					bkg.AddChildItem(statusImage);
				}
			}
			else
			{
				statusImage.SetTexture(GetStatusImage(curLevel, curXP));
			}

			mStatusUI.SetVisibility(true);
			mStatusUI._BadgeBoardAppearSnd.Play();
		}
	}

	public static void Hide()
	{
		if(mStatusUI != null)
		{
			mStatusUI.SetVisibility(false);
			AvAvatar.pState = AvAvatarState.PAUSED;
			AvAvatar.SetUIActive(true);
		}
	}

	/// <summary>
	/// inLevelIdx picks the tsQuestLevelParams entry. Show passes the current experience as
	/// inQuestIdx: 0 gives the grey badge, -1 the colour badge, a positive value a stage image, and
	/// values below -1 give null.
	/// </summary>
	public static Texture GetStatusImage(int inLevelIdx, int inQuestIdx)
	{
		Texture statusTexture = null;

		// The memory readings are only logged, as the difference after loading.
		uint preMemory1Allocated = WiiPerf.Memory1Allocated();
		uint preMemory2Allocated = WiiPerf.Memory2Allocated();

		if(mAssetBundle != null && CoLevelData.pIsReady)
		{
			UtData levelQuestParamsData = CoLevelData.GetValueByIndex<UtData>("tsQuestLevelParams", inLevelIdx);
			if(levelQuestParamsData != null)
			{
				switch(inQuestIdx)
				{
					case 0:
					{
						string textureKey = levelQuestParamsData.GetValue<string>(null, tfBadgeNsNameGreyKey, 0);
						Debug.Log("*************************** STATUS BASE TEXTURE NAME: " + textureKey);
						statusTexture = (Texture2D)mAssetBundle.Load(textureKey, typeof(Texture));
					}
					break;

					case -1:
					{
						string textureKey = levelQuestParamsData.GetValue<string>(null, tfBadgeNsNameColorKey, 0);
						Debug.Log("*************************** STATUS COMPLETE TEXTURE NAME: " + textureKey);
						statusTexture = (Texture2D)mAssetBundle.Load(textureKey, typeof(Texture));
					}
					break;

					default:
					{
						if(inQuestIdx > 0)
						{
							string textureKey = levelQuestParamsData.GetValue<string>(null, tfBadgeNsNameColorKey, 0);

							// Replace changes every occurrence. With 3, "BtnLionUp" becomes
							// "StageLionUp" and then "StageLion_03"; 12 gives "_12" and 123 gives
							// "_123".
							textureKey = textureKey.Replace(AS_ASSET_BTN_PREFIX,AS_ASSET_STAGE_PREFIX);
							textureKey = textureKey.Replace(AS_ASSET_COMPLETE_SUFFIX,"_" + inQuestIdx.ToString("00"));
							Debug.Log("*************************** STATUS STAGE TEXTURE NAME: " + textureKey);
							statusTexture = (Texture2D)mAssetBundle.Load(textureKey, typeof(Texture));
							// If the bundle has no stage image, the colour badge is used instead.
							if(statusTexture == null)
							{
								textureKey = levelQuestParamsData.GetValue<string>(null, tfBadgeNsNameColorKey, 0);
								statusTexture = (Texture2D)mAssetBundle.Load(textureKey, typeof(Texture));
							}
						}
					}
					break;
				}
			}
			else
			{
				Debug.LogError("ERROR: GetStatusImage -- LEVEL DATA NOT FOUND FOR INDEX: " + inLevelIdx);
			}
		}

		Debug.Log("///////////////////// Memory1 used for status image: " + (WiiPerf.Memory1Allocated() - preMemory1Allocated));
		Debug.Log("///////////////////// Memory2 used for status image: " + (WiiPerf.Memory2Allocated() - preMemory2Allocated));

		return statusTexture;
	}

	private static void ResourceEventHandler(string inURL, RsResourceLoadEvent inEvent, 
		float inProgress, object inObject)
	{
		// Other events are ignored, so a failed load leaves mAssetBundle null.
		if(inEvent == RsResourceLoadEvent.COMPLETE)
		{
			UtDebug.Assert(mStatusUI != null);

			// Keeps the bundle across scene loads, like the popup object.
			RsResourceManager.SetDontDestroy(inURL, true);
			mAssetBundle = (RsBundle)inObject;
		}
	}
}


/// <summary>
/// Holds a Task together with its sub data and record index, all set once by the constructor.
/// </summary>
public class TaskFilterData
{
	public Task		mTask;
	public UtData	mSubData;
	public int		mRecordIdx;
	public TaskFilterData(Task inTask, UtData inSubData, int inRecordIdx)
	{
		mTask = inTask;
		mSubData = inSubData;
		mRecordIdx = inRecordIdx;
	}
}
