using UnityEngine;

/// <summary>
/// Sequence content: a list of sequences.
/// </summary>
public class CmSeqContent : CmContentBase
{
    public CmSequence[] pSeqList;

    public CmSeqContent()
    {
        pContentType = CmContentBase.ContentTypes.Sequence;
    }
}
