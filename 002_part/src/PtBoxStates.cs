/// <summary>
/// Looks of a toy box in the pet toy game, as indices into UiPtMain._BoxTextures. A right answer
/// blinks texture 0, so FOUND comes first.
/// </summary>
public enum PtBoxStates
{
	FOUND = 0,
	HIDDEN,
	HINT,
	HOVER,
	ERROR,
	CLOSE
}
