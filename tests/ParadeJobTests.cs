using UnityEngine;
using Xunit;
using static JobUi;

// Jobs 26 and 27: the submarine and truck parades, each from its manager as its level joins it (the ride's
// interface on PfUiSubParade / PfUiTruckParade, the cameras, the vehicle with its spline ride, placeholder art),
// ridden with the gas button held, the cameras cycled and the ride stopped.
public class ParadeJobTests : EngineTest
{
    private static UiItemInfo Button(string name, float x, float y)
    {
        return JobUi.Item(name, UiItemType.BUTTON, x, y, 60f, 40f);
    }

    // a level's spline object: its children are the control points
    private static GameObject SplineObject(string name, params Vector3[] points)
    {
        GameObject spline = new GameObject(name);
        for (int i = 0; i < points.Length; i++)
        {
            GameObject point = new GameObject(name + "Point" + i);
            point.transform.parent = spline.transform;
            point.transform.position = points[i];
        }
        return spline;
    }

    private static GameObject[] Cameras(int count)
    {
        GameObject[] cams = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            cams[i] = new GameObject("PfParadeCam" + i, typeof(Camera));
            cams[i].active = false;
        }
        return cams;
    }

    // the vehicle: its animations and the joint the avatar is seated on
    private static GameObject Vehicle(string name, out Transform joint)
    {
        GameObject vehicle = new GameObject(name);
        vehicle.AddComponent(typeof(Animation));
        joint = new GameObject("Seat_J").transform;
        joint.parent = vehicle.transform;
        return vehicle;
    }

    [Fact]
    public void SubParadeSinksFromTheBeachRidesItsSplineWithTheGasHeldCyclesCamerasAndStopsToTheBeach()
    {
        // the loading screen and the levels' scenes (the LoadTransition level takes the game on to the level asked for)
        LevelLoadingJobTests.AddLoadingScreen();
        new GameObject("LevelScenes").AddComponent(typeof(LevelLoadingJobTests.LevelScenes));

        // on the beach: the sub clicked, the avatar is seated on it, it sinks and the Submarine level loads
        GameObject avatar = new GameObject("PfAvatar");
        AvAvatar.Init();
        Transform beachJoint;
        GameObject beachSub = Vehicle("PfSubBeach", out beachJoint);
        beachSub.AddComponent(typeof(ObClickable));
        GameObject fixedCam = new GameObject("PfSubFixedCam", typeof(Camera));
        fixedCam.active = false;
        GameObject loaderObj = new GameObject("PfSubParadeLoader");
        loaderObj.active = false;
        SubParadeLoader loader = (SubParadeLoader)loaderObj.AddComponent(typeof(SubParadeLoader));
        loader._Sub = beachSub;
        loader._SubJointTransform = beachJoint;
        loader._SubPetJointTransform = beachJoint;
        loader._FixedCam = fixedCam;
        loaderObj.active = true;
        Assert.Same(beachJoint, avatar.transform.parent);
        Assert.True(fixedCam.active);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Submarine", 400));
        Assert.InRange(beachSub.transform.position.y, -4f, -3.9f);
        Assert.False(fixedCam.active);

        // the Submarine level
        GameObject uiObj = new GameObject("PfUiSubParade");
        uiObj.active = false;
        uiObj.AddComponent(typeof(GrFog));
        UiSubParade ui = (UiSubParade)uiObj.AddComponent(typeof(UiSubParade));
        ui._ItemInfo = new[] { Button("BtnSpGas", 560, 400), Button("BtnSpCameras", 20, 400), Button("BtnSpStop", 20, 20) };
        ui.enabled = false;
        uiObj.active = true;

        Transform joint;
        GameObject sub = Vehicle("PfSub", out joint);
        GameObject path = SplineObject("PfSubSpline", new Vector3(0, -2, 0), new Vector3(30, -2, 30), new Vector3(60, -3, 30), new Vector3(90, -3, 60));
        SubParade ride = (SubParade)sub.AddComponent(typeof(SubParade));
        ride.SplineObject = path.transform;
        ride.enabled = false;

        GameObject[] cams = Cameras(2);
        GameObject managerObj = new GameObject("PfSubParadeManager");
        SubParadeManager manager = (SubParadeManager)managerObj.AddComponent(typeof(SubParadeManager));
        manager._Sub = sub;
        manager._Cameras = cams;
        manager._BackgroundMusic = Clip("MusSubParade");
        manager._SubJointTransform = joint;
        manager._AvatarToSubJointOffset = new Vector3(0, 0.5f, 0);
        manager._SubPetJointTransform = joint;

        // no pet: the avatar is seated on the sub and the ride starts slow
        PlayerLoop.RunFrames(3);
        Assert.Same(joint, avatar.transform.parent);
        Assert.True(ride.enabled);
        Assert.True(cams[0].active);
        Assert.Equal(AvAvatarState.FROZEN, AvAvatar.pState);
        Play("pointer 590 420\nwait 30");
        Assert.Equal(2f, ride.Speed);
        float slow = ride.CurrentPos;

        // the gas held speeds it up; let go, it slows again
        Play("press A\nwait 120");
        Assert.True(ride.IsGasPedalDown());
        Assert.True(ride.Speed > 8f);
        Assert.True(ride.CurrentPos - slow > 30f);
        Play("release A\nwait");
        Assert.False(ride.IsGasPedalDown());
        Assert.True(sub.transform.position.x > 20f);

        Play("click 50 420");
        Assert.False(cams[0].active);
        Assert.True(cams[1].active);

        Play("click 50 40\nwait 5");
        Assert.False(ride.enabled);
        Assert.False(cams[1].active);
        Assert.Equal("PfMarker_SubExit", AvAvatar.pStartLocation);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Beach", 300));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TruckParadeRidesOntoItsLoopWithTheGasHeldOrbitsItsCameraAndStopsWhereItStarted()
    {
        AvAvatar.Init();
        GameObject avatar = AvAvatar.pObject;
        GameObject exit = new GameObject("PfMarker_TruckExit");
        exit.transform.position = new Vector3(-5, 0, 0);

        GameObject uiObj = new GameObject("PfUiTruckParade");
        uiObj.active = false;
        UiTruckParade ui = (UiTruckParade)uiObj.AddComponent(typeof(UiTruckParade));
        ui._ItemInfo = new[] { Button("GasBtn", 560, 400), Button("CamerasBtn", 20, 400), Button("HornBtn", 100, 400), Button("StopBtn", 20, 20) };
        ui._HornSounds = new[] { Clip("SfxHorn0"), Clip("SfxHorn1") };
        ui._GasSound = Clip("SfxGas");
        ui.enabled = false;
        uiObj.active = true;

        Transform joint;
        GameObject truck = Vehicle("PfTruck", out joint);
        truck.transform.position = new Vector3(0, 0, 0);
        truck.AddComponent(typeof(ObClickable));
        TruckParade ride = (TruckParade)truck.AddComponent(typeof(TruckParade));
        ride._EntrySplineObject = SplineObject("PfTruckEntry", new Vector3(0, 0, 0), new Vector3(0, 0, 5), new Vector3(2, 0, 10)).transform;
        ride._LoopSplineObject = SplineObject("PfTruckLoop", new Vector3(2, 0, 10), new Vector3(12, 0, 10), new Vector3(12, 0, 20), new Vector3(2, 0, 20)).transform;
        ride.enabled = false;

        GameObject[] cams = Cameras(3);
        TruckParadeOrbitCam orbit = (TruckParadeOrbitCam)cams[2].AddComponent(typeof(TruckParadeOrbitCam));
        GameObject managerObj = new GameObject("PfTruckParadeManager");
        managerObj.active = false;
        TruckParadeManager manager = (TruckParadeManager)managerObj.AddComponent(typeof(TruckParadeManager));
        manager._Truck = truck;
        manager._Cameras = cams;
        manager._AvatarExitMarker = exit;
        manager._BackgroundMusic = Clip("MusTruckParade");
        manager._TruckJointTransform = joint;
        manager._AvatarToTruckJointOffset = new Vector3(0, 0.2f, 0);

        // the truck is clicked: the ride begins with the avatar in the truck, its root bone on the seat, waving
        managerObj.active = true;
        Assert.True(ride.enabled);
        Assert.Same(joint, avatar.transform.parent);
        Assert.Equal(new Vector3(0, -0.2f, 0), avatar.transform.localPosition);
        Assert.True(avatar.animation.IsPlaying("ParadeWave"));
        Assert.True(cams[0].active);

        // the gas held takes it along the entry and onto the loop, where it keeps going round
        Play("pointer 590 420\npress A\nwait 200");
        Assert.Same(ride._LoopSplineObject, ride.SplineObject);
        Assert.True(ride.Looping);
        Assert.Equal(18f, ride.Speed);
        Play("release A\nwait 10");
        Assert.False(ride.IsGasPedalDown());
        Assert.True(ride.Speed < 18f);

        // round the cameras to the orbiting one, which circles the truck looking at it
        Play("click 50 420\nclick 50 420");
        Assert.True(cams[2].active);
        Assert.Same(truck.transform, cams[2].transform.parent);
        Vector3 before = cams[2].transform.localPosition;
        PlayerLoop.RunFrames(20);
        Assert.NotEqual(before, cams[2].transform.localPosition);
        Assert.Equal(4.5f, new Vector2(cams[2].transform.localPosition.x, cams[2].transform.localPosition.z).magnitude, 3);

        // the horn: one of its sounds
        Play("click 130 420");
        Assert.Contains(SnChannel.FindChannel("SFX_Pool", "SFXChannel").pClip, ui._HornSounds);

        // stopped: the truck is back where it started and the avatar stands at the exit
        Play("click 50 40\nwait");
        Assert.False(cams[2].active);
        Assert.False(ride.enabled);
        Assert.False(managerObj.active);
        Assert.Equal(Vector3.zero, truck.transform.position);
        Assert.Null(avatar.transform.parent);
        Assert.Equal(new Vector3(-5, 0, 0), avatar.transform.position);
        Assert.Equal(AvAvatarState.IDLE, AvAvatar.pState);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
