/// <summary>
/// The possible states of a round
/// </summary>
public enum RoundStatus
{
	/// <summary>
	/// EMPTY is 0, so a new round reads as empty.
	/// </summary>
	EMPTY,
	PROGRESS,
	FINISHED
}
