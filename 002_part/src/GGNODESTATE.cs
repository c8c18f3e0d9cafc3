/// <summary>
/// Important states for a game node
/// </summary>
public enum GGNODESTATE
{
	/// <summary>
	/// eOff is 0, so a new node starts off.
	/// </summary>
	eOff,
	eClear,
	eStart,
	eStartNext,
	eFinish,
	eFinishNext,
	eCorrect,
	eIncorrect,
	eGridOff,
}
