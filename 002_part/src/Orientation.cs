/// <summary>
/// The two possible orientations
/// </summary>

public enum Orientation{
	/// <summary>
	/// Horizontal is 0, the default orientation.
	/// </summary>
	Horizontal, Vertical
}
