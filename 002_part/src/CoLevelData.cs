/*
 * Loads level data from a binary resource in the background and answers lookups against one
 * container in it, by record index or by ID. Init only requests the load. The resource handler
 * later builds the UtData and finds the container, and only then does pIsReady become true. Until
 * then, every query returns a default, 0, -1 or null.
 */
using UnityEngine;

public class CoLevelData
{
	// constants
	public const string tsQuestLevelKey = "tsQuestLevel";
	public const string tfQuestLevelKey = "tfQuestLevel";
	public const string tsQuestLevelParamsKey = "tsQuestLevelParams";
	public const string tsQuestKey = "tsQuest";
	public const string tsStoreKey = "tsStore";
	
	// statics
	private static int[] mIndexRemap = { 0, 2, 1 ,3, 4};

	// static fields
	private static UtData mData = null;
	
	private static string mContainerKey = "";
	private static UtContainer mContainer = null;
	
	
	public static TYPE GetValueByID<TYPE>(string inKey, uint inID)
	{
		// The index found here is already unmapped, and GetValueByIndex maps it again, so a record
		// stored at position 2 comes back as 1 and is then read from position 2.
		int index = GetRecordIndex(inID);
		if (index == -1)
		{
			return default(TYPE);
		}
		
		return GetValueByIndex<TYPE>(inKey, index); 
	}
	
	public static TYPE GetValueByIndex<TYPE>(string inKey, int inIndex)
	{
		if (pIsReady == false)
			return default(TYPE);
		
		return mData.GetValue<TYPE>(mContainer, inKey, RemapIndex(inIndex));
	}
			
	// static properties
	public static UtData			pData					{	get { return mData;	} }			// interface
	public static UtContainer		pContainer				{	get { return mContainer;	} }			// interface
	
	public static bool				pIsReady				{	get { return mData != null && mContainer != null; }	}
	
	public static UtData pQuestLevelParamsData
	{
		get {
			// The avatar's level is used as the logical record index, so level 1 reads stored
			// record 2.
			return pIsReady ? GetValueByIndex<UtData>(tsQuestLevelParamsKey, AvAvatarStatus.pLevel) : null;
		}
	}
	
	public static UtData pQuestData
	{
		get {
			return pIsReady ? GetValueByIndex<UtData>(tsQuestKey, AvAvatarStatus.pLevel) : null;
		}
	}

	public static UtData qStoreData
	{
		get {
			return pIsReady ? GetValueByIndex<UtData>(tsStoreKey, AvAvatarStatus.pLevel) : null;
		}
	}
	
	// methods
	public static UtStatus Init()
	{
		UtStatus status = UtStatus.NONE;
		
		if (pIsReady == false)
		{			
			// This is set before the load starts because the resource handler reads it to pick the
			// container.
			mContainerKey = tsQuestLevelKey;
			
			// AssignData only requests the load and reports NONE, so Uninit below is not reached
			// from here; readiness arrives later through the handler.
			status = AssignData( "LevelData.bin" );
								
			if (status != UtStatus.NONE)
			{
				Uninit();
			}
		}
		
		return status;
	}
	
	public static void Uninit()
	{
		if (mContainer != null)
			mContainer = null;

		if (mData != null)
			mData = null;
	}
	
	// queries
	public static int GetRecordCount()
	{
		if (pIsReady == false)
			return 0;
		
		return mData.GetRecordCount(mContainer);
	}
	
	public static int GetRecordIndex(uint inID)
	{
		if (pIsReady == false)
			return -1;	// indicates not found
	
		// Looks up the ID in the tfQuestLevelKey column. A result of -1 (not found) is returned as
		// it is, without unmapping.
		int index = mData.FindRecord<uint>(mContainer, 0, tfQuestLevelKey, inID);
		if (index != -1)
			index = UnmapIndex(index);
		
		return index;
	}
	
	private static int RemapIndex(int inIndex)
	{
		if (inIndex < mIndexRemap.Length)
			return mIndexRemap[inIndex];

		return inIndex;
	}

	private static int UnmapIndex(int inIndex)
	{
		for (int i=0; i<mIndexRemap.Length; i++)
			if (mIndexRemap[i] == inIndex)
				return i;

		return inIndex;
	}
	
	private static UtStatus AssignData(string inDataID)
	{
		// start asynchronous read
		RsResourceManager.Load("RS_DATA/" + inDataID, new RsResourceEventHandler(typeof(CoLevelData), "ResourceEventHandler"));
		
		// return that we have assigned and could be loading
		return UtStatus.NONE;
	}

	private static void ResourceEventHandler(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		if (inEvent == RsResourceLoadEvent.COMPLETE)
		{
			byte[] data = (byte[])inObject;
			RsResourceManager.Unload(inURL);
			
			mData = new UtData(data, true);
			// If the read fails, mData stays set but mContainer stays null, so pIsReady remains
			// false.
			if (mData.pLastStatus != UtStatus.NONE)
			{
				Debug.LogError("ERROR: UTDATA UNABLE TO READ RESOURCE FROM: "+inURL);
				return;
			}
			
			mContainer = mData.GetContainer(mContainerKey);
			if (mContainer == null)
			{
				Debug.LogError("ERROR: UTDATA UNABLE TO FIND CONTAINER: "+mContainerKey);
				return;
			}
		}
		else if (inEvent == RsResourceLoadEvent.ERROR)
		{
			Debug.LogError("ERROR: UTDATA UNABLE TO LOAD RESOURCE AT: "+inURL);
		}
	}
}
