/// <summary>
/// States an item can be put in with UiItem.SetState; a selected item is drawn with its interface's
/// highlight.
/// </summary>
public enum UiItemState
{
    STATE_NORMAL,
    STATE_SELECTED
}
