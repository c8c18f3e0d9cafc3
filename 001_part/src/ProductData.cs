/*
 * Holds the player's story progress (last scene, unlocked pets, play-through count, level,
 * mission, step, completed task IDs and tutorial names) in one static record loaded through the
 * web service. The first read of pInstance calls Init, which sends a single request.
 * ServiceEventHandler then fills mInstance from the reply and patches missing values, or falls
 * back to InitDefault when no data or an error comes back. Until then mInstance is null and
 * pIsReady is false. Completed tutorials live in mTutorialsList and are copied into the record
 * only when Save runs, and Save sends nothing outside story mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class ProductData
{
	/// <summary>
	/// Used by InitDefault and when a loaded record has 0 unlocked pets; CompletePlayThrough adds
	/// one per finished play through below MAX_PLAY_THROUGH.
	/// </summary>
	public const int STARTING_PET_COUNT	= 15;
	public const int MAX_PLAY_THROUGH	= 3;
	
	private string lastSceneField;
	private int unlockedPetsField;
	private int playThroughField;
	private int levelField;
	private int missionField;
	private int stepField;
	/// <summary>
	/// Completed task IDs, null when none; CompleteTask swaps in a grown copy rather than editing
	/// the array.
	/// </summary>
	private int[] tasksField;
	/// <summary>
	/// Only refreshed from mTutorialsList inside Save, so between saves the list is the current
	/// state.
	/// </summary>
	private string[] tutorialsField;
	
	// Accessors for all product data
	public string LastScene { get { return lastSceneField; } set { lastSceneField = value; } }
	public int UnlockedPets { get { return unlockedPetsField; } set { unlockedPetsField = value; } }

	public int PlayThrough { 
		get { return playThroughField; }
		set { playThroughField = value; }
	}

	public int Level { get { return levelField; } set { levelField = value; } }
	public int Mission { get { return missionField; } set { missionField = value; } }
	public int Step { get { return stepField; } set { stepField = value; } }
	public int[] Tasks { get { return tasksField; } set { tasksField = value; } }
	public string[] Tutorials { get { return tutorialsField; } set { tutorialsField = value; } }
	
	private static ProductData mInstance;
	public static ProductData pInstance
	{
		get
		{
			// Init requests the data at most once, so this still returns null until
			// ServiceEventHandler or InitDefault sets mInstance.
			if (!pIsReady)
				Init();
			return mInstance;
		}
	}
	
	public static bool pIsReady
	{
		get { return (mInstance != null); }
	}
	
	private static bool mInitialized = false;
	
	private static List<string> mTutorialsList = null;
	public static List<string> pTutorialsList {
		get { return mTutorialsList; }
		set { mTutorialsList = value; }
	}
	
	public static void Init()
	{
		if (!mInitialized)
		{
			// Set before the request goes out and never cleared, so repeated pInstance reads while
			// the reply is pending send no second request.
			mInitialized = true;
			WsWebService.GetProductData(ServiceEventHandler, null);
		}
		
	}

	/// <summary>
	/// Inits the product data with default values.
	/// </summary>
	public static void InitDefault () 
	{
		mInstance = new ProductData();
		mInstance.LastScene = "AvatarCreator";
		mInstance.UnlockedPets = ProductData.STARTING_PET_COUNT;
		mInstance.PlayThrough = 0;
		mInstance.Level = 0;
		mInstance.Mission = 0;
		mInstance.Step = -1;
		mInstance.Tasks = null;
		mInstance.Tutorials = null;
		// Replaces the list, dropping any tutorial names held in memory.
		ProductData.mTutorialsList = new List<string>();
	}

	/// <summary>
	/// Save the product data to the server. Only done in story mode.
	/// </summary>
	public static void Save()
	{
		if (pIsReady)
		{
			if (WiiFrameUpdate.pGameMode == GameMode.STORY)
			{
				// Without this copy the stored record would miss tutorials added since the last
				// load or save.
				mInstance.Tutorials = mTutorialsList.ToArray();
				// The handler only acts on GET_PRODUCT, so the reply to this call is just logged.
				WsWebService.SetProductData(mInstance, ServiceEventHandler, null);
			}
		}
	}
	
	private static void ServiceEventHandler(WsServiceType inType, WsServiceEvent inEvent,
	                                 float inProgress, object inObject, object inUserData)
	{
		Debug.Log(":::::::::::::::::::::::: PRODUCT DATA WEB SERVICE CALL RESPONSE TYPE: " + inType.ToString() + ", EVENT: " + inEvent.ToString());
		
		if (inType == WsServiceType.GET_PRODUCT)
		{
			switch (inEvent)
			{
				case WsServiceEvent.COMPLETE:
					mInstance = (ProductData) inObject;
					if (mInstance != null)
					{
						Debug.Log("PRODUCT DATA RECEIVED:");
						Debug.Log("------------> LASTSCENE: " + (mInstance.LastScene == null ? "NULL" : mInstance.LastScene));
						Debug.Log("------------> UNLOCKED PETS: " + mInstance.UnlockedPets.ToString());
						Debug.Log("------------> PLAY THROUGH: " + mInstance.PlayThrough.ToString());
						Debug.Log("------------> LEVEL: " + mInstance.Level.ToString());
						Debug.Log("------------> MISSION: " + mInstance.Mission.ToString());
						Debug.Log("------------> STEP: " + mInstance.Step.ToString());
						Debug.Log("------------> TUTORIAL COUNT: " + (mInstance.Tutorials == null ? "NULL LIST" : mInstance.Tutorials.Length.ToString()));
						// A missing or empty last scene falls back to Neighborhood, whereas a
						// brand-new default record starts at AvatarCreator.
						if (mInstance.LastScene == null || mInstance.LastScene == "")
							mInstance.LastScene = "Neighborhood";
						if (mInstance.Tutorials != null)
							mTutorialsList = new List<string>(mInstance.Tutorials);
						else
						    mTutorialsList = new List<string>();
						// Zero is treated as unset and raised to STARTING_PET_COUNT.
						if(mInstance.UnlockedPets == 0)
							mInstance.UnlockedPets = ProductData.STARTING_PET_COUNT;
					}
					else
					{
						Debug.Log("WEB SERVICE CALL GetProductData RETURNED NO DATA!!!");
						InitDefault();
					}
					break;
					
				case WsServiceEvent.ERROR:
					Debug.LogError("WEB SERVICE CALL GetProductData FAILED!!!");
					// Falling back to defaults still makes pIsReady true, now with a fresh record;
					// other events are ignored.
					InitDefault();
					break;
			}
		}
	}
	
	/// <summary>
	/// Checks if a task has been completed.
	/// </summary>
	/// <param name="inTaskID">Task ID to check.</param>
	/// <returns><c>true</c> if the task has been completed, <c>false</c> if not.</returns>
	public static bool TaskComplete(int inTaskID)
	{
		if (pIsReady && mInstance.Tasks != null)
		{
			foreach (int task in mInstance.Tasks)
			{
				if (task == inTaskID)
					return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Completes the task.
	/// </summary>
	/// <param name="inTaskID">Task ID to complete.</param>
	public static void CompleteTask (int inTaskID)
	{
		if (pIsReady)
		{
			if (mInstance.Tasks == null)
			{
				mInstance.Tasks = new int[1];
				mInstance.Tasks[0] = inTaskID;
			}
			else if (!TaskComplete(inTaskID))
			{
				// Duplicate IDs are skipped by TaskComplete; e.g. Tasks {4, 7} plus 9 gives {4, 7,
				// 9}, plus 7 leaves it unchanged. Nothing is saved here.
				int[] tempTasks = (int[])mInstance.Tasks.Clone();
				Array.Resize(ref tempTasks, tempTasks.Length + 1);
				tempTasks[tempTasks.Length - 1] = inTaskID;
				mInstance.Tasks = tempTasks;
			}
		}
	}

	/// <summary>
	/// Increments play through and sets mission values to defaults
	/// </summary>	
	public static void CompletePlayThrough ()
	{
		if (pIsReady)
		{
			// Example: PlayThrough 2 resets mission values, adds a pet and becomes 3; at 3 nothing
			// is reset and it becomes 4.
			if (mInstance.PlayThrough < ProductData.MAX_PLAY_THROUGH)
			{
				mInstance.UnlockedPets += 1;
				mInstance.Level = 0;
				mInstance.Mission = 0;
				mInstance.Step = -1;
				mInstance.Tasks = null;
				Debug.Log("(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_) PLAY THROUGH COMPLETED, MISSION VALUES RESET, UNLOCKED PETS: " + mInstance.UnlockedPets.ToString() + ", PLAY THROUGH: " + (mInstance.PlayThrough + 1).ToString());
			}
			else
			{
				Debug.Log("(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_)(_) LAST PLAY THROUGH COMPLETED, MISSION VALUES NOT RESET!");
			}
		
			// Counts on past MAX_PLAY_THROUGH even though mission values stop resetting.
			mInstance.PlayThrough += 1;
		}
		else
		{
			Debug.LogError("ERROR: CompletePlayThrough called when ProductData is not ready!!");
		}
	}

	/// <summary>
	/// Add a tutorial name to the completed tutorials list
	/// </summary>	
	public static int AddTutorial (string tutName)
	{
		// Returns the new count, e.g. {"A"} plus "B" gives 2, or -1 when the name is already there
		// or the list is not loaded; saving happens at once, in story mode only.
		if (!TutorialComplete(tutName) && mTutorialsList != null)
		{
			mTutorialsList.Add(tutName);
			Save();
			return mTutorialsList.Count;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Check if there is a tutorial name in the completed tutorials list
	/// </summary>	
	public static bool TutorialComplete (string tutName)
	{
		// List.Contains compares strings case-sensitively.
		if (mTutorialsList != null && mTutorialsList.Contains(tutName))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Reset the tutorial to incomplete.. only should be used for replay tutorial button	
	/// </summary>	
	public static void ResetTutorial ()
	{
		// Clears every completed tutorial, not just one; Save stores the empty list only in story
		// mode.
		mTutorialsList.Clear();
		ProductData.Save();
	}
	
	
}
