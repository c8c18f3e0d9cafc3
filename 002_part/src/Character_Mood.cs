/// <summary>
/// Each mood is a distinct power of two, so happy|hungry gives 9.
/// </summary>
public enum Character_Mood {
	happy	= 1,
	sad		= 2,
	angry	= 4,
	hungry	= 8,
	full	= 16
}
