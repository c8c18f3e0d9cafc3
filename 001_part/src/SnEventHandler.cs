/// <summary>
/// A listener of a sound channel's reports, given to SnChannel.Play beside or instead of a message
/// object.
/// </summary>
public delegate void SnEventHandler(SnEvent inEvent);
