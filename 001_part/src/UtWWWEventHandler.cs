/// <summary>
/// UtWWWAsync Event Handler.
/// </summary>
/// <param name="inEvent">The WWW event.</param>
/// <param name="inWWWInterface">The WWW interface.</param>
public delegate void UtWWWEventHandler(UtAsyncEvent inEvent, UtIWWWAsync inWWWInterface);
