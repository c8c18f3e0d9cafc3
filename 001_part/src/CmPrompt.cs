using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The question put to the player: its voice clips by mode ("Host"), in playing order.
/// </summary>
public class CmPrompt
{
    public Dictionary<string, CmStringList> pAudio = new Dictionary<string, CmStringList>();
}
