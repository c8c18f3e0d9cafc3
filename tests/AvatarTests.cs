/*
 * Checks four behaviours that levels depend on, advancing frame by frame through PlayerLoop: a
 * tutorial plays only once, CoIdleManager steps through its voice-overs, ObClickable turns a
 * pointer release into a click only when the pointer has entered and the component is active, and
 * the avatar walks to a clicked object before activating it. MessageRecorder plays the part of the
 * objects that receive the game's messages. It logs each message as a string so the tests can
 * compare the exact sequence. Static switches such as ObClickable.pGlobalActive are set at the
 * start of each test that reads them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rules the levels' jobs rest on: a level's idle voice-overs, the world's objects clicked with the pointer, and tutorials.
public class AvatarTests : EngineTest
{
    /// <summary>
    /// Its handlers are private, so they are reached only by name, as messages sent to its
    /// GameObject; each adds one line, in the order the messages arrive.
    /// </summary>
    public class MessageRecorder : MonoBehaviour
    {
        public List<string> mMessages = new List<string>();

        void OnClick(GameObject inObject) { mMessages.Add("OnClick " + inObject.name); }
        void OnActivate() { mMessages.Add("OnActivate"); }
        void OnTutorialDone(string inName) { mMessages.Add("OnTutorialDone " + inName); }
    }

    [Fact]
    public void TutorialPlaysOnceUnlessTheCompletedCheckIsOff()
    {
        WsWebService.InitGameSaveData();
        ProductData.Init();
        TextAsset table = (TextAsset)Resources.Load("TbHopsHideTutorial");
        MessageRecorder level = new GameObject("Level").AddComponent<MessageRecorder>();

        Assert.True(TutorialManager.StartTutorial(table, "tnHopsHideIntro", false, 12u, level.gameObject));
        // Three frames are enough for the tutorial to finish and send OnTutorialDone, with the
        // tutorial's name, to the object passed as the last argument.
        PlayerLoop.RunFrames(3);
        Assert.Equal(new[] { "OnTutorialDone tnHopsHideIntro" }, level.mMessages.ToArray());
        Assert.True(TutorialManager.HasTutorialPlayed("tnHopsHideIntro"));

        // Once a tutorial has played, its name is refused, and so is a name the table lacks; a
        // played tutorial starts again only with mIgnoreCompletedCheck set.
        Assert.False(TutorialManager.StartTutorial(table, "tnHopsHideIntro", false, 12u, level.gameObject));
        Assert.False(TutorialManager.StartTutorial(table, "tnNoSuchTutorial", false, 12u, level.gameObject));
        TutorialManager.mIgnoreCompletedCheck = true;
        Assert.True(TutorialManager.StartTutorial(table, "tnHopsHideIntro", false, 12u, level.gameObject));
    }

    [Fact]
    public void IdleVoiceOversCycleInOrderAndWaitAgainAfterEachInteraction()
    {
        CoIdleManager idle = new GameObject("Level").AddComponent<CoIdleManager>();
        idle._VOs = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
        idle._Interval = 1f; // 30 frames

        // nothing plays until the level starts the idles
        PlayerLoop.RunFrames(40);
        Assert.Equal(0, idle.mNextPlayIdx);

        // With the 30-frame interval, nothing has played after 25 frames; after 35 frames the
        // first clip has played and the index has moved to 1.
        idle.StartIdles();
        PlayerLoop.RunFrames(25);
        Assert.Equal(0, idle.mNextPlayIdx);
        PlayerLoop.RunFrames(10);
        Assert.Equal(1, idle.mNextPlayIdx);

        // an interaction starts the wait over
        PlayerLoop.RunFrames(20);
        // ResetIdles comes 20 frames after the first clip and restarts the count. Twenty frames
        // later nothing new has played; 35 frames after the reset the second clip has played.
        idle.ResetIdles();
        PlayerLoop.RunFrames(20);
        Assert.Equal(1, idle.mNextPlayIdx);
        PlayerLoop.RunFrames(15);
        Assert.Equal(2, idle.mNextPlayIdx);

        // after the last one the first comes again
        PlayerLoop.RunFrames(32);
        // The third clip plays about 30 frames after the second, so the index goes from 2 back to
        // 0 instead of reaching 3.
        Assert.Equal(0, idle.mNextPlayIdx);

        // stopped, none plays; the help button plays the next at once
        idle.StopIdles();
        PlayerLoop.RunFrames(100);
        Assert.Equal(0, idle.mNextPlayIdx);
        // OnIdlePlay plays a clip even while the idles are stopped, and it still advances the
        // index from 0 to 1.
        idle.OnIdlePlay();
        Assert.Equal(1, idle.mNextPlayIdx);
    }

    [Fact]
    public void ClickableIgnoresClicksWhileInactive()
    {
        // pGlobalActive is static, so it is set here instead of relying on whatever value an
        // earlier test left.
        ObClickable.pGlobalActive = true;
        MessageRecorder receiver = new GameObject("Receiver").AddComponent<MessageRecorder>();
        ObClickable hut = new GameObject("Hut").AddComponent<ObClickable>();
        hut._MessageObject = receiver.gameObject;
        // One frame lets the new components start before the mouse calls are made.
        PlayerLoop.RunFrame();

        // a release away from it is no click
        hut.OnMouseUp();
        Assert.Empty(receiver.mMessages);

        // The pointer has entered, but with the global switch off a release is still no click.
        hut.OnMouseEnter();
        ObClickable.pGlobalActive = false;
        hut.OnMouseUp();
        Assert.Empty(receiver.mMessages);

        // one that doesn't follow the global switch takes it
        hut._UseGlobalActive = false;
        hut.OnMouseUp();
        Assert.Equal(new[] { "OnClick Hut" }, receiver.mMessages);

        ObClickable.pGlobalActive = true;
        hut._UseGlobalActive = true;
        // A release while _Active is off is no click, and neither is one after OnMouseExit, so the
        // single earlier click stays the only message.
        hut._Active = false;
        hut.OnMouseUp();
        hut._Active = true;
        hut.OnMouseExit();
        hut.OnMouseUp();
        Assert.Single(receiver.mMessages);
    }

    [Fact]
    public void ClickedObjectIsWalkedToByTheAvatarAndActivated()
    {
        ObClickable.pGlobalActive = true;
        // The avatar carries an AvAvatarController; the assertion below checks that AvAvatar.Init
        // picked this object up as pObject.
        GameObject avatar = new GameObject("PfAvatar");
        avatar.AddComponent<AvAvatarController>();
        AvAvatar.Init();
        Assert.Same(avatar, AvAvatar.pObject);
        AvAvatar.pState = AvAvatarState.PAUSED;
        AvAvatar.pInputEnabled = true;

        // The well is 10 units along x and its _Range is 1, so the avatar has to cover about 9
        // units before it can activate the well.
        GameObject well = new GameObject("Well");
        well.transform.position = new Vector3(10f, 0f, 0f);
        ObClickable click = well.AddComponent<ObClickable>();
        click._Range = 1f;
        MessageRecorder recorder = well.AddComponent<MessageRecorder>();

        click.OnMouseEnter();
        click.OnMouseUp();

        // paused, the avatar waits; free, it walks there at _MaxForwardSpeed and activates it in range
        PlayerLoop.RunFrames(10);
        // While the avatar is PAUSED the click waits: after ten frames the avatar is still at the
        // origin.
        Assert.Equal(Vector3.zero, avatar.transform.position);
        AvAvatar.pState = AvAvatarState.IDLE;
        // Thirty IDLE frames move the avatar past x = 3 without bringing it into range; within up
        // to 60 more frames OnActivate must arrive.
        PlayerLoop.RunFrames(30);
        Assert.Empty(recorder.mMessages);
        Assert.True(avatar.transform.position.x > 3f);
        Assert.True(PlayerLoop.RunUntil(() => recorder.mMessages.Count > 0, 60));
        Assert.Equal(new[] { "OnActivate" }, recorder.mMessages);
        // The avatar stops within the window of 0.9 to 1.02 around the 1-unit range.
        Assert.InRange(Vector3.Distance(avatar.transform.position, well.transform.position), 0.9f, 1.02f);
    }
}
