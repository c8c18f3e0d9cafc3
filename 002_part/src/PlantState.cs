/// <summary>
/// The possible states of the plant object
/// </summary>
public enum PlantState
{
	/// <summary>
	/// NONE is 0, the default plant state.
	/// </summary>
	NONE,
	GROW,
	BLOOM,
	IDLE
}
