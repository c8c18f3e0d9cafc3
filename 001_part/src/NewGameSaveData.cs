/*
 * Converts a save record to and from a byte array with .NET binary serialization. InitGameSaveData
 * fills a fresh record with empty sub-records. SaveGameSaveData serializes this object.
 * LoadGameSaveData reads bytes back into a separate new instance and leaves the caller's object
 * unchanged.
 */
using System;
using UnityEngine;

// ====================================================================================================================
[Serializable]
public class NewGameSaveData
{
    AvatarData mAvatarData;
    ProductData mProductData;
    SceneData[] mSceneData;
    PetData mPetData;
    /// <summary>
    /// Unlike every other field, this one is left null by InitGameSaveData, so readers must check
    /// it before use.
    /// </summary>
    PetData mCurrentPetData;
    HouseData mHouseData;
    InventoryData mInventoryData;
    MasteryData mMasteryData;
    PresentData mPresentData;
    RevealData mRevealData;

    public AvatarData pAvatarData { get { return mAvatarData; } set { this.mAvatarData = value; } }
    public ProductData pProductData { get { return mProductData; } set { this.mProductData = value; } }
    public SceneData[] pSceneData { get { return mSceneData; } set { this.mSceneData = value; } }
    public PetData pPetData { get { return mPetData; } set { this.mPetData = value; } }
    public PetData pCurrentPetData { get { return mCurrentPetData; } set { this.mCurrentPetData = value; } }
    public HouseData pHouseData { get { return mHouseData; } set { this.mHouseData = value; } }
    public InventoryData pInventoryData { get { return mInventoryData; } set { this.mInventoryData = value; } }
    public MasteryData pMasteryData { get { return mMasteryData; } set { this.mMasteryData = value; } }
    public PresentData pPresentData { get { return mPresentData; } set { this.mPresentData = value; } }
    public RevealData pRevealData { get { return mRevealData; } set { this.mRevealData = value; } }

    // ------------------------------------------------------------------------------------------------------------
    public void InitGameSaveData()
    {
        mAvatarData = new AvatarData();
        mProductData = new ProductData();

        // make sure this will sync with value on SceneGame.SceneType
        int ListTotal = 6;  

        // Each of the six slots gets its own SceneData, so indexes 0 through 5 are non-null after
        // init.
        mSceneData = new SceneData[ListTotal];
        for (int i = 0; i < ListTotal; i++)
        {
            mSceneData[i] = new SceneData();
        }

        mPetData = new PetData();
        // Explicitly reset so a re-initialised record drops any previously selected pet.
        mCurrentPetData = null;

        mHouseData = new HouseData();
        mInventoryData = new InventoryData();
        mMasteryData = new MasteryData();
        mPresentData = new PresentData();
        mRevealData = new RevealData();
    }

    // -----------------------------------------------------------
    public NewGameSaveData LoadGameSaveData(byte[] inData)
    {
        // An empty or truncated array makes Deserialize throw, which is caught below and yields
        // null.
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(inData);
        NewGameSaveData data = null;

        try
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The binder maps stored type names to types while reading; Save sets no binder, so it
            // has no effect on writing.
            binaryFormatter.Binder = new NewGameSaveDataBinder();
            data = (NewGameSaveData)binaryFormatter.Deserialize(memoryStream);
        }
        catch (Exception e)
        {
            // Any failure, including a bad cast, is only logged; the method then returns null and
            // the caller must handle that.
            Debug.Log("Failed to deserialize. Reset user record. Reason: " + e.Message);
        }
        finally
        {
            memoryStream.Close();
        }

        return data;
    }

    // -----------------------------------------------------------
    public byte[] SaveGameSaveData()
    {
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        // Serializes the whole object graph reachable from the fields, so every referenced type
        // must be serializable or this throws.
        binaryFormatter.Serialize(memoryStream, this); // this = NewGameSaveData
        // ToArray copies the full buffer no matter where the stream position is.
        byte[] data = memoryStream.ToArray();
        memoryStream.Close();

        return data;
    }
}
