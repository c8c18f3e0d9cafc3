using UnityEngine;
using Xunit;

// Jobs 21 to 25: the pet levels. Each pet screen is its level's activity object, which the level's
// PetLandActivityLevel wakes once the player's pet (the brown dog adopted in the pet tent) is in the level; the
// screens load their content through their bundle loaders from RS_DATA/TbPetKits.xml and the Pet* bundles of
// data/unity/Data, and are then played with clicks and the remote.
public class PetJobTests : EngineTest
{
    /// <summary>A player who has adopted the brown dog in the pet tent.</summary>
    private static void PlayerWithDog()
    {
        WsWebService.InitGameSaveData();
        ProductData.Init();
        PetHouseJobTests.Adopt(0);
    }

    /// <summary>The pet level as its scene holds it: the level object bringing in the pet, then waking the screen
    /// (an inactive object with the screen and its idle manager, set up by inSetUp) once the pet is in; the named
    /// markers and the screen's camera beside them.</summary>
    private static T PetLevel<T>(Pet_Bundle_Type inType, string[] inMarkers, System.Action<T> inSetUp, params UiItemInfo[] inItems) where T : UiInterface
    {
        foreach (string m in inMarkers)
        {
            // in front of the screen's camera: the pet's head comes at the middle of the screen
            new GameObject(m).transform.position = new Vector3(0f, -0.8f, 4f);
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
        menu._ParentBtnName = "";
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
        PlayerWithDog();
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

    // ---- job 22: pet groom and bath, and job 24's hats (the groom screen's hat menu) ----

    [Fact]
    public void GroomBrushesSoapsRinsesAndDressesThePet()
    {
        PlayerWithDog();
        // the dirt overlays, as the pet house has loaded them
        PsPet.LoadDirtyTextures();
        MenuPetBath bath = null;
        MenuPetHat hats = null;
        ObClickable chain = null;
        UiPetGroom ui = PetLevel<UiPetGroom>(Pet_Bundle_Type.Groom, new[] { "PfMarker_PetGroom" }, g =>
        {
            g._Camera = ScreenCamera("PetGroomCam");
            // the shower around the screen, and its pull chain
            GameObject shower = new GameObject("PfPetGroom");
            Animation anim = (Animation)shower.AddComponent(typeof(Animation));
            anim.clip = new AnimationClip("Wash", 6f);
            anim.clip = new AnimationClip("Still", 1f);
            g.transform.parent = shower.transform;
            chain = (ObClickable)new GameObject("GroomHandle").AddComponent(typeof(ObClickable));
            chain._MessageObject = g.gameObject;
            bath = Menu<MenuPetBath>(g.gameObject, "UiPetGroom", new Rect(200, 360, 400, 100));
            bath._ParentBtnName = "BathBtn";
            bath._BlankTexture = new Texture2D(4, 4);
            hats = Menu<MenuPetHat>(g.gameObject, "UiPetGroom", new Rect(200, 360, 400, 100));
            hats._ParentBtnName = "HatBtn";
            hats._BlankTexture = bath._BlankTexture;
            hats._Visible = false;
        }, JobUi.Button("BathBtn", 20, 20), JobUi.Button("HatBtn", 20, 80), JobUi.Button("BackBtn", 20, 420), JobUi.Button("HelpBtn", 520, 420));

        // the pet comes in dirty; the brush and the shampoo are in the bath menu
        Assert.True(PlayerLoop.RunUntil(() => ui._Camera.gameObject.active && bath.GetNumItems() == 2 && !ui.mBBundleLoader.IsLoading(), 60));
        PsPet pet = PsPet.GetCurrentPet();
        pet.SetCleaness(0.5f, true);
        Material skin = pet.GetComponent<Renderer>().material;
        Assert.NotNull(skin.GetTexture("_DirtTex"));

        // brushed on the head (the middle of the screen), which the dog likes
        ClickItem(bath, 0);
        Play("click 320 200\nwait");
        Assert.NotNull(pet.GetComponent<Animation>()["NavRubReactHead"]);

        // a rinse before any soap only annoys it; three soap stamps, then the chain: washed clean
        chain.OnMouseEnter();
        chain.OnMouseUp();
        Assert.NotNull(pet.GetComponent<Animation>()["NavReactNegative"]);
        ClickItem(bath, 1);
        Assert.Equal("CurShampoo", UiCursorManager.FindCursorItem("GroomCursor").GetTexture().name);
        Play("click 320 200\nwait\nclick 340 210\nwait\nclick 300 190\nwait");
        chain.OnMouseUp();
        Assert.Equal("PetNurture/Groom", TaskDone());
        Assert.True(ui._NotInteractive);
        Assert.True(PlayerLoop.RunUntil(() => !ui._NotInteractive, 300));
        Assert.Null(skin.GetTexture("_DirtTex"));

        // the hat tab, then the cap: the pet wears it and keeps it
        Play("click 70 100\nwait");
        Assert.True(PlayerLoop.RunUntil(() => hats.GetNumItems() == 1 && !ui.mHBundleLoader.IsLoading(), 20));
        Assert.False(chain._Active);
        ClickItem(hats, 0);
        Assert.NotNull(pet.transform.Find("PfHatCap(Clone)"));
        Assert.Equal("RS_DATA/PetHats.unity3d/PfHatCap", PsPet.mData.AccessoryGeometry);
        Assert.Equal("PetNurture/DressUp", TaskDone());

        Play("click 70 440\nwait");
        Assert.Equal("Petland", WiiLoadTransition.mNextLevel);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // ---- job 21: pet stage ----

    /// <summary>A swing of the remote from right to left (as GestureTests draws one), which the recogniser takes for
    /// SwingRight: the stage's RT gesture.</summary>
    private static string SwingRight()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder("accel 0 -1 0\nwait 2\n");
        for (int i = 0; i <= 10; i++)
        {
            s.Append("accel ").Append((1.5f - 0.3f * i).ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(" -1 2\nwait 1\n");
        }
        return s.Append("accel 0 -1 0\nwait 2\n").ToString();
    }

    [Fact]
    public void StageTeachesATrickByItsMovieAndThePetDoesItOnAGesture()
    {
        PlayerWithDog();
        MenuPetTricks tricks = null;
        UiPetStage ui = PetLevel<UiPetStage>(Pet_Bundle_Type.Show, new[] { "PfMarker_PetStage" }, st =>
        {
            st._Camera = ScreenCamera("PetStageCam");
            st._ShortIntroVO = new AudioClip();
            st._LongIntroVO = new AudioClip();
            st._HelpVOs = new[] { new AudioClip() };
            st.gameObject.AddComponent(typeof(WiiSimpleGestureRecognition));
            tricks = Menu<MenuPetTricks>(st.gameObject, "UiPetStage", new Rect(200, 360, 400, 100));
            tricks._BlankTexture = new Texture2D(4, 4);
        }, JobUi.Item("MovieFrame", UiItemType.ITEM, 160, 110, 320, 320), JobUi.Button("CloseBtn", 500, 100),
           JobUi.Button("BackBtn", 20, 420), JobUi.Button("HelpBtn", 520, 20));

        // every trick but the dance is on the menu; the pet is on the stage, kept clean
        Assert.True(PlayerLoop.RunUntil(() => ui._Camera.gameObject.active && tricks.GetNumItems() == 12 && !ui.mBundleLoader.IsLoading(), 60));
        PsPet pet = PsPet.GetCurrentPet();
        Assert.Equal(0.9f, pet.transform.localScale.x);
        Assert.True(PsPet._DirtyTimerPaused);
        Assert.Equal(13, ui.mTrickData.Length);

        // a trick chosen: its help movie shows how, with gestures off until it is closed
        WiiSimpleGestureRecognition wsgr = (WiiSimpleGestureRecognition)ui.GetComponent("WiiSimpleGestureRecognition");
        ClickItem(tricks, 0);
        Assert.True(WiiMoviePlayer.IsPlaying());
        Assert.True(ui.FindItem("MovieFrame").IsVisible());
        Assert.False(wsgr.mbGestureRecognitionActive);
        Play("click 550 120\nwait");
        Assert.False(WiiMoviePlayer.IsPlaying());

        // the pointer off the buttons, a swing to the left: the pet stands on its head; with B held, it spins
        Play("pointer 320 240\nwait 2\n" + SwingRight());
        Assert.NotNull(pet.GetComponent<Animation>()["TrickStandOnHead"]);
        Assert.Null(pet.GetComponent<Animation>()["TrickSpin"]);
        Assert.Equal("PetTrick/", TaskDone());
        Assert.True(PlayerLoop.RunUntil(() => wsgr.mbGestureRecognitionActive, 10));
        Play("press B\n" + SwingRight() + "release B\nwait");
        Assert.NotNull(pet.GetComponent<Animation>()["TrickSpin"]);

        Play("click 70 440\nwait");
        Assert.Equal("Petland", WiiLoadTransition.mNextLevel);
        Assert.False(PsPet._DirtyTimerPaused);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // ---- job 24: ball play ----

    [Fact]
    public void BallChosenFromTheRackIsKickedWithTheRemoteAndThePetFetchesIt()
    {
        PlayerWithDog();
        // Petland's avatar, its toolbar, the ball rack and the ball (a prefab with its rigid body)
        GameObject avatar = new GameObject(AvAvatar.AVATAR_NAME);
        avatar.AddComponent<AvAvatarController>();
        AvAvatar.Init();
        GameObject common = new GameObject("PfCommonLevel");
        UiToolbar toolbar = JobUi.Add<UiToolbar>("PfUiToolbar", JobUi.Button("MapBtn", 540, 100), JobUi.Button("HelpBtn", 540, 150),
            JobUi.Button("TurnLtBtn", 540, 200), JobUi.Button("TurnRtBtn", 540, 250));
        toolbar.transform.parent = common.transform;
        JobUi.Wake(toolbar, true);
        ObClickable rack = (ObClickable)new GameObject("BallRack").AddComponent(typeof(ObClickable));
        GameObject ball = new GameObject("PfBallRed");
        ball.AddComponent(typeof(Rigidbody));
        PetBallData red = new PetBallData();
        red._Object = ball.transform;
        red._Icon = new Texture2D(4, 4);
        red._VO = new AudioClip();
        red._KickSound = new AudioClip();

        MenuPetBalls balls = null;
        UiPetPlayBall ui = PetLevel<UiPetPlayBall>(Pet_Bundle_Type.Navigation, new[] { "PfMarker_PetBall", "PfMarker_PetBallExit" }, b =>
        {
            rack._MessageObject = b.gameObject;
            b._KickForce = 300f;
            b._FetchFeedbacks = new[] { new AudioClip() };
            b._Fetch5Times = new AudioClip();
            balls = Menu<MenuPetBalls>(b.gameObject, "UiPetPlayBall", new Rect(200, 360, 400, 100));
            balls._BallData = new[] { red };
        }, JobUi.Button("KickBallBtn", 270, 300), JobUi.Item("MenuBkg", UiItemType.ITEM, 190, 350, 420, 120),
           JobUi.Button("ScrollLt", 150, 380), JobUi.Button("ScrollRt", 610, 380), JobUi.Button("BackBtn", 20, 420), JobUi.Button("HelpBtn", 20, 20));
        GameObject.Find("PfMarker_PetBallExit").transform.position = new Vector3(5f, 0f, 0f);

        // the pet in, the avatar at the ball field with the pet in front of it, the rack's balls shown
        Assert.True(PlayerLoop.RunUntil(() => ui.mPet != null, 60));
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector3(0f, -0.8f, 4f), avatar.transform.position);
        Assert.False(rack._Active);
        Assert.Equal(1, balls.GetNumItems());

        // the ball picked: it lies by the avatar, close enough to kick; a flick of the remote kicks it
        ClickItem(balls, 0);
        Assert.False(balls._Visible);
        Assert.NotNull(GameObject.Find("PfBallRed(Clone)"));
        Assert.True(PlayerLoop.RunUntil(() => !ui.FindItem("KickBallBtn").IsDisabled(), 5));
        Play("accel 3 0 0\nwait\naccel 0 -1 0\nwait");
        Assert.Equal("PetNurture/PlayBall", TaskDone());
        Assert.True(PlayerLoop.RunUntil(() => ui.mBallPlayGround._BallThrown, 30));

        // the pet runs for it and brings it back to the avatar
        Assert.True(PlayerLoop.RunUntil(() => !ui.mBallPlayGround._BallThrown, 60));
        Assert.Equal(Character_State.idle, ui.mPet.GetState());

        // back: the ball is put away and the avatar leaves the field
        Play("click 70 440\nwait 2");
        Assert.False(ui.gameObject.active);
        Assert.Null(GameObject.Find("PfBallRed(Clone)"));
        Assert.Equal(new Vector3(5f, 0f, 0f), avatar.transform.position);
        Assert.True(ObClickable.pGlobalActive);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // ---- job 25: petland activities ----

    [Fact]
    public void PetlandBringsThePetThatWalksWithTheAvatarAndADoorEntersTheSubLevel()
    {
        PlayerWithDog();
        GameObject avatar = new GameObject(AvAvatar.AVATAR_NAME);
        avatar.AddComponent<AvAvatarController>();
        AvAvatar.Init();
        // the level's activity (waiting for the pet), its pet marker template and the stage's door
        GameObject activity = new GameObject("PfPetlandActivity");
        activity.active = false;
        GameObject marker = new GameObject("PfPetMarker");
        marker.active = false;
        GameObject door = new GameObject("PfPetStageDoor");
        door.active = false;
        ((PetlandLoadSubLevel)door.AddComponent(typeof(PetlandLoadSubLevel)))._Sublevel = "PetStage";
        PetLandActivityLevel level = (PetLandActivityLevel)new GameObject("PfPetland").AddComponent(typeof(PetLandActivityLevel));
        level._ActivityPrefabObject = activity;
        level._PetMarkerPrefab = marker.transform;
        level._Pet_Bundle_Type = Pet_Bundle_Type.Navigation;

        // the activity wakes once the pet is in, with its marker
        Assert.True(PlayerLoop.RunUntil(() => activity.active, 60));
        PsPet pet = PsPet.GetCurrentPet();
        Assert.NotNull(pet.transform.Find("PfPetMarker(Clone)"));

        // the avatar walks off and the pet walks after it
        avatar.transform.position = new Vector3(10f, 0f, 0f);
        PlayerLoop.RunFrame();
        Assert.InRange(pet.transform.position.x, 0.01f, 1f);
        Assert.True(PlayerLoop.RunUntil(() => Vector3.Distance(pet.transform.position, avatar.transform.position) < 3.1f, 300));

        // the stage's door opened: its level loads
        door.active = true;
        Assert.Equal("PetStage", WiiLoadTransition.mNextLevel);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
