using System.Linq;
using UnityEngine;
using Xunit;

// Job 10: the avatar creator (AvAvatarCreator, UiAVCreator, the UiAVMenu part and style menus, AvPart, AvPartAssets,
// AvatarData).
public class AvatarCreatorJobTests : StartupTest
{
    private static T Menu<T>(GameObject go, string tab, Rect rect) where T : UiAVMenu
    {
        T menu = (T)go.AddComponent(typeof(T));
        menu._ParentInterfaceName = "UiAVCreator";
        menu._ParentBtnName = tab;
        menu._MenuRect = rect;
        menu._ItemRect = new Rect(0, 0, 100, 100);
        menu._IsRow = true;
        menu._NumRowOrCol = 1;
        menu._LoadingItemName = "";
        menu._IconSize = new Vector2(80, 80);
        menu._Visible = false;
        return menu;
    }

    private static AvatarDataPart SavedPart(string inType)
    {
        return WsWebService.mWiiSaveGame.pAvatarData.Part.First(p => p.PartType == inType);
    }

    [Fact]
    public void PartsAndStylesChosenAreSavedAndReadBack()
    {
        StartGame();
        LoadSlot(1, false);
        // as the startup does (AvWiiStartup): every part read from the parts table and loaded
        AvPartAssets.ForceCompleteInitialization(true);
        Assert.True(PlayerLoop.RunUntil(() => AvPartAssets.XMLReadComplete(), 300));
        AvPart hair = AvPartAssets.GetPartData("Hair");
        Assert.Equal(2, hair._Variations[1]._Styles.Length);
        // every part with two variations and their geometry, and two skin, eyes and mouth styles
        Assert.All(AvPart.mTypeNames, n => Assert.Equal(2,
            AvPartAssets.GetPartData(n)._Variations.Count(v => v.pGeometry != null && v.pGeometry.All(g => g._Prefab != null))));
        Assert.All(AvPart.mSharedStyleNames, n => Assert.Equal(2, AvPartAssets.GetSharedStyle(n)._Styles.Length));

        // the AvatarCreator level: it edits the player's avatar
        GameObject creatorObj = new GameObject("PfAvatarCreator");
        creatorObj.active = false;
        AvAvatarCreator creator = (AvAvatarCreator)creatorObj.AddComponent(typeof(AvAvatarCreator));
        creator._AvatarStartMarker = new GameObject("PfAvatarStartMarker").transform;
        creatorObj.active = true;
        GameObject avatar = AvAvatar.pObject;
        UiAVCreator ui = JobUi.Add<UiAVCreator>("PfUiAVCreator",
            JobUi.Button("BtnAmHair", 20, 20), JobUi.Button("BtnAmStyle", 20, 80), JobUi.Button("BtnAmHat", 20, 140),
            JobUi.Button("BtnAmLegs", 20, 200), JobUi.Button("BtnAmSkin", 20, 260), JobUi.Button("BackBtn", 20, 420));
        Menu<UiAVMenuHair>(ui.gameObject, "BtnAmHair", new Rect(400, 50, 200, 100));
        UiAVMenuStyle styles = Menu<UiAVMenuStyle>(ui.gameObject, "BtnAmStyle", new Rect(400, 250, 200, 100));
        Menu<UiAVMenuHats>(ui.gameObject, "BtnAmHat", new Rect(150, 50, 200, 100));
        Menu<UiAVMenuLegs>(ui.gameObject, "BtnAmLegs", new Rect(150, 150, 200, 100));
        Menu<UiAVMenuSkin>(ui.gameObject, "BtnAmSkin", new Rect(150, 250, 200, 100));
        JobUi.Wake(ui, true);
        PlayerLoop.RunFrames(2);
        Assert.Same(avatar, AvAvatarCreator.mInstance);

        // the hair tab, the second hair, the style tab, the second style (black), then back
        Play("click 70 40\nwait\nclick 550 100\nwait");
        Assert.NotNull(avatar.transform.Find("Hair"));
        Assert.False(ui.FindItem("BtnAmStyle").IsDisabled());
        Play("click 70 100\nwait\nclick 550 300\nwait");
        Assert.Equal(2, styles.GetNumItems());
        Assert.Equal("HairBlack", avatar.transform.Find("Hair").renderer.material.mainTexture.name);

        // the second hat, the second legs (with the root joint) and the second (dark) skin, then back
        Play("click 70 160\nwait\nclick 300 100\nwait");
        Assert.NotNull(avatar.transform.Find("Hat"));
        Play("click 70 220\nwait\nclick 300 200\nwait");
        Assert.NotNull(avatar.transform.Find("Legs/Root_J"));
        Play("click 70 280\nwait\nclick 300 300\nwait");
        Assert.Equal("SkinDark", avatar.GetComponent<AvAvatarProperties>()._DefaultSkin.name);
        Play("click 70 440\nwait");
        Assert.Equal("CutScene_Opening", creator._ExitToScene);

        // the slot written and read back
        ForceSave();
        WsWebService.InitGameSaveData();
        LoadSlot(1, true);
        Assert.Equal(new[] { "AvParts.unity3d/PfHair02" }, SavedPart("Hair").Geometries);
        Assert.Equal(new[] { "AvParts.unity3d/HairBlack" }, SavedPart("Hair").Textures);
        Assert.Equal(new[] { "AvParts.unity3d/PfHat02" }, SavedPart("Hat").Geometries);
        Assert.Equal(new[] { "AvParts.unity3d/PfLegs02" }, SavedPart("Legs").Geometries);
        Assert.Equal(new[] { "AvParts.unity3d/SkinDark" }, SavedPart("Skin").Textures);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
