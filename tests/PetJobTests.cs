using UnityEngine;
using Xunit;

// Jobs 21 to 25: the pet levels. Each pet screen is its level's activity object, which the level's
// PetLandActivityLevel wakes once the player's pet (the save data's current pet, a brown dog) is in the level; the
// screens load their content through their bundle loaders from RS_DATA/TbPetKits.xml and the Pet* bundles of
// data/unity/Data, and are then played with clicks and the remote.
public class PetJobTests : EngineTest
{
    public PetJobTests()
    {
        UiInterface.mClickProcessedFrame = -1;
        CoPetBundleLoader.mLoadedXmlName = "";
    }

    /// <summary>A player whose current pet is a brown dog.</summary>
    private static void PlayerWithDog()
    {
        WsWebService.InitGameSaveData();
        ProductData.Init();
        PetDataPet dog = new PetDataPet();
        dog.Geometry = "RS_DATA/PetDog.unity3d/PfPetDog";
        dog.Texture = "RS_DATA/PetDog.unity3d/PetDogBrown";
        dog.Name = "Rex";
        dog.Type = "Dog";
        dog.AccessoryGeometry = "";
        dog.AccessoryTexture = "";
        PetData current = new PetData();
        current.Pet = new PetDataPet[] { dog };
        WsWebService.mWiiSaveGame.pCurrentPetData = current;
    }

    /// <summary>The pet level as its scene holds it: the level object bringing in the pet, then waking the screen
    /// (an inactive object with the screen and its idle manager, set up by inSetUp) once the pet is in; the named
    /// markers and the screen's camera beside them.</summary>
    private static T PetLevel<T>(Pet_Bundle_Type inType, string[] inMarkers, System.Action<T> inSetUp, params UiItemInfo[] inItems) where T : UiInterface
    {
        PlayerWithDog();
        foreach (string m in inMarkers)
        {
            new GameObject(m).transform.position = new Vector3(1f, 0f, 2f);
        }
        T ui = JobUi.Add<T>("PfUi" + typeof(T).Name.Substring(2), inItems);
        ui.gameObject.AddComponent(typeof(CoIdleManager));
        inSetUp(ui);

        GameObject level = new GameObject("PfPetLevel");
        PetLandActivityLevel activity = (PetLandActivityLevel)level.AddComponent(typeof(PetLandActivityLevel));
        activity._ActivityPrefabObject = ui.gameObject;
        activity._Pet_Bundle_Type = inType;
        return ui;
    }

    private static Camera ScreenCamera(string inName)
    {
        GameObject cam = new GameObject(inName);
        cam.active = false;
        return (Camera)cam.AddComponent(typeof(Camera));
    }

    private static M Menu<M>(GameObject inUi, string inParent, Rect inRect) where M : UiMenu
    {
        M menu = (M)inUi.AddComponent(typeof(M));
        menu._ParentInterfaceName = inParent;
        menu._MenuRect = inRect;
        menu._ItemRect = new Rect(0, 0, 100, 100);
        menu._IsRow = true;
        menu._NumRowOrCol = 1;
        return menu;
    }

    private static void ClickItem(UiMenu inMenu, int inIdx)
    {
        Rect r = inMenu.GetMenuItemRect(inIdx);
        Play("click " + (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2) + "\nwait");
    }

    private static string TaskDone()
    {
        return PlayerPrefs.GetString(TaskManager.PrefsKey_TaskCompletionType, "") + "/" + PlayerPrefs.GetString(TaskManager.PrefsKey_TaskCompletionValue1, "");
    }

    // ---- job 23: pet diner ----

    [Fact]
    public void DinerFeedsThePetTheFoodItLikesAndItRefusesTheRest()
    {
        MenuPetDiner menu = null;
        UiPetDiner ui = PetLevel<UiPetDiner>(Pet_Bundle_Type.Diner, new[] { "PfMarker_PetFood", "PfMarker_Pet" }, d =>
        {
            d._Camera = ScreenCamera("PetDinerCam");
            d._PetScale = 1.2f;
            menu = Menu<MenuPetDiner>(d.gameObject, "UiPetDiner", new Rect(200, 40, 400, 100));
            menu._BlankTexture = new Texture2D(4, 4);
        }, JobUi.Button("BackBtn", 20, 420), JobUi.Button("HelpBtn", 520, 420));

        // the pet comes in, the screen wakes and loads the foods (a bone the dog likes, a fish it doesn't)
        Assert.True(PlayerLoop.RunUntil(() => ui._Camera.gameObject.active && menu.GetNumItems() == 2 && !ui.mBundleLoader.IsLoading(), 60));
        PsPet pet = PsPet.GetCurrentPet();
        Assert.Equal(1.2f, pet.transform.localScale.x);

        // the bone is eaten, which counts for the quest; the fish is put down, refused and taken away
        ClickItem(menu, 0);
        Assert.Equal("PetNurture/GiveFood", TaskDone());
        Assert.NotNull(pet.GetComponent<Animation>()["EatEat"]);
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("PfBone(Clone)") == null && !menu._Disabled, 10));
        Assert.Equal("NavSitIdle", pet._IdleAnimName);
        PlayerPrefs.DeleteAll();
        ClickItem(menu, 1);
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("PfFish(Clone)") == null && !menu._Disabled, 10));
        Assert.NotNull(pet.GetComponent<Animation>()["NavReactNegative"]);
        Assert.Equal("/", TaskDone());

        // back to Petland, the pet its own size again
        Transform petBody = pet.transform;
        Play("click 70 440\nwait");
        Assert.Equal("Petland", WiiLoadTransition.mNextLevel);
        Assert.Equal(1f, petBody.localScale.x);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
