using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sequence to put in order: its prompt and its elements in the right order.
/// </summary>
public class CmSequence
{
    public CmPrompt pPrompt;
    public List<CmSeqItem> pSeq = new List<CmSeqItem>();
}
