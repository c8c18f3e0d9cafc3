using System;
using UnityEngine;

/// <summary>
/// The game's data service. On the Wii there is no server: the player's data is one
/// NewGameSaveData in memory, written to and read from the slot files by WiiFrameUpdate through
/// SaveGameSaveData and LoadGameSaveData. The Get and Set calls keep the web service's form: each
/// answers its handler with the service type, COMPLETE and the data (ERROR when a Set has nothing
/// to store), at once.
/// </summary>
public class WsWebService
{
    /// <summary>
    /// The save data of the current slot; InitGameSaveData, LoadGameSaveData or the first Get
    /// makes it.
    /// </summary>
    public static NewGameSaveData mWiiSaveGame = null;

    private static NewGameSaveData pSaveGame
    {
        get
        {
            if (mWiiSaveGame == null)
            {
                InitGameSaveData();
            }
            return mWiiSaveGame;
        }
    }

    /// <summary>
    /// Replaces the save data with fresh default data.
    /// </summary>
    public static void InitGameSaveData()
    {
        mWiiSaveGame = new NewGameSaveData();
        mWiiSaveGame.InitGameSaveData();
    }

    /// <summary>
    /// The save data serialised, as the slot file holds it.
    /// </summary>
    public static byte[] SaveGameSaveData()
    {
        return pSaveGame.SaveGameSaveData();
    }

    /// <summary>
    /// Takes the save data held in inData (trailing bytes past the data are ignored). Bytes that
    /// do not hold valid save data, or data missing one of its parts, are refused: the save data
    /// becomes fresh default data and false is returned.
    /// </summary>
    public static bool LoadGameSaveData(byte[] inData)
    {
        NewGameSaveData data = null;
        if (inData != null && inData.Length > 0)
        {
            data = new NewGameSaveData().LoadGameSaveData(inData);
        }

        if (data == null || data.pAvatarData == null || data.pProductData == null || data.pSceneData == null
            || data.pPetData == null || data.pHouseData == null || data.pInventoryData == null
            || data.pMasteryData == null || data.pPresentData == null || data.pRevealData == null)
        {
            Debug.Log("WsWebService: the save data is not valid, fresh data is used.");
            InitGameSaveData();
            return false;
        }

        mWiiSaveGame = data;
        return true;
    }

    // Answers a request with the data, or ERROR when there is none.
    private static void Reply(WsServiceEventHandler inHandler, WsServiceType inType, object inObject, object inUserData)
    {
        if (inHandler != null)
        {
            inHandler(inType, (inObject != null) ? WsServiceEvent.COMPLETE : WsServiceEvent.ERROR, 1.0f, inObject, inUserData);
        }
    }

    // After a Set: asks for the autosave of the slot, then answers the request.
    private static void Stored(WsServiceEventHandler inHandler, WsServiceType inType, object inObject, object inUserData)
    {
        WiiFrameUpdate.ForcedSaveRecord();
        Reply(inHandler, inType, inObject, inUserData);
    }

    public static void GetProductData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_PRODUCT, pSaveGame.pProductData, inUserData);
    }

    public static void SetProductData(ProductData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pProductData = inData;
        Stored(inHandler, WsServiceType.SET_PRODUCT, inData, inUserData);
    }

    public static void GetInventoryData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_INVENTORY, pSaveGame.pInventoryData, inUserData);
    }

    public static void SetInventoryData(InventoryData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pInventoryData = inData;
        Stored(inHandler, WsServiceType.SET_INVENTORY, inData, inUserData);
    }

    public static void GetPresentData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_PRESENT_INDEX, pSaveGame.pPresentData, inUserData);
    }

    public static void SetPresentData(PresentData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pPresentData = inData;
        Stored(inHandler, WsServiceType.SET_PRESENT_INDEX, inData, inUserData);
    }

    public static void GetRevealData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_REVEAL_INDEX, pSaveGame.pRevealData, inUserData);
    }

    public static void SetRevealData(RevealData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pRevealData = inData;
        Stored(inHandler, WsServiceType.SET_REVEAL_INDEX, inData, inUserData);
    }

    public static void GetAvatarData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_AVATAR, pSaveGame.pAvatarData, inUserData);
    }

    public static void SetAvatarData(AvatarData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pAvatarData = inData;
        Stored(inHandler, WsServiceType.SET_AVATAR, inData, inUserData);
    }

    /// <summary>
    /// The data of every scene that has some, as one array.
    /// </summary>
    public static void GetSceneData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_SCENE, pSaveGame.pSceneData, inUserData);
    }

    public static void SetSceneData(SceneData[] inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pSceneData = inData;
        Stored(inHandler, WsServiceType.SET_SCENE, inData, inUserData);
    }

    public static void GetHouseData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_HOUSE, pSaveGame.pHouseData, inUserData);
    }

    public static void SetHouseData(HouseData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pHouseData = inData;
        Stored(inHandler, WsServiceType.SET_HOUSE, inData, inUserData);
    }

    public static void GetMasteryData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_LESSON_MASTERY, pSaveGame.pMasteryData, inUserData);
    }

    public static void SetMasteryData(MasteryData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pMasteryData = inData;
        Stored(inHandler, WsServiceType.SET_LESSON_MASTERY, inData, inUserData);
    }

    /// <summary>
    /// The pet that goes with the player, or ERROR when none does yet.
    /// </summary>
    public static void GetCurrentPetData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_CURRENT_PET, pSaveGame.pCurrentPetData, inUserData);
    }

    /// <summary>
    /// The pets of the pet house, adopted or up for adoption.
    /// </summary>
    public static void GetPetData(WsServiceEventHandler inHandler, object inUserData)
    {
        Reply(inHandler, WsServiceType.GET_ADOPTED_PET, pSaveGame.pPetData, inUserData);
    }

    public static void SetPetData(PetData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pPetData = inData;
        Stored(inHandler, WsServiceType.SET_ADOPTED_PET, inData, inUserData);
    }
}
