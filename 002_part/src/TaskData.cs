/*
 * Holds the task table for one level and mission as static state shared by all callers. Init
 * builds a bundle name such as "TaskData2-1.bin" for level 2, mission 1, and asks
 * RsResourceManager to load it. The bytes arrive later in ResourceEventHandler, which parses them
 * and selects the "tsTask" container. Until both are set, pIsReady is false and lookups return -1,
 * 0 or default values.
 */
using UnityEngine;

public class TaskData
{
	public const string DATA_LOCATION =		"RS_DATA/";

	public const string tsTaskKey = "tsTask";
	public const string TaskIDKey = "TaskID";

	public const string tfUseFollowKey = "tfUseFollow";
	public const string tfTaskTypeKey = "tfTaskType";
    public const string tfOfferHintKey = "tfOfferHint";

	private static UtData mData = null;
	private static UtContainer mContainer = null;
	/// <summary>
	/// Set by Init before the load starts and read by the handler when the bytes arrive.
	/// </summary>
	private static string mContainerKey = "";

	#region Utilities
	/// <summary>
	/// First finds the record whose TaskID equals inTaskID, then reads inKey from it. An unknown ID
	/// gives default(TYPE), such as null for a string.
	/// </summary>
	public static TYPE GetValueByTask<TYPE>(string inKey, uint inTaskID)
	{
		int theIndex = GetRecordIndex(inTaskID);
		if (-1 == theIndex)
		{
			return (default(TYPE));
		}
		return (GetValueByIndex<TYPE>(inKey, theIndex));
	}

	public static TYPE GetValueByIndex<TYPE>(string inKey, int inIndex)
	{
		if (false == pIsReady)
		{
			return (default(TYPE));
		}
		return (mData.GetValue<TYPE>(mContainer, inKey, inIndex));
	}

	public static UtData pData
	{
		get { return mData; }
	}

	public static UtContainer pContainer
	{
		get { return mContainer; }
	}
    #endregion Utilities

	#region Lifecycle
	public static bool pIsReady
	{
		get { return (null != mData && null != mContainer); }
	}

	/// <summary>
	/// Only logs an error; loading requires the level-and-mission overload.
	/// </summary>
	public static UtStatus Init()
	{
		// this is the wrong thing to call
		Debug.LogError("ERROR: Incorrect TaskData initialization!!");
		return (UtStatus.NOT_INITIALIZED);
    }

	public static UtStatus Init(uint inLevel, int inMission)
	{
		UtStatus theStatus = UtStatus.SUCCESS;

		// Once data is loaded, later calls return SUCCESS without reloading, even for another
		// level or mission. Uninit must run first.
		if (false == pIsReady)
		{
			// locate data for level
			mContainerKey = TaskData.tsTaskKey;
			string theDataID = string.Format("TaskData{0}-{1}.bin", inLevel, inMission);
			theStatus = AssignData(theDataID);

			// AssignData returns SUCCESS as soon as the load is requested. Load or parse failures
			// therefore never reach this check and show only as pIsReady staying false.
			if (UtStatus.SUCCESS != theStatus)
			{
				Uninit();
			}
		}
		return (theStatus);
	}

	public static void Uninit()
	{
		if (null != mContainer)
		{
			mContainer = null;
		}
		if (null != mData)
		{
			mData = null;
		}
	}
	#endregion Lifecycle

	#region Data Access
	public static int GetRecordCount()
	{
		if (false == pIsReady)
		{
			return (0);
		}
		return (mData.GetRecordCount(mContainer));
	}

	public static int GetRecordIndex(uint inTaskID)
	{
		if (false == pIsReady)
		{
			return (-1);
		}
		return (mData.FindRecord<uint>(mContainer, 0, TaskData.TaskIDKey, inTaskID));
	}
	#endregion Data Access

	#region Content Validation
	/// <summary>
	/// Null and empty both count as absent, and any other text, even whitespace, is accepted.
	/// </summary>
	public static bool ValidateResourceID(string inResIDString)
	{
		if (null == inResIDString)
		{
			return (false);
		}
		if ("" == inResIDString)
		{
			return (false);
		}
		return (true);
	}
	#endregion Content Validation

	#region Resource Access
	private static UtStatus AssignData(string inDataID)
	{
		RsResourceManager.Load(DATA_LOCATION + inDataID, new RsResourceEventHandler(typeof(TaskData), "ResourceEventHandler"),RsResourceType.BUNDLE);
		return (UtStatus.SUCCESS);
	}

	private static void ResourceEventHandler(string inURL, 
		RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		if (RsResourceLoadEvent.COMPLETE == inEvent)
		{
			byte[] dataBytes = (byte[]) inObject;
			// The bundle is unloaded as soon as its bytes are taken, before parsing.
			RsResourceManager.Unload(inURL);

			mData = new UtData(dataBytes, true);
			// On a parse failure mContainer is not assigned, so pIsReady stays false while it is
			// null.
			if (UtStatus.SUCCESS != mData.pLastStatus)
			{
				Debug.LogError("ERROR: TASK DATA UNABLE TO READ RESOURCE FROM: " + inURL);
				return;
			}
			mContainer = mData.GetContainer(mContainerKey);
			if (null == mContainer)
			{
				Debug.LogError("ERROR: TASK DATA UNABLE TO FIND CONTAINER: " + mContainerKey);
				return;
			}
			// we don't care about the status at this level
		}
		else if (RsResourceLoadEvent.ERROR == inEvent)
		{
			Debug.LogError("ERROR: TASK DATA UNABLE TO LOAD RESOURCE AT: " + inURL);
			// we don't care about the status at this level
		}
	}
	#endregion Resource Access
}
