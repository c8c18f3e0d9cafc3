using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 45: a cut scene as its level holds it: CsCutScene with its actors' key times (transforms, on/off, camera,
// light), switched on, played on its clock to its end, then the next level loaded at its start marker.
public class CutSceneJobTests : EngineTest
{
    /// <summary>The level's object that hears the scene's messages.</summary>
    public class SceneListener : MonoBehaviour
    {
        public readonly List<string> mHeard = new List<string>();

        void OnCutSceneMessage(CsCutSceneEvent inEvent)
        {
            mHeard.Add(inEvent._Type + " " + inEvent._ActorName);
        }
    }

    private static CsCutSceneTime Key(float inTime, CsCutSceneAction inAction)
    {
        CsCutSceneTime key = new CsCutSceneTime();
        key._Time = inTime;
        key._Action = inAction;
        key._Animation = new CsCutSceneAnimation();
        key._Transform = new CsCutSceneTransform();
        key._LightSettings = new CsCutSceneLight();
        return key;
    }

    private static CsCutSceneTime MoveKey(float inTime, Vector3 inPosition)
    {
        CsCutSceneTime key = Key(inTime, CsCutSceneAction.ON);
        key._Transform._UsePosition = true;
        key._Transform._Position = inPosition;
        return key;
    }

    private static CsCutSceneTime AnimKey(float inTime, string inName)
    {
        CsCutSceneTime key = Key(inTime, CsCutSceneAction.ON);
        key._Animation._Name = inName;
        return key;
    }

    [Fact]
    public void CutScenePlaysItsActorsToTheEndAndLoadsTheNextLevel()
    {
        // the game's loading screen and the levels' scenes (the transition level's script)
        Application.LoadLevel("Town");
        LevelLoadingJobTests.AddLoadingScreen();
        new GameObject("LevelScenes").AddComponent<LevelLoadingJobTests.LevelScenes>();
        GameObject oldCam = new GameObject("Main Camera");
        oldCam.AddComponent<Camera>();
        GameObject sceneCam = new GameObject("PfCsCamera");
        sceneCam.AddComponent<Camera>();
        sceneCam.active = false;
        GameObject boat = new GameObject("PfCsBoat");
        GameObject lamp = new GameObject("PfCsLamp");
        lamp.AddComponent<Light>().intensity = 0f;
        SceneListener listener = new GameObject("PfCsListener").AddComponent<SceneListener>();
        AvAvatar.Init();

        // the boat sails from 0 to 10 in two seconds; the scene camera is on for the first second; the lamp
        // brightens over the whole scene (found by name); the avatar (found by name) waves, then cheers after a second
        CsCutSceneActor sail = new CsCutSceneActor();
        sail._Actor = boat;
        sail._Times = new[] { MoveKey(0f, Vector3.zero), MoveKey(2f, new Vector3(10f, 0f, 0f)) };
        CsCutSceneActor cam = new CsCutSceneActor();
        cam._Actor = sceneCam;
        cam._Times = new[] { Key(0f, CsCutSceneAction.ON), Key(1f, CsCutSceneAction.OFF) };
        CsCutSceneActor light = new CsCutSceneActor();
        light._ActorName = "PfCsLamp";
        CsCutSceneTime dark = Key(0f, CsCutSceneAction.ON);
        dark._LightSettings._UseIntensity = true;
        dark._LightSettings._Intensity = 0f;
        CsCutSceneTime bright = Key(2f, CsCutSceneAction.ON);
        bright._LightSettings._UseIntensity = true;
        bright._LightSettings._Intensity = 1f;
        light._Times = new[] { dark, bright };
        CsCutSceneActor avatar = new CsCutSceneActor();
        avatar._ActorName = AvAvatar.AVATAR_NAME;
        avatar._Times = new[] { AnimKey(0f, "Wave"), AnimKey(1f, "Cheer") };

        GameObject go = new GameObject("PfCutSceneIntro");
        go.active = false;
        CsCutScene scene = go.AddComponent<CsCutScene>();
        scene._Actors = new[] { sail, cam, light, avatar };
        scene._MessageObject = listener.gameObject;
        scene._OldCamera = oldCam;
        scene._NextLevelName = "Beach";
        scene._NextLevelStartMarkerName = "PfMarker_BeachStart";
        go.active = true;

        Assert.True(UiPauseMenu.pDisablePause);
        Assert.Equal("START PfCutSceneIntro", listener.mHeard[0]);
        Assert.True(sceneCam.active);
        Assert.False(oldCam.active);
        Assert.True(AvAvatar.pAnimation.IsPlaying("Wave"));

        // half way: the boat half way, the lamp half lit, the scene camera off again, the avatar cheering
        PlayerLoop.RunUntil(() => scene._CurTime >= 1.05f, 60);
        Assert.True(AvAvatar.pAnimation.IsPlaying("Cheer"));
        Assert.InRange(boat.transform.position.x, 4.5f, 6f);
        Assert.InRange(lamp.light.intensity, 0.45f, 0.6f);
        Assert.False(sceneCam.active);
        Assert.True(oldCam.active);

        // at its end the scene switches itself off and the next level loads behind the loading screen
        Assert.True(PlayerLoop.RunUntil(() => !go.active, 100));
        Assert.Equal(10f, boat.transform.position.x, 3);
        Assert.Equal(1f, lamp.light.intensity, 3);
        Assert.Equal(new[] { "START PfCutSceneIntro", "ACTOR_END PfCsCamera", "ACTOR_END PfAvatar", "ACTOR_END PfCsBoat",
                             "ACTOR_END PfCsLamp", "END PfCutSceneIntro" }, listener.mHeard.ToArray());
        Assert.Equal("PfMarker_BeachStart", AvAvatar.pStartLocation);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Beach" && !WiiLoadingScreen.pActive, 300));
        Assert.Equal("Beach", RsResourceManager.pCurrentLevel);
        Assert.False(UiPauseMenu.pDisablePause);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
