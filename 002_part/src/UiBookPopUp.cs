/// <summary>
/// A UiPopup that only adds one public sound field, _BadgeBoardAppearSnd.
/// </summary>
public class UiBookPopUp : UiPopup
{
    public SnSound _BadgeBoardAppearSnd;
}
