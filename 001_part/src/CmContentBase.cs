using UnityEngine;

/// <summary>
/// Base of every content object the content manager (CmInterface) hands out: its kind and how far
/// the activity has taken it.
/// </summary>
public class CmContentBase
{
    /// <summary>
    /// The kinds of content, one for each content class.
    /// </summary>
    public enum ContentTypes
    {
        Basic,
        MCOneToOne,
        MCManyToMany,
        Sequence
    }

    /// <summary>
    /// RETRIEVED when handed out. An activity that only shows its content, without questions to
    /// answer, sets RESULTS_EXPOSED; EndRound then counts the content as exposed.
    /// </summary>
    public enum CmState
    {
        RETRIEVED,
        RESULTS_EXPOSED
    }

    public ContentTypes pContentType;
    public CmState pState = CmState.RETRIEVED;
}
