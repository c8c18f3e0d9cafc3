using UnityEngine;

/// <summary>
/// The possible states of a gate
/// </summary>
internal enum GateState
{
	/// <summary>
	/// CLOSED is 0, so a new gate defaults to closed.
	/// </summary>
	CLOSED,
	CLOSING,
	OPENING,
	OPEN
}
