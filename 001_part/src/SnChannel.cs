using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sound channel: an AudioSource on its own object that plays one clip, or a queue of clips, and
/// reports what happens to the listeners of the clip (an SnEventHandler and a message object).
/// Channels belong to pools ("VO_Pool", "SFX_Pool", "Music_Pool" ...). Each pool has its own channel,
/// named after it ("VO_Pool" has "VOChannel"), which the static Play calls take; AddChannel adds
/// more, which a caller holds with Acquire and plays itself.
///
/// Reports, in order: STARTED when a clip starts, END when it has played out, and STOPPED when
/// the channel stops, after the last clip of its queue or at Stop, StopPool and StopAll; a clip
/// that another Play cuts off gets INTERRUPTED. A started clip is reported on the next frame, and
/// it ends when its AudioSource has stopped playing, at the earliest on the next frame. The
/// message object receives each report as OnSnEvent(SnEvent), and also as OnSnPlay (started),
/// OnSnEnd (played out), OnSnEndQueue (the channel played its queue out) or OnSnStop (stopped).
/// </summary>
public class SnChannel : MonoBehaviour, SnIChannel
{
    /// <summary>
    /// The pool of Play(clip) and of new SnSettings: sound effects.
    /// </summary>
    public const string DEFAULT_POOL = "SFX_Pool";

    private const string ROOT_NAME = "PfSnChannels";

    private class Report
    {
        public SnEvent mEvent;
        public string mMessage;
        public GameObject mTarget;
        public SnEventHandler mHandler;
        public int mFrame;
    }

    private static readonly List<SnChannel> mChannels = new List<SnChannel>();
    private static GameObject mRoot;
    private static float mGlobalVolume = 1.0f;
    private static string mReductionPool;
    private static string mReductionChannel;
    private static float mReduction = 1.0f;

    private string mPool = "";
    private AudioSource mAudioSource;
    private AudioClip mClip;
    private readonly List<AudioClip> mQueue = new List<AudioClip>();
    private readonly List<Report> mReports = new List<Report>();
    private GameObject mTarget;
    private SnEventHandler mHandler;
    private float mVolume = 1.0f;
    private int mPriority;
    private bool mPlaying;
    private bool mPaused;
    private bool mAcquired;
    private bool mReleaseOnStop = true;
    private int mStartFrame;
    private int mPlayCount;

    /// <summary>
    /// The volume of every channel, 0 to 1: each plays at its own volume times this one.
    /// </summary>
    public static float pGlobalVolume
    {
        get { return mGlobalVolume; }
        set
        {
            mGlobalVolume = Mathf.Clamp01(value);
            foreach (SnChannel channel in GetChannels())
            {
                channel.ApplyVolume();
            }
        }
    }

    public AudioClip pClip
    {
        get { return mClip; }
        set
        {
            mClip = value;
            mAudioSource.clip = value;
        }
    }

    public bool pIsPlaying
    {
        get { return mPlaying && !mPaused; }
    }

    public bool pInUse
    {
        get { return mPlaying || mPaused || mAcquired; }
    }

    /// <summary>
    /// A looping clip plays until the channel is stopped, and never reports END.
    /// </summary>
    public bool pLoop
    {
        get { return mAudioSource.loop; }
        set { mAudioSource.loop = value; }
    }

    /// <summary>
    /// The channel's own volume, before the global volume and the reduction.
    /// </summary>
    public float pVolume
    {
        get { return mVolume; }
        set
        {
            mVolume = value;
            ApplyVolume();
        }
    }

    public Transform pTransform
    {
        get { return transform; }
    }

    public AudioSource pAudioSource
    {
        get { return mAudioSource; }
    }

    public static SnIChannel Play(AudioClip inClip)
    {
        return Play(inClip, DEFAULT_POOL, 0, true, null);
    }

    public static SnIChannel Play(AudioClip inClip, string inPool, bool inForce)
    {
        return Play(inClip, inPool, 0, inForce, null);
    }

    public static SnIChannel Play(AudioClip inClip, string inPool, bool inForce, GameObject inMessageObject)
    {
        return Play(inClip, inPool, 0, inForce, inMessageObject);
    }

    public static SnIChannel Play(AudioClip inClip, string inPool, int inPriority, bool inForce)
    {
        return Play(inClip, inPool, inPriority, inForce, null);
    }

    /// <summary>
    /// Plays the clip on the pool's channel and returns the channel. A channel that is playing is
    /// taken when inForce is set or inPriority is above its clip's; otherwise nothing plays and the
    /// result is null. A null clip plays nothing.
    /// </summary>
    public static SnIChannel Play(AudioClip inClip, string inPool, int inPriority, bool inForce, GameObject inMessageObject)
    {
        return Play(new AudioClip[] { inClip }, inPool, inPriority, inForce, inMessageObject);
    }

    /// <summary>
    /// Plays the clips one after the other on the pool's channel: each reports STARTED and END, and
    /// the channel reports STOPPED after the last.
    /// </summary>
    public static SnIChannel Play(AudioClip[] inClips, string inPool, int inPriority, bool inForce, GameObject inMessageObject)
    {
        SnChannel channel = GetChannel(inPool, null, true);
        if (!channel.Begin(inClips, inPriority, inForce, inMessageObject, null))
        {
            return null;
        }
        channel.pVolume = 1.0f;
        channel.mAudioSource.pitch = 1.0f;
        channel.pLoop = false;
        return channel;
    }

    public static SnIChannel Play(AudioClip inClip, SnSettings inSettings, bool inForce)
    {
        return Play(inClip, inSettings, null, inForce);
    }

    /// <summary>
    /// Plays the clip as the settings say, on their pool and channel, with their priority, volume,
    /// pitch and looping; their _EventTarget is the message object and inHandler receives the
    /// reports too.
    /// </summary>
    public static SnIChannel Play(AudioClip inClip, SnSettings inSettings, SnEventHandler inHandler, bool inForce)
    {
        if (inSettings == null)
        {
            inSettings = new SnSettings();
        }
        SnChannel channel = GetChannel(inSettings._Pool, inSettings._Channel, true);
        if (!channel.Begin(new AudioClip[] { inClip }, inSettings._Priority, inForce, inSettings._EventTarget, inHandler))
        {
            return null;
        }
        channel.Apply(inSettings);
        return channel;
    }

    /// <summary>
    /// Adds the channel the settings name (settings._Channel in settings._Pool) with their volume,
    /// pitch, looping and message object, or returns it if the pool has it already.
    /// </summary>
    public static SnChannel AddChannel(SnSettings inSettings)
    {
        SnChannel channel = GetChannel(inSettings._Pool, inSettings._Channel, true);
        channel.Apply(inSettings);
        channel.mTarget = inSettings._EventTarget;
        channel.mPriority = inSettings._Priority;
        return channel;
    }

    /// <summary>
    /// The pool's channel of that name, or null. A pool's own channel is always there.
    /// </summary>
    public static SnIChannel FindChannel(string inPool, string inChannel)
    {
        return GetChannel(inPool, inChannel, inChannel == ChannelName(inPool));
    }

    /// <summary>
    /// Stops every channel of the pool; an empty pool name stops every channel.
    /// </summary>
    public static void StopPool(string inPool)
    {
        if (string.IsNullOrEmpty(inPool))
        {
            StopAll();
            return;
        }
        foreach (SnChannel channel in GetChannels())
        {
            if (channel.mPool == inPool)
            {
                channel.Stop();
            }
        }
    }

    public static void StopAll()
    {
        foreach (SnChannel channel in GetChannels())
        {
            channel.Stop();
        }
    }

    public static void PauseAll()
    {
        foreach (SnChannel channel in GetChannels())
        {
            channel.Pause();
        }
    }

    public static void ResumeAll()
    {
        foreach (SnChannel channel in GetChannels())
        {
            if (channel.mPaused)
            {
                channel.Play();
            }
        }
    }

    /// <summary>
    /// While the named channel plays, every other channel plays at inReduction times its volume,
    /// so the voice is heard over music and effects.
    /// </summary>
    public static void SetGlobalVolumeReduction(string inPool, string inChannel, float inReduction)
    {
        mReductionPool = inPool;
        mReductionChannel = inChannel;
        mReduction = inReduction;
        foreach (SnChannel channel in GetChannels())
        {
            channel.ApplyVolume();
        }
    }

    /// <summary>
    /// Holds the channel for its caller: the pool's Play calls don't take it, and it stays in use
    /// while silent, until it stops when its settings release it on stop.
    /// </summary>
    public void Acquire()
    {
        mAcquired = true;
    }

    /// <summary>
    /// Starts the channel's clip again with its listeners, or resumes it after Pause.
    /// </summary>
    public void Play()
    {
        if (mPaused)
        {
            mPaused = false;
            mStartFrame = Time.frameCount;
            mAudioSource.Play();
            return;
        }
        if (mClip == null)
        {
            return;
        }
        if (mPlaying)
        {
            AddReport(SnEventType.INTERRUPTED, mClip, null);
        }
        mQueue.Clear();
        StartClip(mClip);
    }

    public void Pause()
    {
        if (mPlaying && !mPaused)
        {
            mPaused = true;
            mAudioSource.Stop();
        }
    }

    public void Stop()
    {
        // between two clips of a queue (at the END report) the channel isn't playing, but stops
        if (!mPlaying && !mPaused && mQueue.Count == 0)
        {
            return;
        }
        AudioClip clip = mClip;
        mPlaying = false;
        mPaused = false;
        mQueue.Clear();
        mPlayCount++;
        mAudioSource.Stop();
        AddReport(SnEventType.STOPPED, clip, "OnSnStop");
        Stopped();
    }

    private void Update()
    {
        // reports made before this frame, in order
        List<Report> due = mReports.FindAll(r => r.mFrame < Time.frameCount);
        mReports.RemoveAll(r => r.mFrame < Time.frameCount);
        foreach (Report report in due)
        {
            Deliver(report);
        }

        if (mPlaying && !mPaused && Time.frameCount > mStartFrame && !mAudioSource.isPlaying && !mAudioSource.loop)
        {
            AudioClip clip = mClip;
            int playCount = mPlayCount;
            mPlaying = false;
            Deliver(NewReport(SnEventType.END, clip, "OnSnEnd"));
            // a listener may have started the channel again
            if (playCount == mPlayCount)
            {
                if (mQueue.Count > 0)
                {
                    AudioClip next = mQueue[0];
                    mQueue.RemoveAt(0);
                    StartClip(next);
                }
                else
                {
                    Deliver(NewReport(SnEventType.STOPPED, clip, "OnSnEndQueue"));
                    if (playCount == mPlayCount)
                    {
                        Stopped();
                    }
                }
            }
        }
        ApplyVolume();
    }

    private bool Begin(AudioClip[] inClips, int inPriority, bool inForce, GameObject inTarget, SnEventHandler inHandler)
    {
        List<AudioClip> clips = new List<AudioClip>();
        if (inClips != null)
        {
            foreach (AudioClip clip in inClips)
            {
                if (clip != null)
                {
                    clips.Add(clip);
                }
            }
        }
        if (clips.Count == 0)
        {
            return false;
        }
        if (mPlaying && !inForce && inPriority <= mPriority)
        {
            return false;
        }
        if (mPlaying || mPaused)
        {
            AddReport(SnEventType.INTERRUPTED, mClip, null);
        }
        mTarget = inTarget;
        mHandler = inHandler;
        mPriority = inPriority;
        mQueue.Clear();
        mQueue.AddRange(clips);
        mQueue.RemoveAt(0);
        StartClip(clips[0]);
        return true;
    }

    private void StartClip(AudioClip inClip)
    {
        pClip = inClip;
        mPlaying = true;
        mPaused = false;
        mStartFrame = Time.frameCount;
        mPlayCount++;
        ApplyVolume();
        mAudioSource.Play();
        AddReport(SnEventType.STARTED, inClip, "OnSnPlay");
    }

    private void Stopped()
    {
        if (mAcquired && mReleaseOnStop)
        {
            mAcquired = false;
        }
    }

    private void Apply(SnSettings inSettings)
    {
        pVolume = Mathf.Clamp(inSettings._Volume, inSettings._MinVolume, inSettings._MaxVolume);
        mAudioSource.pitch = inSettings._Pitch;
        pLoop = inSettings._Loop;
        mReleaseOnStop = inSettings._ReleaseOnStop;
    }

    private void ApplyVolume()
    {
        float volume = mVolume * mGlobalVolume;
        if (mReductionChannel != null && !(mPool == mReductionPool && name == mReductionChannel))
        {
            SnChannel reducer = GetChannel(mReductionPool, mReductionChannel, false);
            if (reducer != null && reducer.pIsPlaying)
            {
                volume *= mReduction;
            }
        }
        mAudioSource.volume = volume;
    }

    /// <summary>
    /// Queues a report to the channel's present listeners, for the next frame.
    /// </summary>
    private void AddReport(SnEventType inType, AudioClip inClip, string inMessage)
    {
        Report report = NewReport(inType, inClip, inMessage);
        report.mFrame = Time.frameCount;
        mReports.Add(report);
    }

    private Report NewReport(SnEventType inType, AudioClip inClip, string inMessage)
    {
        Report report = new Report();
        report.mEvent = new SnEvent(inType, inClip, mPool);
        report.mMessage = inMessage;
        report.mTarget = mTarget;
        report.mHandler = mHandler;
        return report;
    }

    private static void Deliver(Report inReport)
    {
        if (inReport.mHandler != null)
        {
            try
            {
                inReport.mHandler(inReport.mEvent);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        if (inReport.mTarget != null)
        {
            inReport.mTarget.SendMessage("OnSnEvent", inReport.mEvent, SendMessageOptions.DontRequireReceiver);
            if (inReport.mMessage != null && inReport.mTarget != null)
            {
                inReport.mTarget.SendMessage(inReport.mMessage, inReport.mEvent, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// A pool's own channel: "VO_Pool" has "VOChannel".
    /// </summary>
    private static string ChannelName(string inPool)
    {
        string pool = inPool ?? "";
        if (pool.EndsWith("_Pool"))
        {
            pool = pool.Substring(0, pool.Length - "_Pool".Length);
        }
        return pool + "Channel";
    }

    private static List<SnChannel> GetChannels()
    {
        mChannels.RemoveAll(c => c == null);
        return new List<SnChannel>(mChannels);
    }

    /// <summary>
    /// The named channel of the pool (its own channel when no name is given); made when missing
    /// and inCreate is set.
    /// </summary>
    private static SnChannel GetChannel(string inPool, string inChannel, bool inCreate)
    {
        string pool = inPool ?? "";
        string name = string.IsNullOrEmpty(inChannel) ? ChannelName(pool) : inChannel;
        foreach (SnChannel channel in GetChannels())
        {
            if (channel.mPool == pool && channel.name == name)
            {
                return channel;
            }
        }
        if (!inCreate)
        {
            return null;
        }
        if (mRoot == null)
        {
            mRoot = new GameObject(ROOT_NAME);
            DontDestroyOnLoad(mRoot);
        }
        GameObject obj = new GameObject(name);
        obj.transform.parent = mRoot.transform;
        AudioSource source = (AudioSource)obj.AddComponent(typeof(AudioSource));
        source.playOnAwake = false;
        SnChannel created = (SnChannel)obj.AddComponent(typeof(SnChannel));
        created.mPool = pool;
        created.mAudioSource = source;
        mChannels.Add(created);
        return created;
    }
}
