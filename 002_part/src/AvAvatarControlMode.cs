/// <summary>
/// The available control modes for the avatar
/// </summary>
public enum AvAvatarControlMode 
{
	/// <summary>
	/// KEYBOARD is 0 and becomes the default when the mode is left unset.
	/// </summary>
	KEYBOARD, 
	MOUSE, 
	BOTH,
	NONE
};
