using UnityEngine;
using Xunit;
using static JobUi;

// Job 28: the Kisha canoe race, from its CanoeController on the KishaCanoe object as its level joins it (the canoe
// with Kisha and the oar, the camera that follows the river, the race's interface and count-down screen, the race
// level's rapid groups and splines, placeholder art), its levels read from data/Resources/TbKishaCanoe.xml.
public class KishaCanoeJobTests : StartupTest
{

    private static UiItemInfo Item(string name, UiItemType type, float x, float y)
    {
        return JobUi.Item(name, type, x, y, 40f, 40f);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    // a river spline along -z
    private static void Spline(string name, float z0)
    {
        GameObject spline = new GameObject(name);
        for (int i = 0; i < 3; i++)
        {
            Child(spline, name + "Point" + i).transform.position = new Vector3(0, 0, z0 - 20 * i);
        }
    }

    // a pickup or rock of a rapid group: off until the race turns its group on; a rock bobs on its looping idle and
    // has a hit of a second
    private static GameObject Pickup(GameObject group, string name, System.Type type)
    {
        GameObject go = Child(group, name);
        go.AddComponent(typeof(Renderer));
        if (type == typeof(RockCollect))
        {
            Animation anim = (Animation)go.AddComponent(typeof(Animation));
            anim.clip = new AnimationClip("Hit", 1f);
            anim.clip = new AnimationClip("Idle", 2f);
            anim.wrapMode = WrapMode.Loop;
        }
        go.AddComponent(type);
        go.active = false;
        return go;
    }

    [Fact]
    public void CanoeCountsDownSteersCollectsHitsARockRestartsAndFinishesTheRace()
    {
        // the game started as the Player starts it, which keeps its loading screen across levels, and a slot loaded
        StartGame();
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "GameMenu", 300));
        RsResourceManager.DestroyLoadScreen();
        LoadSlot(1, false);
        GameObject canoe = new GameObject("PfCanoe");
        CanoeMovement movement = (CanoeMovement)canoe.AddComponent(typeof(CanoeMovement));
        movement.SmoothMovement = true;
        GameObject kisha = Child(Child(Child(Child(canoe, "PropRoot"), "CanoeMain"), "NpcBone"), "PfKisha2Canoe");
        kisha.AddComponent(typeof(Animation));
        GameObject oar = new GameObject("PfCanoeOar");
        // the camera rides the river behind and above the canoe
        GameObject follow = new GameObject("PfCameraFollow");
        follow.AddComponent(typeof(SplineControl));
        GameObject cam = Child(follow, "Main Camera");
        cam.AddComponent(typeof(Camera));
        cam.transform.localPosition = new Vector3(0, 3, -8);

        // the race level of level 1: two rapid groups with their pickups, their splines, and the talking tiki
        GameObject race = new GameObject("Race01");
        GameObject rapids1 = Child(race, "PfGPMKishaRapids01");
        GameObject star = Pickup(rapids1, "PfItemGoldStar001", typeof(ObCollect));
        GameObject rock = Pickup(rapids1, "PfKishaRock001", typeof(RockCollect));
        GameObject orb = Pickup(Child(race, "PfGPMKishaRapids02"), "PfRepairOrb001", typeof(ObCollect));
        Child(Child(race, "Race01Start"), "PfWaterTalkingTiki").AddComponent(typeof(AudioSource));
        Spline("PfKishaSpline01_01", 0);
        Spline("PfKishaSpline01_02", -40);

        GameObject uiObj = new GameObject("PfUiKishaCanoe");
        uiObj.active = false;
        UiKishaCanoe ui = (UiKishaCanoe)uiObj.AddComponent(typeof(UiKishaCanoe));
        UiItemInfo[] items = new UiItemInfo[13];
        for (int i = 0; i < 10; i++) items[i] = Item("FuelMeter" + (i + 1).ToString("00"), UiItemType.ITEM, 20 + 20 * i, 20);
        items[10] = Item("TxtScore", UiItemType.TEXT, 500, 20);
        items[11] = Item("BtnKishaBack", UiItemType.BUTTON, 20, 420);
        items[12] = Item("BtnKishaHelp", UiItemType.BUTTON, 80, 420);
        ui._ItemInfo = items;
        uiObj.active = true;
        GameObject intro = new GameObject("PfUiKishaCanoeIntro");
        intro.active = false;
        ((UiKishaCanoeIntro)intro.AddComponent(typeof(UiKishaCanoeIntro)))._ItemInfo = new[] { Item("AnimCountDown", UiItemType.ANIM2D, 300, 200) };
        intro.active = true;

        GameObject game = new GameObject("KishaCanoe");
        game.active = false;
        CanoeController controller = (CanoeController)game.AddComponent(typeof(CanoeController));
        controller._Canoe = canoe;
        controller._CameraFollow = follow;
        controller._KishaXML = (TextAsset)Resources.Load("TbKishaCanoe");
        controller._IntroInterface = intro;
        foreach (System.Reflection.FieldInfo f in typeof(CanoeController).GetFields())
        {
            if (f.FieldType == typeof(AudioClip)) f.SetValue(controller, Clip(f.Name.Substring(1)));
        }
        controller._DlgKishKCanoeSuccess = new AudioClip("DlgKishKCanoeSuccess", 3f);
        game.active = true;

        // the count-down, then the canoe sets off at level 1's speed with the avatar and the oar aboard, every rock still shown
        Assert.True(PlayerLoop.RunUntil(() => movement.Speed > 0f, 600));
        Assert.Equal(5f, movement.Speed);
        Assert.True(rock.renderer.enabled);
        // the race level holds no avatar: the race makes it from its prefab
        GameObject avatar = AvAvatar.pObject;
        Assert.NotNull(avatar.GetComponent(typeof(AvAvatarController)));
        Assert.Same(canoe.transform, avatar.transform.parent);
        Assert.Same(avatar.transform, oar.transform.parent);
        Assert.True(star.active && rock.active && orb.active);

        // steered toward the pointer: left of the canoe on screen is +x on a river running along -z
        Play("pointer 40 300\nwait 20");
        float left = canoe.transform.position.x;
        Assert.True(left > 0f, "steered " + left);
        Play("pointer 600 300\nwait 20");
        Assert.True(canoe.transform.position.x < left);

        // a gold star scores; a rock stops the canoe and empties a part of the meter until its hit is over
        star.SendMessage("OnTriggerEnter", null);
        Assert.Equal("1", ((UiText)ui.FindItem("TxtScore")).GetText());
        rock.SendMessage("OnTriggerEnter", null);
        Assert.Equal(0f, movement.Speed);
        Assert.False(ui.FindItem("FuelMeter10").IsVisible());
        PlayerLoop.RunFrames(20);
        Assert.Equal(0f, movement.Speed);
        Assert.True(PlayerLoop.RunUntil(() => movement.Speed == 5f, 30));
        Assert.False(rock.renderer.enabled);

        // the restart dialog's Yes: a new run from the start of the river, with the score and meter cleared
        game.SendMessage("Restart");
        Assert.Equal("0", ((UiText)ui.FindItem("TxtScore")).GetText());
        Assert.True(ui.FindItem("FuelMeter10").IsVisible());
        Assert.Equal(0f, movement.Speed);
        Assert.True(PlayerLoop.RunUntil(() => movement.Speed > 0f, 600));
        star.SendMessage("OnTriggerEnter", null);
        Assert.Equal("1", ((UiText)ui.FindItem("TxtScore")).GetText());

        // down both rapids to the end of the river: the race is won, a gold star is kept and the game goes back to the jungle
        orb.SendMessage("OnTriggerEnter", null);
        new GameObject("LevelScenes").AddComponent(typeof(LevelLoadingJobTests.LevelScenes));
        Assert.True(PlayerLoop.RunUntil(() => controller.mGameComplete, 900));
        Assert.InRange(canoe.transform.position.z, -80.01f, -79.99f);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Jungle", 300));
        Assert.True(PlayerLoop.RunUntil(() => !WiiLoadingScreen.pActive, 300));
        PlayerLoop.RunFrames(150);
        Assert.Single(Application.LoadedLevels.FindAll(level => level == "Jungle"));
        Assert.Equal(1, SceneData.GetGoldStars("KishaCanoe"));
        Assert.Equal("PfMarker_CanoeExit", AvAvatar.pStartLocation);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
