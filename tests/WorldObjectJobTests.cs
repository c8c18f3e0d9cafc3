/*
 * Tests for world objects and cameras. Each test builds its objects in the scene, steps the player
 * loop a frame or a set number of frames at a time, and then asserts on transforms, animation
 * states, renderer settings and the clip last given to a sound channel. The helpers build a ready
 * avatar, an avatar camera, splines made of child points, and a reader for channel clips. The
 * avatar helper sets the static AvAvatar state (toolbar, state, input) again for each test that
 * calls it, so the tests share that static state and sound channels rather than any fields. Most
 * tests end by asserting that PlayerLoop.Exceptions is empty, so an exception thrown inside a
 * frame fails the test.
 */
using UnityEngine;
using Xunit;

// Job 46: the world's objects and cameras as the levels place them, reacting to the avatar coming near and
// leaving, to clicks and pushes, to time, and following the avatar. Stand-in physics hits nothing, so the
// messages the engine (or a bump of the avatar) would send are sent here where they would come.
public class WorldObjectJobTests : EngineTest
{
    // the avatar as a level has it: controller and animation, its toolbar up, free to move
    private static GameObject Avatar(Vector3 inPosition)
    {
        // The controller, Animation and AvAvatarAnim are added before AvAvatar.Init runs. A fresh
        // toolbar object, IDLE state and enabled input then replace whatever an earlier test left
        // in the statics.
        GameObject avatar = new GameObject("PfAvatar");
        avatar.transform.position = inPosition;
        avatar.AddComponent<AvAvatarController>();
        avatar.AddComponent<Animation>();
        avatar.AddComponent<AvAvatarAnim>();
        AvAvatar.Init();
        AvAvatar.pToolbar = new GameObject("PfUiToolbar");
        AvAvatar.pState = AvAvatarState.IDLE;
        AvAvatar.pInputEnabled = true;
        return avatar;
    }

    /// <summary>
    /// Builds a camera that follows with offset (0,3,-6) and looks at a point 1.5 above the avatar.
    /// For example, an avatar at (5,0,5) gives a camera at (5,3,-1) aiming at (5,1.5,5).
    /// </summary>
    private static CaAvatarCam AvatarCamera()
    {
        GameObject cam = new GameObject("PfAvatarCamera");
        cam.AddComponent<Camera>();
        CaAvatarCam follow = cam.AddComponent<CaAvatarCam>();
        follow._Offset = new Vector3(0f, 3f, -6f);
        follow._FocusHeight = 1.5f;
        return follow;
    }

    /// <summary>
    /// Each point becomes a child of the spline object, named after the spline plus its index.
    /// SplineControl is added only after all the points are parented and placed.
    /// </summary>
    private static GameObject Spline(string inName, params Vector3[] inPoints)
    {
        GameObject spline = new GameObject(inName);
        for (int i = 0; i < inPoints.Length; i++)
        {
            GameObject point = new GameObject(inName + "Point" + i);
            point.transform.parent = spline.transform;
            point.transform.position = inPoints[i];
        }
        spline.AddComponent<SplineControl>();
        return spline;
    }

    // the clip last given to the pool's own channel
    private static string LastClip(string inPool, string inChannel)
    {
        // Returns null both when no channel with that pool and name exists and when the channel
        // holds no clip.
        SnChannel channel = (SnChannel)SnChannel.FindChannel(inPool, inChannel);
        return (channel != null && channel.pClip != null) ? channel.pClip.name : null;
    }

    /// <summary>
    /// Passes when the two points are closer than 0.05 apart.
    /// </summary>
    private static void Near(Vector3 inExpected, Vector3 inActual)
    {
        Assert.True(Vector3.Distance(inExpected, inActual) < 0.05f, "expected " + inExpected + ", was " + inActual);
    }

    [Fact]
    public void GateOpensForTheAvatarNearAndShutsAfterItLeaves()
    {
        GameObject avatar = Avatar(new Vector3(10f, 0f, 0f));
        GameObject gate = new GameObject("PfGate");
        Animation anim = gate.AddComponent<Animation>();
        BoxCollider box = gate.AddComponent<BoxCollider>();
        gate.AddComponent<ObAvatarGate>()._Sound = new AudioClip("SfxGateOpen", 1f);
        // Two frames run while the avatar is still 10 away, so the gate starts with the avatar out
        // of reach.
        PlayerLoop.RunFrames(2);

        // near, but with its interface off the avatar can't open it
        AvAvatar.pToolbar.active = false;
        avatar.transform.position = new Vector3(3f, 0f, 0f);
        PlayerLoop.RunFrame();
        // No Open state exists yet, which shows the gate did not start opening.
        Assert.Null(anim["Open"]);

        AvAvatar.pToolbar.active = true;
        PlayerLoop.RunFrame();
        // A speed of 1 means Open plays forward. While the gate is open its box becomes a trigger,
        // so the avatar can pass through it.
        Assert.Equal(1f, anim["Open"].speed);
        Assert.True(box.isTrigger);
        Assert.Equal("SfxGateOpen", LastClip("SFX_Pool", "SFXChannel"));

        // the engine plays the clip past its end; the avatar walks off and the gate plays back to shut
        anim["Open"].normalizedTime = 1.1f;
        PlayerLoop.RunFrame();
        avatar.transform.position = new Vector3(10f, 0f, 0f);
        PlayerLoop.RunFrame();
        // A speed of -1 plays Open backward to shut the gate. The box stays a trigger until the
        // clip has run back past its start.
        Assert.Equal(-1f, anim["Open"].speed);
        Assert.True(box.isTrigger);
        // A normalized time of -0.1 is past the start when playing in reverse. The next frame
        // finishes the shut: the box is solid again and Still is played.
        anim["Open"].normalizedTime = -0.1f;
        PlayerLoop.RunFrame();
        Assert.False(box.isTrigger);
        Assert.NotNull(anim["Still"]);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void SlideAndDiveBoardCarryTheAvatarAlongTheirSplines()
    {
        GameObject avatar = Avatar(new Vector3(0f, 0f, -20f));
        AvAvatarController controller = avatar.GetComponent<AvAvatarController>();
        CaAvatarCam cam = AvatarCamera();

        GameObject slide = new GameObject("PfSlide");
        slide.transform.position = new Vector3(0f, 5f, -1f);
        ObAvatarSlide ride = slide.AddComponent<ObAvatarSlide>();
        ride._Spline = Spline("PfSlideSpline", new Vector3(0f, 5f, 0f), new Vector3(0f, 2f, 10f), new Vector3(0f, 0f, 20f));
        ride._Music = new AudioClip("MusSlide", 3f);
        // The avatar starts 19 behind the slide, so these frames leave it IDLE.
        PlayerLoop.RunFrames(2);
        Assert.Equal(AvAvatarState.IDLE, AvAvatar.pState);

        // This position is 1 from the slide at (0,5,-1), which is close enough to board it.
        avatar.transform.position = new Vector3(0f, 5f, -2f);
        PlayerLoop.RunFrame();
        Assert.Equal(AvAvatarState.ONSPLINE, AvAvatar.pState);
        Assert.False(AvAvatar.pInputEnabled || AvAvatar.pToolbar.active);
        Assert.True(cam._IgnoreCollision);
        // Boarding takes input and the toolbar from the player, stops the camera colliding, and
        // sets speed to the controller's maximum forward speed.
        Assert.Equal(controller._MaxForwardSpeed, controller.Speed);
        Assert.Equal("MusSlide", LastClip("Music_Pool", "MusicChannel"));
        // The ride must end within 300 frames, leaving the avatar at the last spline point
        // (0,0,20) with input and toolbar given back.
        Assert.True(PlayerLoop.RunUntil(() => AvAvatar.pState == AvAvatarState.IDLE, 300));
        Near(new Vector3(0f, 0f, 20f), avatar.transform.position);
        Assert.True(AvAvatar.pInputEnabled && AvAvatar.pToolbar.active);

        // the dive board takes the avatar, lands it, then dives it along its spline past the splash
        GameObject board = new GameObject("PfDiveBoard");
        board.transform.position = new Vector3(20f, 0f, 0f);
        Animation boardAnim = board.AddComponent<Animation>();
        boardAnim.clip = new AnimationClip("Idle", 2f);
        boardAnim.wrapMode = WrapMode.Loop;
        // the avatar's landing as its art holds it
        avatar.animation.clip = new AnimationClip("Land", 1f);
        DiveBoard dive = board.AddComponent<DiveBoard>();
        dive._DiveBoard = board;
        dive._Spline = Spline("PfDiveSpline", new Vector3(20f, 3f, 0f), new Vector3(20f, 2f, 5f), new Vector3(20f, 0f, 10f));
        GameObject pool = new GameObject("PfPoolSplash");
        pool.transform.position = new Vector3(20f, 0f, 10f);
        PlaySplash splash = pool.AddComponent<PlaySplash>();
        splash._Distance = 2f;
        splash._SplashSound = new AudioClip("SfxSplash", 1f);
        // Reset so the assert below shows that the dive board sets this flag again by itself.
        cam._IgnoreCollision = false;

        // This position is 0.5 from the board at (20,0,0), which is near enough for the board to
        // take the avatar as a child.
        avatar.transform.position = new Vector3(20f, 0f, 0.5f);
        PlayerLoop.RunFrame();
        Assert.Same(board.transform, avatar.transform.parent);
        // On taking the avatar, the board's looping Idle is slowed to half speed.
        Assert.Equal(0.5f, boardAnim["Idle"].speed);
        Assert.NotNull(avatar.animation["Land"]);
        Assert.True(cam._IgnoreCollision);
        // while the avatar lands it bobs with the board's idle; the dive starts when the landing is over
        PlayerLoop.RunFrames(3);
        // After three frames the avatar's local height is recorded. The next frame must raise it
        // further, which shows it moves with the board rather than standing still.
        float bob = avatar.transform.localPosition.y;
        PlayerLoop.RunFrame();
        Assert.Same(board.transform, avatar.transform.parent);
        Assert.True(avatar.transform.localPosition.y > bob && bob > 0f);
        // The one-second landing must end within 30 frames. At that point the avatar is unparented
        // and set DRIVING.
        Assert.True(PlayerLoop.RunUntil(() => avatar.transform.parent == null, 30));
        Assert.Equal(AvAvatarState.DRIVING, AvAvatar.pState);
        Assert.Equal(WrapMode.ClampForever, avatar.animation["Dive"].wrapMode);
        // The dive moves the avatar at 1.5 times the maximum forward speed. With an
        // endless-clamped Dive clip, the pose holds at its end.
        Assert.Equal(controller._MaxForwardSpeed * 1.5f, controller.Speed);
        // No splash sound plays yet, because the avatar is still farther than 2 from the pool at
        // (20,0,10).
        Assert.Null(LastClip("SFX_Pool", "SFXChannel"));
        Assert.True(PlayerLoop.RunUntil(() => AvAvatar.pState == AvAvatarState.IDLE, 300));
        Near(new Vector3(20f, 0f, 10f), avatar.transform.position);
        // The splash sounds only once the avatar reaches the last spline point beside the pool.
        Assert.Equal("SfxSplash", LastClip("SFX_Pool", "SFXChannel"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ClickedAndPushedObjectsAnswerAndTheAvatarWalksOver()
    {
        // The recorder stands in for the object the door reports its clicks to.
        AvatarTests.MessageRecorder recorder = new GameObject("PfPetHouse").AddComponent<AvatarTests.MessageRecorder>();
        PlClickable door = new GameObject("PfPetHouseDoor").AddComponent<PlClickable>();
        door._FailedDlg = new AudioClip("DlgNoPetYet", 1f);
        door._MessageObject = recorder.gameObject;
        PlayerLoop.RunFrame();

        // without a pet the door only says so
        door.OnMouseEnter();
        door.OnMouseUp();
        Assert.Empty(recorder.mMessages);
        Assert.Equal("DlgNoPetYet", LastClip("VO_Pool", "VOChannel"));
        // Creating any object named Pet is enough for the next click to pass. That click sends
        // OnClick, with the door's name, to the message object.
        new GameObject("Pet");
        door.OnMouseUp();
        Assert.Equal(new[] { "OnClick PfPetHouseDoor" }, recorder.mMessages);

        // with no object to tell, the avatar walks over in its sub state's walk and opens the door
        GameObject avatar = Avatar(new Vector3(-6f, 0f, 0f));
        AvAvatarStateAnims happy = new AvAvatarStateAnims();
        happy._State = AvAvatarSubState.NORMAL;
        happy._Walk = "WalkHappy";
        happy._Idle = "IdleHappy";
        avatar.GetComponent<AvAvatarController>()._StateAnims = new AvAvatarStateAnims[] { happy };
        AvAvatar.pSubState = AvAvatarSubState.NORMAL;
        AvatarTests.MessageRecorder opened = door.gameObject.AddComponent<AvatarTests.MessageRecorder>();
        // With no message object, a click makes the avatar walk to the door instead. The walk and
        // idle clips come from the entry in _StateAnims that matches the current sub state,
        // NORMAL.
        door._MessageObject = null;
        door.OnMouseUp();
        PlayerLoop.RunFrame();
        Assert.NotNull(avatar.animation["WalkHappy"]);
        // The door gets OnActivate once the walk ends, within 100 frames. The avatar then stands
        // in the matching IdleHappy.
        Assert.True(PlayerLoop.RunUntil(() => opened.mMessages.Count > 0, 100));
        Assert.Equal(new[] { "OnActivate" }, opened.mMessages);
        Assert.NotNull(avatar.animation["IdleHappy"]);

        // a pushed barrel raises its dust where it stands and sounds
        GameObject barrel = new GameObject("PfBarrel");
        barrel.transform.position = new Vector3(3f, 0f, 1f);
        ObPushed pushed = barrel.AddComponent<ObPushed>();
        pushed._ParticleEffect = new Transform[] { new GameObject("PfDustPuff").transform };
        pushed._Sound = new AudioClip("SfxBarrelRoll", 1f);
        // The pusher is passed as the message argument. The assert checks only the effect on the
        // barrel.
        barrel.SendMessage("OnPushed", recorder.gameObject);
        Assert.Equal(1, barrel.transform.childCount);
        // The dust prefab is cloned as the barrel's only child, placed at the barrel's position,
        // and the roll sound plays.
        Assert.Equal("PfDustPuff(Clone)", barrel.transform.GetChild(0).name);
        Near(barrel.transform.position, barrel.transform.GetChild(0).position);
        Assert.Equal("SfxBarrelRoll", LastClip("SFX_Pool", "SFXChannel"));
    }

    [Fact]
    public void BillboardShakenUncoversItsPictureAndClosesBackToTheToolbarAndWorldClicks()
    {
        GameObject avatar = Avatar(new Vector3(-6f, 0f, 0f));
        GameObject avatarCam = AvatarCamera().gameObject;
        // the level's toolbar object holds the build mode, off, with its camera
        GameObject buildCam = new GameObject("PfBuildModeCamera");
        buildCam.AddComponent<Camera>();
        buildCam.active = false;
        // Both build mode and toolbar sit on the avatar's toolbar object, as in a level. Build
        // mode starts disabled, and its camera starts inactive.
        UiBuildMode build = AvAvatar.pToolbar.AddComponent<UiBuildMode>();
        build.enabled = false;
        build._Camera = buildCam;
        UiToolbar toolbar = AvAvatar.pToolbar.AddComponent<UiToolbar>();
        toolbar.enabled = true;

        // The back button sits at (20,400) and the help button at (520,400). JobUi.Wake is called
        // with false, so the interface starts disabled until the billboard opens it.
        UiBillboard ui = JobUi.Add<UiBillboard>("PfBillboard", JobUi.Button("BackBtn", 20, 400), JobUi.Button("HelpBtn", 520, 400));
        GameObject board = ui.gameObject;
        GameObject frame = new GameObject("Billboard");
        frame.transform.parent = board.transform;
        GameObject mesh = new GameObject("BillboardMesh");
        mesh.transform.parent = frame.transform;
        Renderer meshRenderer = mesh.AddComponent<Renderer>();
        // The second material is the canvas that shaking fades. It is a copy of the first, so the
        // two colours change separately.
        meshRenderer.materials = new Material[] { meshRenderer.material, new Material(meshRenderer.material) };
        ObBillboard billboard = board.AddComponent<ObBillboard>();
        billboard._IntroVO = new AudioClip("VoBillboardIntro", 3f);
        billboard._SwipeSFX = new AudioClip("SfxSwipe", 0.5f);
        billboard._FadeDoneSFX = new AudioClip("SfxFadeDone", 1f);
        billboard._ResultTexture = new Texture2D(4, 4);
        billboard._FadeConstant = 2f;
        ObClickable clickable = board.AddComponent<ObClickable>();
        JobUi.Wake(ui, false);
        PlayerLoop.RunFrame();

        // clicked, the avatar walks over; then the billboard's camera and interface take over from it
        clickable.OnMouseEnter();
        clickable.OnMouseUp();
        // Opening hides the avatar and its camera, disables the toolbar and all world clicks, and
        // pauses the avatar. The build-mode camera then shows the billboard.
        Assert.True(PlayerLoop.RunUntil(() => ui.enabled, 100));
        Assert.False(avatar.active || avatarCam.active || toolbar.enabled || ObClickable.pGlobalActive);
        Assert.Equal(AvAvatarState.PAUSED, AvAvatar.pState);
        Assert.True(buildCam.active && ObBillboard.pBillboardActive);
        Near(new Vector3(0f, 2.5f, 6f), buildCam.transform.position);
        Assert.Equal("VoBillboardIntro", LastClip("VO_Pool", "VOChannel"));

        // shaking the remote wipes the canvas off, only while it shakes
        Material canvas = meshRenderer.materials[1];
        // Five frames of shaking followed by five still frames leave the canvas alpha somewhere
        // between 0.1 and 0.9 and play the swipe sound.
        Play("accel 0 2 0\nwait 5\naccel 0 0 0\nwait 5");
        float alpha = canvas.color.a;
        Assert.InRange(alpha, 0.1f, 0.9f);
        Assert.Equal("SfxSwipe", LastClip("SFX_Pool", "SFXChannel"));
        // Five more still frames must leave alpha exactly the same, which shows the fade advances
        // only while the remote shakes.
        Play("wait 5");
        Assert.Equal(alpha, canvas.color.a);
        Play("accel 0 2 0\nwait 30\naccel 0 0 0");
        // Thirty frames of shaking clear the canvas completely. Reaching zero plays the fade-done
        // sound and stores the billboard's name under the task-completion key.
        Assert.Equal(0f, canvas.color.a);
        Assert.Equal("SfxFadeDone", LastClip("SFX_Pool", "SFXChannel"));
        Assert.Equal("PfBillboard", PlayerPrefs.GetString(TaskManager.PrefsKey_TaskCompletionValue2));

        // A click at (70,420) lies in the region of the back button placed at (20,400). The
        // billboard closes, and avatar, toolbar and IDLE state come back.
        Play("click 70 420\nwait");
        Assert.False(ui.enabled || buildCam.active || ObBillboard.pBillboardActive);
        Assert.True(avatar.active && toolbar.enabled);
        Assert.Equal(AvAvatarState.IDLE, AvAvatar.pState);

        // the world takes clicks again: clicked, the billboard takes over once more
        clickable.OnMouseEnter();
        clickable.OnMouseUp();
        Assert.True(PlayerLoop.RunUntil(() => ui.enabled, 100));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void FloatingRotatingAndGrowingObjectsMoveWithTime()
    {
        GameObject lily = new GameObject("PfLilyPad");
        lily.transform.position = new Vector3(0f, 1f, 0f);
        ObFloat bob = lily.AddComponent<ObFloat>();
        bob._Speed = new Vector3(0f, 0.5f, 0f);
        bob._Distance = new Vector3(0f, 0.25f, 0f);
        ObRotate fan = new GameObject("PfFan").AddComponent<ObRotate>();
        fan._Speed = new Vector3(0f, 90f, 0f);
        GameObject flower = new GameObject("PfFlower");
        Animation flowerAnim = flower.AddComponent<Animation>();
        flower.AddComponent<ObPlant>();

        // Frames run until at least one second of level time has passed. The asserts use the
        // actual time, because frames may overshoot that second.
        PlayerLoop.RunUntil(() => Time.timeSinceLevelLoad >= 1f, 100);
        float t = Time.timeSinceLevelLoad;
        // The expected height follows 1 - cos(t·π)·0.25. At t = 1 that is 1 + 0.25 = 1.25, and
        // with no x speed, x stays at 0.
        Assert.Equal(1f - Mathf.Cos(t * Mathf.PI) * 0.25f, lily.transform.position.y, 3);
        Assert.Equal(0f, lily.transform.position.x);
        // At 90 degrees per second, the fan's yaw about t seconds in is about 90·t. Near t = 1
        // that is roughly 90.
        Assert.Equal(90f * t, fan.transform.eulerAngles.y, 1);
        // a plant not growing goes straight to its looping idle
        Assert.NotNull(flowerAnim["Idle"]);
        Assert.Equal(WrapMode.Loop, flowerAnim.wrapMode);
        Assert.True(flowerAnim.IsPlaying("Idle"));

        // a plant whose level starts it growing blooms once grown, then idles
        GameObject rose = new GameObject("PfRose");
        Animation roseAnim = rose.AddComponent<Animation>();
        roseAnim.clip = new AnimationClip("Bloom", 0.5f);
        roseAnim.clip = new AnimationClip("Idle", 1f);
        // Grow is the clip set last, so it is the rose's clip when ObPlant starts. The rose then
        // plays Grow first, with Bloom and Idle following.
        roseAnim.clip = new AnimationClip("Grow", 0.5f);
        rose.AddComponent<ObPlant>();
        PlayerLoop.RunFrames(2);
        Assert.True(roseAnim.IsPlaying("Grow"));
        Assert.True(PlayerLoop.RunUntil(() => roseAnim.IsPlaying("Bloom"), 30));
        Assert.True(PlayerLoop.RunUntil(() => roseAnim.IsPlaying("Idle"), 30));
        PlayerLoop.RunFrames(60);
        // Sixty more frames still find Idle playing, so the rose never returns to Grow or Bloom.
        Assert.True(roseAnim.IsPlaying("Idle"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void CamerasAndShadowFollowTheAvatar()
    {
        GameObject avatar = Avatar(new Vector3(5f, 0f, 5f));
        GameObject body = new GameObject("PfAvatarBody");
        body.transform.parent = avatar.transform;
        Renderer bodyRenderer = body.AddComponent<Renderer>();
        CaAvatarCam cam = AvatarCamera();
        GameObject blob = new GameObject("PfBlobShadow");
        Projector projector = blob.AddComponent<Projector>();
        blob.AddComponent<BlobToAvatar>();

        PlayerLoop.RunFrame();
        Assert.Same(cam.gameObject, AvAvatar.pAvatarCam);
        // Camera position is the avatar's position plus the offset, (5,0,5) + (0,3,-6) = (5,3,-1).
        // It aims at the avatar's position raised 1.5.
        Near(new Vector3(5f, 3f, -1f), cam.transform.position);
        Near((new Vector3(5f, 1.5f, 5f) - cam.transform.position).normalized, cam.transform.forward);
        avatar.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        avatar.transform.position = new Vector3(6f, 0f, 5f);
        PlayerLoop.RunFrame();
        // The offset turns with the avatar. A 90° yaw maps (0,3,-6) to (-6,3,0), and added to
        // (6,0,5) that gives (0,3,5).
        Near(new Vector3(0f, 3f, 5f), cam.transform.position);

        // the shadow blob rides on the avatar, shown only where real shadows are off
        Assert.Same(avatar.transform, blob.transform.parent);
        Assert.True(bodyRenderer.castShadows);
        // At the Good quality level, the body casts real shadows and the blob projector stays off.
        Assert.False(projector.enabled);
        try
        {
            // In Fast mode, real shadows are switched off and the blob is shown instead. The
            // finally block restores Good, because the quality level is shared global state.
            QualitySettings.currentLevel = QualityLevel.Fast;
            PlayerLoop.RunFrame();
            Assert.False(bodyRenderer.castShadows);
            Assert.True(projector.enabled);
        }
        finally
        {
            QualitySettings.currentLevel = QualityLevel.Good;
        }

        // the canoe's camera keeps behind it and eases up to its height
        GameObject canoe = new GameObject("PfCanoe");
        FollowCamera follow = new GameObject("PfCanoeCamera").AddComponent<FollowCamera>();
        follow.m_Target = canoe.transform;
        PlayerLoop.RunFrame();
        // After one frame the canoe camera is 12 behind its target at the origin. It has risen
        // only slightly, between 0.01 and 1.
        Assert.Equal(-12f, follow.transform.position.z, 3);
        Assert.InRange(follow.transform.position.y, 0.01f, 1f);
        PlayerLoop.RunFrames(300);
        // After 300 frames the ease has brought its height to about 4.
        Assert.Equal(4f, follow.transform.position.y, 1);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void SignsShowTheirStarsAndLevelsSetTheirLooks()
    {
        WsWebService.InitGameSaveData();
        SceneData.Init("Town");
        // Two gold stars are added to GroceryStore in this level's data, which is the count the
        // sign should show.
        SceneData.AddGoldStar("GroceryStore");
        SceneData.AddGoldStar("GroceryStore");
        GameObject camera = AvatarCamera().gameObject;
        GUIText text = new GameObject("StarTextGUIText").AddComponent<GUIText>();

        GameObject sign = new GameObject("PfStarSignGrocery");
        Renderer signRenderer = sign.AddComponent<Renderer>();
        Assert.NotNull(signRenderer.material);
        GameObject textCamera = new GameObject("TextCamera");
        textCamera.transform.parent = sign.transform;
        textCamera.AddComponent<Camera>();
        StarSign stars = sign.AddComponent<StarSign>();
        stars._ModuleName = "GroceryStore";

        // the count is drawn into the sign's texture when the avatar camera renders next
        PlayerLoop.RunFrames(2);
        // The sign hands its count to a GrTextDelayRenderer added on the avatar camera. The text
        // is drawn and the sign's first material gets a RenderTexture.
        Assert.NotNull(camera.GetComponent<GrTextDelayRenderer>());
        Assert.Equal("2", text.text);
        Assert.IsType<RenderTexture>(signRenderer.materials[0].mainTexture);
        // AddStar raises the stored count to 3 and, a frame later, the drawn text as well.
        stars.AddStar();
        PlayerLoop.RunFrame();
        Assert.Equal("3", text.text);
        Assert.Equal(3, SceneData.GetGoldStars("GroceryStore"));

        // a level's textures swapped in at start, and its fog set and put back
        GameObject shop = new GameObject("PfShopFront");
        Renderer shopRenderer = shop.AddComponent<Renderer>();
        shopRenderer.materials = new Material[] { shopRenderer.material, new Material(shopRenderer.material) };
        GrChangeTextureAtRuntime swap = shop.AddComponent<GrChangeTextureAtRuntime>();
        ChangeTextureAtRuntimeData data = new ChangeTextureAtRuntimeData();
        // Only the material at index 1 gets the new texture, so material 0 keeps no main texture.
        data._MaterialIndex = 1;
        data._Texture = new Texture2D(4, 4);
        swap._Data = new ChangeTextureAtRuntimeData[] { data };
        PlayerLoop.RunFrame();
        Assert.Same(data._Texture, shopRenderer.materials[1].mainTexture);
        Assert.Null(shopRenderer.materials[0].mainTexture);

        GrFog fog = shop.AddComponent<GrFog>();
        fog._fogColor = Color.blue;
        fog._fogDensity = 0.05f;
        // Fog is turned off before Activate so Restore can be seen putting back the earlier off
        // state rather than leaving the level's fog on.
        RenderSettings.fog = false;
        fog.Activate();
        Assert.True(RenderSettings.fog);
        Assert.Equal(0.05f, RenderSettings.fogDensity);
        fog.Restore();
        Assert.False(RenderSettings.fog);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
