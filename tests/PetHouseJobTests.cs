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
        house._NameSoundList = new AudioClip[] { new AudioClip(), new AudioClip(), new AudioClip() };
        house._NameSoundList[0].name = "VoBuddy";
        house._NameSoundList[1].name = "VoDaisy";
        house._NameSoundList[2].name = "VoRex";
        house.gameObject.AddComponent(typeof(CoIdleManager));
        return JobUi.Wake(house, true);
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

        // both pets come onto the rack, each with a name of the list
        Assert.True(PlayerLoop.RunUntil(() => house._Visible, 30));
        Assert.Equal(2, house._PetDataList.Length);
        Assert.Equal("RS_DATA/PetCat.unity3d/PfPetCat", house._PetDataList[1]._PfResName);
        Assert.Equal(1, house.transform.Find("Bone1/PhSelObj1").childCount);

        // the cat is picked (the stand-in's colliders take no clicks: its rack slot's click is sent) and named Rex
        house.ProcessClicked(house.FindItem("PhSelObj1"));
        Assert.False(house.FindItem("NameRight").IsDisabled());
        for (int i = 0; i < 3 && ((UiText)house.FindItem("Name")).GetText() != "Rex"; i++)
        {
            Play("click 440 420\nwait");
        }
        Assert.Equal("Rex", house._PetDataList[1]._Name);

        // leaving saves the pets and makes the cat the player's pet
        Play("click 60 30\nwait");
        Assert.Equal("Rex", WsWebService.mWiiSaveGame.pPetData.FindMatch(house._PetDataList[1]._PfResName, house._PetDataList[1]._TexResName).Name);
        Assert.Equal("RS_DATA/PetCat.unity3d/PfPetCat", WsWebService.mWiiSaveGame.pCurrentPetData.Pet[0].Geometry);
        Assert.Equal("Rex", WsWebService.mWiiSaveGame.pCurrentPetData.Pet[0].Name);

        // on the next visit the cat waits on the bench under its name
        Object.Destroy(house.gameObject);
        PlayerLoop.RunFrame();
        UiPetHouseMain again = PetHouse();
        Assert.True(PlayerLoop.RunUntil(() => again._Visible, 30));
        Assert.Equal("Rex", ((UiText)again.FindItem("Name")).GetText());
        Assert.Equal(0, again.transform.Find("Bone1/PhSelObj1").childCount);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
