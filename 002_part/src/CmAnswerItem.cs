using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An answer offered for a question (or a question's display area): its image by layout, its
/// texts, its voice clips by mode, whether it is right for the question, and the question's key.
/// </summary>
public class CmAnswerItem
{
    public string pID;
    public bool pbCorrect;
    public CmRK pRK;
    public Dictionary<string, string> pImage = new Dictionary<string, string>();
    public CmStringList pText = new CmStringList();
    public Dictionary<string, CmStringList> pVo = new Dictionary<string, CmStringList>();
}
