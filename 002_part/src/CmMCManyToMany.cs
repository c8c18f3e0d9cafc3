using UnityEngine;

/// <summary>
/// Multiple choice content where a question can have several right answers and several
/// distracters: a list of questions (groups).
/// </summary>
public class CmMCManyToMany : CmContentBase
{
    public CmQuestionItem[] pGroupList;

    public CmMCManyToMany()
    {
        pContentType = CmContentBase.ContentTypes.MCManyToMany;
    }
}
