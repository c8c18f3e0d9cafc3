using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One element of a sequence: its texts, voice clips by mode, and how its slot is shown.
/// </summary>
public class CmSeqItem
{
    /// <summary>
    /// DISPLAYED: shown in its slot from the start, fixed. PICKUP: left out of its slot, for the
    /// player to place. LABELED: a slot to fill that shows its item's text as a hint.
    /// </summary>
    public enum slotType
    {
        DISPLAYED,
        PICKUP,
        LABELED
    }

    public slotType pDisplayType;
    public CmRK pRK;
    public CmStringList pText = new CmStringList();
    public Dictionary<string, CmStringList> pVo = new Dictionary<string, CmStringList>();
}
