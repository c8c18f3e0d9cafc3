/// <summary>
/// What a resource load reports to its RsResourceEventHandler. NONE is also what
/// RsResourceManager.GetCurrentLoadEvent answers for a URL it has never been asked to load.
/// </summary>
public enum RsResourceLoadEvent
{
    NONE = 0,
    /// <summary>
    /// The load was started; START is the same event under its short name.
    /// </summary>
    STARTED,
    START = STARTED,
    PROGRESS,
    COMPLETE,
    ERROR,
}
