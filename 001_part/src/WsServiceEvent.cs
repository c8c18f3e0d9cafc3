/// <summary>
/// Web service event types.
/// </summary>
public enum WsServiceEvent
{
    /// <summary>
    /// NONE is zero, so an unset event reads as NONE.
    /// </summary>
    NONE = 0,
    PROGRESS,
    COMPLETE,
    ERROR,
}

/// <summary>
/// Event that is called when a service is finished. Any data returned is stored in the inObject.
/// </summary>
/// <param name="inType">The service type that created this event.</param>
/// <param name="inEvent">The service event.</param>
/// <param name="inProgress">The download/upload progress of the event.</param>
/// <param name="inObject">The data object that was returned by the service, or null if none.</param>
/// <param name="inUserData">The user data passed in the service request.</param>
public delegate void WsServiceEventHandler(WsServiceType inType, WsServiceEvent inEvent, float inProgress, object inObject, object inUserData);
