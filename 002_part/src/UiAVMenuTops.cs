/// <summary>
/// Part menu for the Top part; the base class does the rest.
/// </summary>
public class UiAVMenuTops : UiAVPartMenu
{
	public UiAVMenuTops() { }
    public override string GetPartType() { return "Top"; }
}
