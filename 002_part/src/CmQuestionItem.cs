using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One question of many-to-many content: its prompt, what its display area shows (null unless
/// asked for with "UseDisplay"), and its answers, the right ones first, then the distracters.
/// </summary>
public class CmQuestionItem
{
    public CmPrompt pPrompt;
    public CmAnswerItem pDisplayArea;
    public List<CmAnswerItem> pAnswerList = new List<CmAnswerItem>();
}
