using UnityEngine;
using Xunit;

// Job 19: my house (MyHouse with HouseManager and its loaders MhUserBundleLoader, MhBundleLoader; UiMyHouse with
// its part menus), and build mode (UiBuildMode, UiBuildModeMenu, ObBuildSpot, DecorManager).
public class MyHouseJobTests : EngineTest
{
    private static HouseManager.HouseItem Part(string name)
    {
        HouseManager.HouseItem item = new HouseManager.HouseItem();
        item._Name = "MyHouse.unity3d/" + name;
        item._Object = new GameObject(name);
        item._Icon = new Texture2D(4, 4);
        item._Icon.name = name.Replace("Pf", "Ico");
        return item;
    }

    // the house's parts are named by their full resource name, slash and all
    private static bool HasPart(GameObject house, string name)
    {
        foreach (Transform t in house.transform)
        {
            if (t.name == name) return true;
        }
        return false;
    }

    [Fact]
    public void NewHouseGetsTheDefaultPartsThenANewRoofIsSaved()
    {
        HouseManager manager = (HouseManager)new GameObject("PfHouseManager").AddComponent(typeof(HouseManager));
        manager._ItemList = new HouseManager.HouseItem[] { Part("PfRoofRed"), Part("PfRoofBlue"), Part("PfRoofGold"),
            Part("PfBaseBrick"), Part("PfDoorWood"), Part("PfMailboxRed"), Part("PfWindowRound"), Part("PfFenceWhite") };
        new GameObject("PfMarker_MyHouseExit");

        GameObject house = new GameObject("PfMyHouse");
        house.AddComponent(typeof(ObClickable));
        UiMyHouse ui = JobUi.Add<UiMyHouse>("PfUiMyHouse", JobUi.Button("BtnMhBack", 10, 430), JobUi.Button("BtnMhHelp", 530, 430));
        ui.transform.parent = house.transform;
        ui._Camera = new GameObject("PfMyHouseCamera");
        ui._GoodJob = new AudioClip[] { new AudioClip() };
        ui.gameObject.AddComponent(typeof(CoIdleManager));
        UiMyHouseRoofMenu roofs = (UiMyHouseRoofMenu)ui.gameObject.AddComponent(typeof(UiMyHouseRoofMenu));
        roofs._ParentInterfaceName = "UiMyHouse";
        roofs._PartType = HousePartType.Roof;
        roofs._MenuRect = new Rect(20, 60, 100, 300);
        roofs._ItemRect = new Rect(0, 0, 100, 100);
        roofs._NumRowOrCol = 1;
        roofs._BlankTexture = new Texture2D(4, 4);
        house.AddComponent(typeof(MyHouse));
        JobUi.Wake(ui, true);

        // a new game's house has no parts: the default ones are put up
        Assert.True(PlayerLoop.RunUntil(() => house.transform.childCount == 1 + (int)HousePartType.NUM, 30));
        Assert.True(HasPart(house, "MyHouse.unity3d/PfRoofRed"));

        // the roof menu lists the two open roofs; the blue one replaces the red, and leaving saves the house
        Assert.True(PlayerLoop.RunUntil(() => roofs.GetNumItems() == 2 && roofs.FindItemAt(1).GetTexture().name == "IcoRoofBlue", 30));
        Play("click 70 210\nwait");
        Assert.True(HasPart(house, "MyHouse.unity3d/PfRoofBlue"));
        Assert.False(HasPart(house, "MyHouse.unity3d/PfRoofRed"));
        Play("click 60 450\nwait");
        HouseData saved = null;
        WsWebService.GetHouseData((t, e, p, o, u) => saved = o as HouseData, null);
        Assert.Equal("MyHouse.unity3d/PfRoofBlue", saved.FindPart(HousePartType.Roof, ""));
        Assert.Equal("MyHouse.unity3d/PfFenceWhite", saved.FindPart(HousePartType.Fence, ""));

        // the house's toolbar, once on, takes the player back out to the neighborhood
        UiMhToolbar bar = JobUi.Add<UiMhToolbar>("PfUiMhToolbar", JobUi.Button("ExitBtn", 530, 10), JobUi.Button("HelpBtn", 530, 60));
        bar.gameObject.AddComponent(typeof(CoIdleManager));
        JobUi.Wake(bar, true);
        Assert.Same(bar.gameObject, AvAvatar.pToolbar);
        Assert.False(bar.enabled);
        bar.enabled = true;
        Play("click 580 30\nwait");
        Assert.Equal("PfMarker_MyHouseExit", AvAvatar.pStartLocation);
        Assert.False(ObClickable.pGlobalActive);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    private static GameObject JukeBox()
    {
        GameObject jukebox = new GameObject("PfJukeBox");
        jukebox.transform.position = new Vector3(-3f, 0f, 0f);
        jukebox.AddComponent(typeof(Animation));
        jukebox.AddComponent(typeof(ObClickable));
        jukebox.AddComponent(typeof(ObJukeBox));
        return jukebox;
    }

    private static GameObject Spot(string name, Vector3 at)
    {
        GameObject spot = new GameObject(name);
        spot.transform.position = at;
        spot.AddComponent(typeof(ObClickable));
        spot.AddComponent(typeof(ObBuildSpot));
        return spot;
    }

    // an item of the level's decor manager, its icon and object from the My House bundle
    private static DecorManager.DecorItem Decor(AssetBundle house, string name, string icon, string obj)
    {
        DecorManager.DecorItem item = new DecorManager.DecorItem();
        item._Name = name;
        item._Icon = (Texture)house.Load(icon);
        item._Object = house.Load(obj);
        return item;
    }

    [Fact]
    public void BuildModePlacesTheLearningHouseRewardsOnASpotAndTheJukeBoxAndPutsThemUpOnTheNextVisit()
    {
        // a lesson of the Learning House mastered gives its first reward, a sunflower, and mastered again the next, a
        // jazz disc; then the house's level, with its build spots, its jukebox and its decor manager, whose items'
        // icons and objects come from the My House bundle, and the avatar made from its prefab, as the neighborhood the
        // player comes through makes it
        LearningHouseJobTests.PickTheDotsHat();
        LearningHouseJobTests.MasterTheMiddleLesson();
        LearningHouseJobTests.MasterTheMiddleLesson();
        Assert.Equal(1, InventoryData.GetQuantity("DecorDiscJazz"));
        RsResourceManager.LoadLevel("MyHouse");
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "MyHouse", 300));
        AvAvatar.Init();
        AvAvatar.pAvatarCam = new GameObject("PfAvatarCam");
        DecorManager decor = (DecorManager)new GameObject("PfDecorManager").AddComponent(typeof(DecorManager));
        AssetBundle house = JobUi.Bundle("unity/Data/MyHouse");
        DecorManager.DecorItem sunflower = Decor(house, "DecorSunflower", "IcoDecorSunflower", "PfDecorSunflower");
        DecorManager.DecorItem disc = Decor(house, "DecorDiscJazz", "IcoDecorDiscJazz", "MusDiscJazz");
        decor._ItemList = new DecorManager.DecorItem[] { sunflower, disc };
        Spot("PfBuildSpotA", Vector3.zero);
        GameObject spotB = Spot("PfBuildSpotB", new Vector3(3f, 0f, 0f));
        GameObject jukebox = JukeBox();

        // the level's common object, its tables, and the toolbar carrying build mode and its menu
        GameObject level = new GameObject("PfCommonLevel");
        CoCommonLevel common = (CoCommonLevel)level.AddComponent(typeof(CoCommonLevel));
        common._CameraTable = (TextAsset)Resources.Load("RS_DATA/TbBuildCameras");
        common._BuildTable = (TextAsset)Resources.Load("RS_DATA/TbBuildSpots");
        GameObject toolbar = new GameObject("PfUiToolbar");
        toolbar.active = false;
        toolbar.transform.parent = level.transform;
        UiToolbar bar = (UiToolbar)toolbar.AddComponent(typeof(UiToolbar));
        bar._ItemInfo = new UiItemInfo[0];
        UiBuildMode build = (UiBuildMode)toolbar.AddComponent(typeof(UiBuildMode));
        UiItemInfo decorTab = JobUi.Button("BtnBmDecor", 0, 0);
        decorTab._Visible = false;
        UiItemInfo musicTab = JobUi.Button("BtnBmMusic", 0, 0);
        musicTab._Visible = false;
        UiItemInfo quantity = JobUi.Item("QuantityTemplate", UiItemType.TEXT, 0, 0, 30, 20);
        quantity._Visible = false;
        quantity._Skin = new GUISkin();
        quantity._NotInteractive = true;
        build._ItemInfo = new UiItemInfo[] { JobUi.Button("BtnBmBack", 10, 430), JobUi.Button("BtnBmHelp", 530, 430), decorTab, musicTab, quantity };
        GameObject buildCam = new GameObject("PfBuildModeCam");
        buildCam.AddComponent(typeof(Camera));
        buildCam.active = false;
        build._Camera = buildCam;
        build.enabled = false;
        UiBuildModeMenu menu = (UiBuildModeMenu)toolbar.AddComponent(typeof(UiBuildModeMenu));
        menu._ParentInterfaceName = "UiBuildMode";
        menu._MenuRect = new Rect(20, 100, 80, 320);
        menu._ItemRect = new Rect(0, 0, 80, 80);
        menu._NumRowOrCol = 1;
        toolbar.active = true;
        Assert.True(PlayerLoop.RunUntil(() => InventoryData.pIsReady && SceneData.pIsReady, 30));
        PlayerLoop.RunFrames(2);

        // the avatar reaches the spot: build mode opens on the decor page with the sunflower in its menu
        GameObject.Find("PfBuildSpotA").SendMessage("OnActivate");
        Assert.True(UiBuildMode.pBuildModeActive);
        PlayerLoop.RunFrames(3);
        Assert.Equal(1, menu.GetNumItems());

        // the sunflower taken from the menu and put on the other spot (its collider's click sent)
        Play("click 60 140\nwait");
        spotB.SendMessage("OnMouseEnter");
        spotB.SendMessage("OnMouseUp");
        Assert.Equal("DecorSunflower", SceneData.GetBuildObject("PfBuildSpotB"));
        GameObject placed = (GameObject)spotB.GetComponent<ObBuildSpot>().pObject;
        Assert.Equal(spotB.transform.position, placed.transform.position);
        Assert.Equal(0, InventoryData.GetQuantity("DecorSunflower"));

        // the music page (its tab the second, at 168) lists the disc; taken, it goes on the jukebox
        Play("click 200 20\nwait");
        Assert.Equal(1, menu.GetNumItems());
        Play("click 60 140\nwait");
        jukebox.SendMessage("OnMouseEnter");
        jukebox.SendMessage("OnMouseUp");
        Assert.Equal("DecorDiscJazz", SceneData.GetBuildObject("PfJukeBox"));
        Assert.Equal(0, InventoryData.GetQuantity("DecorDiscJazz"));

        // leaving build mode saves the scene and the inventory and gives the toolbar back
        Play("click 60 450\nwait");
        Assert.False(UiBuildMode.pBuildModeActive);
        Assert.True(bar.enabled);
        Assert.Empty(WsWebService.mWiiSaveGame.pInventoryData.Item);

        // on the next visit the spot puts up what the scene data holds, and the jukebox puts on its disc
        UnityEngine.Object.Destroy(spotB);
        UnityEngine.Object.Destroy(jukebox);
        PlayerLoop.RunFrame();
        ObBuildSpot again = (ObBuildSpot)Spot("PfBuildSpotB", new Vector3(3f, 0f, 0f)).GetComponent(typeof(ObBuildSpot));
        JukeBox();
        PlayerLoop.RunFrames(2);
        Assert.Equal("DecorSunflower", ((GameObject)again.pObject).name);
        Assert.Same(disc._Object, SnChannel.FindChannel("JukeBox", "JukeBoxChannel").pClip);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
