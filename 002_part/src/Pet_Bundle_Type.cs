/// <summary>
/// The different types of bundles available, corresponding to different room in the house.
/// Diner - _diner_idlesmile
/// Groom - _groom_
/// House - _house_stand
/// Navigation
/// </summary>
public enum Pet_Bundle_Type{
	/// <summary>
	/// Navigation is 0, the default bundle type.
	/// </summary>
	Navigation,
	House,
	Diner,
	Groom,
	Show
}
