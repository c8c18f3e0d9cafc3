// ReSharper disable InconsistentNaming

/// <summary>
/// The possible types of game (catching or fishing)
/// </summary>
public enum CatchGameType
{
	/// <summary>
	/// CATCHING is 0 and becomes the default game type.
	/// </summary>
	CATCHING,
	FISHING
}
