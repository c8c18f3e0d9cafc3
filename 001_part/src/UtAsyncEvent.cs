/// <summary>
/// What an asynchronous request (UtIAsync, UtIWWWAsync) reports to its handler.
/// </summary>
public enum UtAsyncEvent
{
    NONE = 0,
    /// <summary>
    /// Sent each frame while the request runs, when progress events were asked for.
    /// </summary>
    PROGRESS,
    /// <summary>
    /// The request finished and its data can be read.
    /// </summary>
    COMPLETE,
    /// <summary>
    /// The request failed (after its retries); pError tells why.
    /// </summary>
    ERROR,
}
