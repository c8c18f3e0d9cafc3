using UnityEngine;

/// <summary>
/// A one-to-one pair: the prompt, the content to match and its answer, both halves with the same
/// pair ID.
/// </summary>
public class CmPair
{
    public CmPrompt pPrompt;
    public CmPairItem pMatchContent;
    public CmPairItem pAnswer;
}
