/// <summary>
/// Adds only an empty constructor; all behaviour comes from UiXsDB.
/// </summary>
public class UiXsIncompleteDB : UiXsDB
{
	public UiXsIncompleteDB() {}
}
