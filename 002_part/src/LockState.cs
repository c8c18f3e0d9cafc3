/// <summary>
/// Lock value of a row of a bundle master table: a row whose value is above UNLOCKED is locked
/// and stays out of the menus while the loader's locks are in force.
/// </summary>
public enum LockState
{
	UNLOCKED = 0,
	LOCKED
}
