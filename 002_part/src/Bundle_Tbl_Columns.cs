/// <summary>
/// Columns of a bundle master table row (TbPetKits' tnPetUnlocks): the section name, the level
/// table it names and the row's lock value.
/// </summary>
public enum Bundle_Tbl_Columns
{
	NAME = 0,
	TABLE,
	LOCK
}
