using UnityEngine;

/// <summary>
/// Multiple choice content where each item has exactly one match: a list of pairs.
/// </summary>
public class CmMCOneToOne : CmContentBase
{
    public CmPair[] pPairList;

    public CmMCOneToOne()
    {
        pContentType = CmContentBase.ContentTypes.MCOneToOne;
    }
}
