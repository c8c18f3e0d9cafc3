/// <summary>
/// Contract for an asynchronous load that reports through a UtAsyncEventHandler; UtIWWWAsync
/// extends it for WWW downloads and form posts.
/// </summary>
public interface UtIAsync
{
    /// <summary>
    /// Start the async load.
    /// </summary>
    /// <param name="inURL">The address of the resource to load.</param>
    /// <param name="inCallback">A function that is called when the asynchronous call finishes.</param>
    /// <param name="inSendProgressEvents">If true, will send PROGRESS events while loading.</param>
    void Load(string inURL, UtAsyncEventHandler inCallback, bool inSendProgressEvents);
}
