/// <summary>
/// UtIAsync Event Handler.
/// </summary>
/// <param name="inEvent">The async event.</param>
/// <param name="inAsyncInterface">The request that sent it.</param>
public delegate void UtAsyncEventHandler(UtAsyncEvent inEvent, UtIAsync inAsyncInterface);
