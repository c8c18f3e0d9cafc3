using UnityEngine;
using Xunit;

// Job 20: the pet house (UiPetHouseMain with PetBundleLoader on CoPetBundleLoader, PSPetData): adopt a pet from
// the rack, name it, leave (the pets and the current pet saved), and visit it again.
public class PetHouseJobTests : EngineTest
{
    // the pet tent's screen as the level holds it: two rack slots on the tent's bones
    private static UiPetHouseMain PetHouse()
    {
        UiPetHouseMain house = JobUi.Add<UiPetHouseMain>("PfUiPetHouse",
            JobUi.Button("Left", 10, 200), JobUi.Button("Right", 530, 200),
            JobUi.Button("NameLeft", 150, 400), JobUi.Button("NameRight", 390, 400),
            JobUi.Item("Name", UiItemType.TEXT, 260, 400, 120, 40),
            JobUi.Button("BackBtn", 10, 10), JobUi.Button("HelpBtn", 530, 10));
        house._AttachBoneNames = new string[] { "Bone0", "Bone1" };
        new GameObject("Bone0").transform.parent = house.transform;
        new GameObject("Bone1").transform.parent = house.transform;
        house._BoneColliderPrefab = new GameObject("PfPetSelCollider").transform;
        house._NameListAsset = (TextAsset)Resources.Load("RS_DATA/TbPetNames");
        house._NameSoundList = JobUi.Clips("VoName", 16);
        house.gameObject.AddComponent(typeof(CoIdleManager));
        return JobUi.Wake(house, true);
    }

    // the pet on the rack's slot, or null
    private static Transform PetOnRack(UiPetHouseMain inHouse, int inSlot)
    {
        Transform slot = inHouse.transform.Find("Bone" + inSlot + "/PhSelObj" + inSlot);
        return slot.childCount > 0 ? slot.GetChild(0) : null;
    }

    /// <summary>The pet of rack slot inSlot adopted as a player adopts it: picked in the pet tent, which is then left
    /// (saving it as the player's pet).</summary>
    internal static void Adopt(int inSlot)
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent(typeof(Camera));
        UiPetHouseMain house = PetHouse();
        Assert.True(PlayerLoop.RunUntil(() => house._Visible, 30));
        house.ProcessClicked(house.FindItem("PhSelObj" + inSlot));
        Play("click 60 30\nwait");
        Object.Destroy(house.gameObject);
        Object.Destroy(cam);
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void APetIsAdoptedNamedAndFoundAgainOnTheNextVisit()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent(typeof(Camera));
        UiPetHouseMain house = PetHouse();

        // the fifteen pets a new game unlocks, two to a page of the rack, each with a name of the list
        Assert.True(PlayerLoop.RunUntil(() => house._Visible, 30));
        Assert.Equal(15, house._PetDataList.Length);
        Assert.Equal(1, house.transform.Find("Bone1/PhSelObj1").childCount);

        // the rack's right arrow shows the next page; the last page holds the fifteenth pet alone
        Play("click 560 220\nwait");
        Assert.Equal(house._PetDataList[3]._PfResName, PetOnRack(house, 1).GetComponent<PsPet>()._PfName);
        for (int page = 2; page < 8; page++)
        {
            Play("click 560 220\nwait");
        }
        Assert.Equal(house._PetDataList[14]._TexResName, PetOnRack(house, 0).GetComponent<PsPet>()._TexName);
        Assert.Null(PetOnRack(house, 1));
        Assert.True(house.FindItem("Right").IsDisabled());

        // the cat of the last page is picked (the stand-in's colliders take no clicks: its rack slot's click is sent)
        // and named Rex
        Assert.Equal("RS_DATA/PetCat.unity3d/PfPetCat", house._PetDataList[14]._PfResName);
        house.ProcessClicked(house.FindItem("PhSelObj0"));
        Assert.False(house.FindItem("NameRight").IsDisabled());
        for (int i = 0; i < 16 && ((UiText)house.FindItem("Name")).GetText() != "Rex"; i++)
        {
            Play("click 440 420\nwait");
        }
        Assert.Equal("Rex", house._PetDataList[14]._Name);

        // leaving saves the pets and makes the cat the player's pet
        Play("click 60 30\nwait");
        Assert.Equal("Rex", WsWebService.mWiiSaveGame.pPetData.FindMatch(house._PetDataList[14]._PfResName, house._PetDataList[14]._TexResName).Name);
        Assert.Equal("RS_DATA/PetCat.unity3d/PfPetCat", WsWebService.mWiiSaveGame.pCurrentPetData.Pet[0].Geometry);
        Assert.Equal("Rex", WsWebService.mWiiSaveGame.pCurrentPetData.Pet[0].Name);

        // on the next visit the cat waits on the bench under its name
        Object.Destroy(house.gameObject);
        PlayerLoop.RunFrame();
        UiPetHouseMain again = PetHouse();
        Assert.True(PlayerLoop.RunUntil(() => again._Visible, 30));
        Assert.Equal("Rex", ((UiText)again.FindItem("Name")).GetText());
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
