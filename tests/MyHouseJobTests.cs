using UnityEngine;
using Xunit;

// Job 19: my house (MyHouse with HouseManager and its loaders MhUserBundleLoader, MhBundleLoader; UiMyHouse with
// its part menus), and build mode (UiBuildMode, UiBuildModeMenu, ObBuildSpot, DecorManager).
public class MyHouseJobTests : EngineTest
{
    public MyHouseJobTests()
    {
        UiInterface.mClickProcessedFrame = -1;
    }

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
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
