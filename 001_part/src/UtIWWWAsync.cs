using UnityEngine;

/// <summary>
/// Contract for a WWW download or form post that reports through a UtWWWEventHandler, with the
/// request kept in pWWW for the callback to read.
/// </summary>
public interface UtIWWWAsync : UtIAsync
{
    /// <summary>
    /// Get the WWW object.
    /// </summary>
    WWW pWWW { get; }

    /// <summary>
    /// Start the async download.
    /// </summary>
    /// <param name="inURL">A string containing the address of a server-side resource that will be downloaded.</param>
    /// <param name="inCallback">A function that is called when the asynchronous call finishes.</param>
    /// <param name="inSendProgressEvents">If true, will send multiple events while executing the WWW download.</param>
    void Download(string inURL, UtWWWEventHandler inCallback, bool inSendProgressEvents);

    /// <summary>
    /// Sends data to a web page that processes forms as an asynchronous call.
    /// </summary>
    /// <param name="inURL">A string containing the address of a server-side resource that will be downloaded.</param>
    /// <param name="inForm">An instance of an WWWForm that contains the data that are to be posted to url.</param>
    /// <param name="inCallback">A function that is called when the asynchronous call finishes.</param>
    /// <param name="inSendProgressEvents">If true, will send multiple events while executing the WWW download.</param>
    void PostForm(string inURL, WWWForm inForm, UtWWWEventHandler inCallback, bool inSendProgressEvents);
}
