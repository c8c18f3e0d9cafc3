/// <summary>
/// ON
/// OFF
/// PAUSE
/// RESUME
/// </summary>
public enum CsCutSceneAction
{
	/// <summary>
	/// ON is 0, so an unset action defaults to ON.
	/// </summary>
	ON,
	OFF,
	PAUSE,
	RESUME
}
