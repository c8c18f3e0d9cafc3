using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's data service. On the Wii there is no server: the player's data is one
/// NewGameSaveData in memory, written to and read from the slot files by WiiFrameUpdate through
/// SaveGameSaveData and LoadGameSaveData. The Get and Set calls keep the web service's form: each
/// answers its handler with the service type, COMPLETE and the data (ERROR when there is none),
/// at once. The data classes keep what their Get asked without user data gave them (ProductData,
/// InventoryData, PresentData, AvatarData, MasteryData); when other save data takes the place of
/// the old (a slot loaded or reset), that Get is answered again with the new data.
/// </summary>
public class WsWebService
{
    /// <summary>
    /// The save data of the current slot; InitGameSaveData, LoadGameSaveData or the first Get
    /// makes it.
    /// </summary>
    public static NewGameSaveData mWiiSaveGame = null;

    // the static Get handlers (the data classes' own) that asked without user data, by service type
    private static Dictionary<WsServiceType, WsServiceEventHandler> mKeepers = new Dictionary<WsServiceType, WsServiceEventHandler>();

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
        NewGameSaveData data = new NewGameSaveData();
        data.InitGameSaveData();
        Replace(data);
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

        Replace(data);
        return true;
    }

    // Makes inData the save data and gives it to the data classes that kept the old.
    private static void Replace(NewGameSaveData inData)
    {
        mWiiSaveGame = inData;
        foreach (KeyValuePair<WsServiceType, WsServiceEventHandler> keeper in new List<KeyValuePair<WsServiceType, WsServiceEventHandler>>(mKeepers))
        {
            Reply(keeper.Value, keeper.Key, DataOf(keeper.Key), null);
        }
    }

    // The part of the save data a Get answers with.
    private static object DataOf(WsServiceType inType)
    {
        NewGameSaveData data = pSaveGame;
        switch (inType)
        {
            case WsServiceType.GET_AVATAR: return data.pAvatarData;
            case WsServiceType.GET_INVENTORY: return data.pInventoryData;
            case WsServiceType.GET_PRODUCT: return data.pProductData;
            case WsServiceType.GET_SCENE: return data.pSceneData;
            case WsServiceType.GET_HOUSE: return data.pHouseData;
            case WsServiceType.GET_REVEAL_INDEX: return data.pRevealData;
            case WsServiceType.GET_PRESENT_INDEX: return data.pPresentData;
            case WsServiceType.GET_LESSON_MASTERY: return data.pMasteryData;
            case WsServiceType.GET_CURRENT_PET: return data.pCurrentPetData;
            case WsServiceType.GET_ADOPTED_PET: return data.pPetData;
        }
        return null;
    }

    private static void Get(WsServiceType inType, WsServiceEventHandler inHandler, object inUserData)
    {
        if (inUserData == null && inHandler != null && inHandler.Target == null)
        {
            mKeepers[inType] = inHandler;
        }
        Reply(inHandler, inType, DataOf(inType), inUserData);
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
        Get(WsServiceType.GET_PRODUCT, inHandler, inUserData);
    }

    public static void SetProductData(ProductData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pProductData = inData;
        Stored(inHandler, WsServiceType.SET_PRODUCT, inData, inUserData);
    }

    public static void GetInventoryData(WsServiceEventHandler inHandler, object inUserData)
    {
        Get(WsServiceType.GET_INVENTORY, inHandler, inUserData);
    }

    public static void SetInventoryData(InventoryData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pInventoryData = inData;
        Stored(inHandler, WsServiceType.SET_INVENTORY, inData, inUserData);
    }

    public static void GetPresentData(WsServiceEventHandler inHandler, object inUserData)
    {
        Get(WsServiceType.GET_PRESENT_INDEX, inHandler, inUserData);
    }

    public static void SetPresentData(PresentData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pPresentData = inData;
        Stored(inHandler, WsServiceType.SET_PRESENT_INDEX, inData, inUserData);
    }

    public static void GetRevealData(WsServiceEventHandler inHandler, object inUserData)
    {
        Get(WsServiceType.GET_REVEAL_INDEX, inHandler, inUserData);
    }

    public static void SetRevealData(RevealData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pRevealData = inData;
        Stored(inHandler, WsServiceType.SET_REVEAL_INDEX, inData, inUserData);
    }

    public static void GetAvatarData(WsServiceEventHandler inHandler, object inUserData)
    {
        Get(WsServiceType.GET_AVATAR, inHandler, inUserData);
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
        Get(WsServiceType.GET_SCENE, inHandler, inUserData);
    }

    public static void SetSceneData(SceneData[] inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pSceneData = inData;
        Stored(inHandler, WsServiceType.SET_SCENE, inData, inUserData);
    }

    public static void GetHouseData(WsServiceEventHandler inHandler, object inUserData)
    {
        Get(WsServiceType.GET_HOUSE, inHandler, inUserData);
    }

    public static void SetHouseData(HouseData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pHouseData = inData;
        Stored(inHandler, WsServiceType.SET_HOUSE, inData, inUserData);
    }

    public static void GetMasteryData(WsServiceEventHandler inHandler, object inUserData)
    {
        Get(WsServiceType.GET_LESSON_MASTERY, inHandler, inUserData);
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
        Get(WsServiceType.GET_CURRENT_PET, inHandler, inUserData);
    }

    /// <summary>
    /// The pets of the pet house, adopted or up for adoption.
    /// </summary>
    public static void GetPetData(WsServiceEventHandler inHandler, object inUserData)
    {
        Get(WsServiceType.GET_ADOPTED_PET, inHandler, inUserData);
    }

    public static void SetPetData(PetData inData, WsServiceEventHandler inHandler, object inUserData)
    {
        pSaveGame.pPetData = inData;
        Stored(inHandler, WsServiceType.SET_ADOPTED_PET, inData, inUserData);
    }
}
