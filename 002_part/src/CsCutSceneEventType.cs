/// <summary>
/// START
/// ACTOR_END
/// END
/// </summary>
public enum CsCutSceneEventType
{
	/// <summary>
	/// START is 0, so an unset event type reads as START.
	/// </summary>
	START,
	ACTOR_END,
	END
}
