/// <summary>
/// The kind of a UiItem, as UiItem.GetType() reports it. Button and BUTTON are the same kind under
/// the two spellings the screens use.
/// </summary>
public enum UiItemType
{
    ITEM,
    BUTTON,
    TOGGLEBUTTON,
    TEXT,
    ANIM2D,
    MOVIE,
    ITEM3D,
    Button = BUTTON
}
