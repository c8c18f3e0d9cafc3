/// <summary>
/// All the possible states the character may be in
/// </summary>
public enum Character_State {
	/// <summary>
	/// The default value is 0, so an unset state reads as unknown.
	/// </summary>
	unknown,
	idle,
	move,
	action,
	sleep,
	petting
}
