using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One half of a one-to-one pair: its image by layout ("85x85"), its voice clips by mode ("Host"),
/// and the pair ID it shares with its other half.
/// </summary>
public class CmPairItem
{
    public int pPairID;
    public CmRK pRK;
    public Dictionary<string, string> pImage = new Dictionary<string, string>();
    public Dictionary<string, CmStringList> pVo = new Dictionary<string, CmStringList>();
}
