/// <summary>
/// What a sound channel reports to its listeners (SnEvent.mType). The levels name the same report
/// in several ways, so each report has one value and its other names are aliases of it. The values
/// are fixed: SubGrid.SndCallback reads them as numbers (3 and 4 end a clip).
/// </summary>
public enum SnEventType : uint
{
    /// <summary>
    /// No report; the default.
    /// </summary>
    kNone = 0,

    /// <summary>
    /// A clip has started on its channel (each clip of a queue in turn).
    /// </summary>
    STARTED = 1,
    ENTER = STARTED,

    /// <summary>
    /// A clip was cut off: another clip took its channel before it ended. EngagementMgr reads it as
    /// the stop of an NPC's line (CHANNEL_ACTION_STOP), apart from a line that played out
    /// (CHANNEL_ACTION_COMPLETE).
    /// </summary>
    INTERRUPTED = 2,
    INTERRUPT = INTERRUPTED,
    CHAN_INTERRUPT = INTERRUPTED,
    ABORTED = INTERRUPTED,
    CHANNEL_ACTION_STOP = INTERRUPTED,

    /// <summary>
    /// A clip has played to its end (each clip of a queue in turn).
    /// </summary>
    END = 3,
    Ended = END,
    EXIT = END,

    /// <summary>
    /// The channel has stopped: its clip, or the last clip of its queue, has played out, or it was
    /// stopped (Stop, StopPool, StopAll). A channel that a listener starts again from the END
    /// report doesn't stop and sends none.
    /// </summary>
    STOPPED = 4,
    STOP = STOPPED,
    Stopped = STOPPED,
    MANUALLY_STOPPED = STOPPED,
    CHAN_STOP = STOPPED,
    PlaybackStopped = STOPPED,
    COMPLETE = STOPPED,
    Completed = STOPPED,
    FINISHED = STOPPED,
    kFinished = STOPPED,
    PlaybackComplete = STOPPED,
    CHANNEL_ACTION_COMPLETE = STOPPED,

    /// <summary>
    /// A looping clip has wrapped around.
    /// </summary>
    PlaybackLooped = 5,

    /// <summary>
    /// A volume fade has reached its end.
    /// </summary>
    FADE_COMPLETE = 6,

    /// <summary>
    /// The channel was muted.
    /// </summary>
    MUTED = 7,

    /// <summary>
    /// A clip ran past the time allowed for it.
    /// </summary>
    TIMEOUT = 8,

    /// <summary>
    /// The clip's data was dropped.
    /// </summary>
    kUnloaded = 9
}
