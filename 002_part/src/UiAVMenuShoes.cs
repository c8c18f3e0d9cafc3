/// <summary>
/// Part menu for the Feet part; the base class does the rest.
/// </summary>
public class UiAVMenuShoes : UiAVPartMenu
{
    public UiAVMenuShoes() { }
    public override string GetPartType() { return "Feet"; }
}
