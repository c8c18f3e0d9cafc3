/*
 * Checks the sound channels through the reports they send. SnRecorder is added to a game object
 * and records, in order, each report it gets as a message: the general OnSnEvent report with its
 * type and clip, plus the OnSnEnd, OnSnEndQueue and OnSnStop messages. Each test plays clips, runs
 * frames with PlayerLoop, and compares the recorded sequence, or a handler's list, with the
 * expected order. The volume test instead reads the volumes the channels set on their
 * AudioSources.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Writes down the sound reports its object receives as messages.</summary>
public class SnRecorder : MonoBehaviour
{
    /// <summary>
    /// Entries are kept in the order they arrive, because the tests compare whole sequences or
    /// fixed ranges of them.
    /// </summary>
    public readonly List<string> mLog = new List<string>();

    // the report's main name: its aliases share its value, so ToString may give any of them
    public static string Name(SnEventType type)
    {
        switch (type)
        {
            case SnEventType.STARTED: return "STARTED";
            case SnEventType.INTERRUPTED: return "INTERRUPTED";
            case SnEventType.END: return "END";
            case SnEventType.STOPPED: return "STOPPED";
            // A value with no case above is written as its number, so an unexpected report type
            // still shows up in an assertion message.
            default: return ((uint)type).ToString();
        }
    }

    /// <summary>
    /// Every report type arrives here, so STARTED, END, STOPPED and INTERRUPTED all show as "TYPE
    /// clip".
    /// </summary>
    void OnSnEvent(SnEvent e) { mLog.Add(Name(e.mType) + " " + e.mClip.name); }
    void OnSnEnd(SnEvent e) { mLog.Add("OnSnEnd " + e.mClip.name); }
    void OnSnEndQueue(SnEvent e) { mLog.Add("OnSnEndQueue " + e.mClip.name); }
    /// <summary>
    /// Takes no report, so only the bare message name is logged.
    /// </summary>
    void OnSnStop() { mLog.Add("OnSnStop"); }
}

// The sound channels (SnChannel): the reports the levels wait on, pools, queues, stops and volumes.
public class SoundTests : EngineTest
{
    private static SnRecorder Listener(string name)
    {
        // The recorder on a new object serves as a channel's event target, the object its messages
        // are sent to.
        return (SnRecorder)new GameObject(name).AddComponent(typeof(SnRecorder));
    }

    [Fact]
    public void MarkerSoundReplaysItsClipWhileTheCanoeIsNearAndStopsWhenItLeaves()
    {
        GameObject canoe = new GameObject("PfCanoe");
        GameObject marker = new GameObject("Marker");
        marker.transform.position = new Vector3(0f, 0f, 10f);
        MarkerSound sound = (MarkerSound)marker.AddComponent(typeof(MarkerSound));
        sound._SoundClip = new AudioClip("SfxWaterfall", 2f);
        SnRecorder log = (SnRecorder)marker.AddComponent(typeof(SnRecorder));

        // the clip ends after its two seconds and the marker starts it again: the channel never stops
        PlayerLoop.RunFrames(64);
        // Only the first four entries are checked, because the marker keeps restarting the clip
        // and more entries follow during the 64 frames.
        Assert.Equal(new[] { "STARTED SfxWaterfall", "END SfxWaterfall", "OnSnEnd SfxWaterfall", "STARTED SfxWaterfall" }, log.mLog.GetRange(0, 4).ToArray());
        Assert.DoesNotContain("STOPPED SfxWaterfall", log.mLog);
        SnIChannel channel = SnChannel.FindChannel("", "Channel");
        Assert.True(channel.pIsPlaying);

        // the canoe has passed the marker
        canoe.transform.position = new Vector3(0f, 0f, -30f);
        // The canoe is now 40 units from the marker at z 10, and three frames are enough for the
        // marker to stop its channel.
        PlayerLoop.RunFrames(3);
        Assert.False(channel.pIsPlaying);
        Assert.Equal("OnSnStop", log.mLog[log.mLog.Count - 1]);
    }

    [Fact]
    public void PlayedClipReportsItsEndOnceItHasPlayedToItsHandlerAndMessageObject()
    {
        SnRecorder target = Listener("Level");
        List<string> handled = new List<string>();
        SnSettings settings = new SnSettings();
        settings._Pool = "VO_Pool";
        settings._EventTarget = target.gameObject;
        AudioClip clip = new AudioClip("DlgIntro", 3f);

        SnIChannel channel = SnChannel.Play(clip, settings, e => handled.Add(SnRecorder.Name(e.mType) + " " + e.mClip.name + " " + e.mPool), true);
        Assert.True(channel.pIsPlaying);
        // Nothing has reached the event object yet: messages arrive during later frames, not
        // inside Play.
        Assert.Empty(target.mLog);

        PlayerLoop.RunFrames(89);
        Assert.Equal(new[] { "STARTED DlgIntro VO_Pool" }, handled.ToArray());
        // The two frame counts bracket the end of the three-second clip: after 89 frames it is
        // still playing, and two frames more pass its end.
        PlayerLoop.RunFrames(2);
        Assert.Equal(new[] { "STARTED DlgIntro VO_Pool", "END DlgIntro VO_Pool", "STOPPED DlgIntro VO_Pool" }, handled.ToArray());
        // The event object gets both the general reports and the named messages, and OnSnEndQueue
        // comes after STOPPED.
        Assert.Equal(new[] { "STARTED DlgIntro", "END DlgIntro", "OnSnEnd DlgIntro", "STOPPED DlgIntro", "OnSnEndQueue DlgIntro" }, target.mLog.ToArray());
        Assert.False(channel.pIsPlaying);
        // The channel Play returned is the pool's VOChannel, and it can still be found by name
        // after it has stopped.
        Assert.Same(channel, SnChannel.FindChannel("VO_Pool", "VOChannel"));
    }

    [Fact]
    public void QueuedPoolPlaysInOrderAndABusyPoolTakesOnlyForcedOrHigherClips()
    {
        SnRecorder target = Listener("Level");
        AudioClip a = new AudioClip("A", 1f), b = new AudioClip("B", 1f), c = new AudioClip("C", 1f);

        SnChannel.Play(new[] { a, b, c }, "VO_Pool", 0, true, target.gameObject);
        PlayerLoop.RunFrames(100);
        // Only the general reports are kept, so the check covers the queue order: each clip ends
        // before the next starts, and STOPPED follows only the last.
        target.mLog.RemoveAll(s => s.StartsWith("On"));
        Assert.Equal(new[] { "STARTED A", "END A", "STARTED B", "END B", "STARTED C", "END C", "STOPPED C" }, target.mLog.ToArray());

        target.mLog.Clear();
        Assert.NotNull(SnChannel.Play(a, "VO_Pool", 5, false, target.gameObject));
        // B has the same priority 5 as A, which is still playing, so the busy pool refuses it.
        Assert.Null(SnChannel.Play(b, "VO_Pool", 5, false, target.gameObject));
        // This call passes true and is accepted; the log below shows it interrupting A.
        Assert.NotNull(SnChannel.Play(c, "VO_Pool", true, target.gameObject));
        PlayerLoop.RunFrames(32);
        Assert.Equal(new[] { "STARTED A", "INTERRUPTED A", "STARTED C", "END C", "STOPPED C" }, target.mLog.FindAll(s => !s.StartsWith("On")).ToArray());
    }

    [Fact]
    public void StoppingAPoolStopsItsChannelsAndReportsIt()
    {
        SnRecorder target = Listener("Level");
        SnIChannel music = SnChannel.Play(new AudioClip("Music", 60f), "Music_Pool", true, target.gameObject);
        music.pLoop = true;
        // an instrument as the music room holds it: its own channel in the pool, acquired and looping
        SnSettings settings = new SnSettings();
        settings._Pool = "Music_Pool";
        settings._Channel = "Instrument0";
        SnChannel instrument = SnChannel.AddChannel(settings);
        instrument.Acquire();
        instrument.pClip = new AudioClip("Drums", 8f);
        instrument.pLoop = true;
        instrument.Play();
        SnIChannel voice = SnChannel.Play(new AudioClip("Voice", 5f), "VO_Pool", true);
        voice.pLoop = true;

        PlayerLoop.RunFrames(3);
        Assert.True(music.pIsPlaying && instrument.pIsPlaying && voice.pIsPlaying);

        target.mLog.Clear();
        // The stop takes effect at once and also releases the acquired instrument (pInUse false),
        // while the VO_Pool voice keeps playing.
        SnChannel.StopPool("Music_Pool");
        Assert.False(music.pIsPlaying || instrument.pIsPlaying || instrument.pInUse);
        Assert.True(voice.pIsPlaying);
        PlayerLoop.RunFrame();
        // Only the music channel has the target as its event object, so only its stop is recorded,
        // and only after the frame.
        Assert.Equal(new[] { "STOPPED Music", "OnSnStop" }, target.mLog.ToArray());

        SnChannel.StopPool("");
        Assert.False(voice.pIsPlaying);
    }

    [Fact]
    public void GlobalVolumeReachesEveryChannelAndTheVoiceLowersTheOthers()
    {
        SnIChannel music = SnChannel.Play(new AudioClip("Music", 60f), "Music_Pool", true);
        music.pLoop = true;
        SnIChannel sfx = SnChannel.Play(new AudioClip("Splash", 1f), "SFX_Pool", true);
        sfx.pVolume = 0.5f;

        SnChannel.pGlobalVolume = 0.5f;
        Assert.Equal(0.5f, music.pAudioSource.volume, 3);
        // Volumes multiply: a channel volume of 0.5 under a global volume of 0.5 gives 0.25.
        Assert.Equal(0.25f, sfx.pAudioSource.volume, 3);

        SnChannel.SetGlobalVolumeReduction("VO_Pool", "VOChannel", 0.8f);
        SnIChannel voice = SnChannel.Play(new AudioClip("Voice", 5f), "VO_Pool", true);
        PlayerLoop.RunFrame();
        // The voice playing in VO_Pool reduces the other pools by the factor 0.8, so the music's
        // 0.5 becomes 0.4 while the voice itself stays at 0.5.
        Assert.Equal(0.4f, music.pAudioSource.volume, 3);
        Assert.Equal(0.5f, voice.pAudioSource.volume, 3);
        PlayerLoop.RunFrames(152);
        // After 152 more frames the five-second voice has ended and the music is back to 0.5.
        Assert.Equal(0.5f, music.pAudioSource.volume, 3);
    }
}
