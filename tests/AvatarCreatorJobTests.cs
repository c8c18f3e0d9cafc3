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
    public void HairAndItsStyleChosenAreSavedAndReadBack()
    {
        StartGame();
        LoadSlot(1, false);
        // as the startup does (AvWiiStartup): every part read from the parts table and loaded
        AvPartAssets.ForceCompleteInitialization(true);
        Assert.True(PlayerLoop.RunUntil(() => AvPartAssets.XMLReadComplete(), 300));
        AvPart hair = AvPartAssets.GetPartData("Hair");
        Assert.Equal(2, hair.VariationCount());
        Assert.Equal(2, hair._Variations[1]._Styles.Length);
        // the hair prefabs' art: a renderer with one material
        foreach (AvPart.Variation v in hair._Variations)
        {
            Renderer r = (Renderer)v.pGeometry[0]._Prefab.gameObject.AddComponent(typeof(SkinnedMeshRenderer));
            r.materials = new Material[] { r.material };
        }

        // the AvatarCreator level
        GameObject avatar = new GameObject(AvAvatar.AVATAR_NAME);
        avatar.AddComponent(typeof(AvAvatarProperties));
        GameObject creatorObj = new GameObject("PfAvatarCreator");
        creatorObj.active = false;
        AvAvatarCreator creator = (AvAvatarCreator)creatorObj.AddComponent(typeof(AvAvatarCreator));
        creator._AvatarStartMarker = new GameObject("PfAvatarStartMarker").transform;
        creatorObj.active = true;
        UiAVCreator ui = JobUi.Add<UiAVCreator>("PfUiAVCreator",
            JobUi.Button("BtnAmHair", 20, 20), JobUi.Button("BtnAmStyle", 20, 80), JobUi.Button("BackBtn", 20, 420));
        Menu<UiAVMenuHair>(ui.gameObject, "BtnAmHair", new Rect(400, 50, 200, 100));
        UiAVMenuStyle styles = Menu<UiAVMenuStyle>(ui.gameObject, "BtnAmStyle", new Rect(400, 250, 200, 100));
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
        Play("click 70 440\nwait");
        Assert.Equal("CutScene_Opening", creator._ExitToScene);

        // the slot written and read back
        ForceSave();
        WsWebService.InitGameSaveData();
        LoadSlot(1, true);
        Assert.Equal(new[] { "AvParts.unity3d/PfHair02" }, SavedPart("Hair").Geometries);
        Assert.Equal(new[] { "AvParts.unity3d/HairBlack" }, SavedPart("Hair").Textures);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
