/*
 * Keeps one static copy of a binary data table, loaded from a resource, and answers lookups by
 * record index or by an exact match on the object name column. Init asks the resource manager to
 * load the file. Its callback, ResourceEventHandler, then parses the bytes and sets mData and
 * mContainer. Until both are set, every lookup returns the type's default, 0 or -1. Uninit clears
 * both so that Init can load again.
 */
using System;
using UnityEngine;

public class CoGlobalListing
{
    public const string tsGlobalListingKey = "tsGlobalListing";
    public const string tfUniqueNameKey = "tfUniqueName";
    public const string tfObjectNsNameKey = "tfObjectNsName";
    public const string tfDragObjectNsNameKey = "tfDragObjectNsName";
    public const string tsNPCDataKey = "tsNPCData";
    public const string tsSpeechBlockKey = "tsSpeechBlock";
    public const string tsInventoryKey = "tsInventory";
    public const string tsMusicKey = "tsMusic";
    public const string tsPlantKey = "tsPlant";

    #region MEMBER VARIABLES
    static UtData mData = null;
    static UtContainer mContainer = null;
    static string mContainerKey = "";
    #endregion

    public static TYPE GetValueByObjectNsName<TYPE>(string inKey, string inSearchKey)
    {
        // GetRecordIndex gives -1 when the table is not ready, and then this returns the type's
        // default without a lookup.
        int lIndex = GetRecordIndex(inSearchKey);
        if (lIndex == -1)
        {
            return default(TYPE);
        }
        return GetValueByIndex<TYPE>(inKey, lIndex);
    }
    
    public static TYPE GetValueByIndex<TYPE>(string inKey, int inIndex)
    {
        if (!pIsReady)
        {
            return default(TYPE);
        }
        return mData.GetValue<TYPE>(mContainer, inKey, inIndex);
    }


    #region PROPERTIES

    public static UtData pData
    {
        get { return mData; }
    }

    public static UtContainer pContainer
    {
        get { return mContainer; }
    }

    public static bool pIsReady
    {
        get
        {
            // A parse that fails after mData is assigned leaves mContainer null, so this stays
            // false.
            return (mData != null && mContainer != null);
        }
    }

    #endregion

    #region PUBLIC METHODS

    public static UtStatus Init()
    {
        UtStatus lStatus = UtStatus.NO_ERROR;
        if (!pIsReady)
        {
            // Set before loading because the callback uses it to pick the container out of the
            // parsed data.
            mContainerKey = tsGlobalListingKey;
            // The data arrives later through ResourceEventHandler, so a NO_ERROR status here does
            // not mean the table is ready; check pIsReady.
            lStatus = AssignData("tsGlobalListing.bin");
            if (lStatus != 0) { Uninit(); }
        }
        return lStatus;
    }

    public static void Uninit()
    {
        if (mContainer != null) { mContainer = null; }
        if (mData != null)      { mData = null; }
    }

    public static int GetRecordCount()
    {
        if (!pIsReady)
        {
            return 0;
        }

        return mData.GetRecordCount(mContainer);
    }

    public static int GetRecordIndex(string inSearchKey)
    {
        if (!pIsReady)
        {
            return -1;
        }

        // Searches from record 0 for an exact string match in the object name column.
        return mData.FindRecord<string>(mContainer, 0, tfObjectNsNameKey, inSearchKey);
    }

    #endregion

    #region PRIVATE METHODS

    static UtStatus AssignData(string inDataID)
    {
        // Results are delivered to the ResourceEventHandler method of this class, which is named
        // here as a string.
        RsResourceManager.Load("RS_DATA/" + inDataID, new RsResourceEventHandler(typeof(CoGlobalListing), "ResourceEventHandler"), RsResourceType.NONE);
        return UtStatus.NO_ERROR;
    }

    static void ResourceEventHandler(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
    {
        if (inEvent == RsResourceLoadEvent.COMPLETE)
        {
            Byte[] lBytes = (byte[])inObject;
            // The resource is released before parsing, and only the byte array is used from here
            // on.
            RsResourceManager.Unload(inURL);
            mData = new UtData(lBytes, true);
            if (mData.pLastStatus != UtStatus.NO_ERROR)
            {
                Debug.LogError("ERROR: UTDATA UNABLE TO READ RESOURCE FROM: " + inURL);
                return;
            }
            // The container is looked up with the key that Init stored.
            mContainer = mData.GetContainer(mContainerKey);
            if (mContainer == null)
            {
                Debug.LogError("ERROR: UTDATA UNABLE TO FIND CONTAINER: " + mContainerKey);
                return;
            }
        }
        else if (inEvent == RsResourceLoadEvent.ERROR)
        {
            Debug.LogError("ERROR: UTDATA UNABLE TO LOAD RESOURCE AT: " + inURL);
        }
    }
    #endregion

}
