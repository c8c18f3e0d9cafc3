using System;

/// <summary>
/// The search state mpPath keeps for every cell of its grid, in one array indexed z * width + x:
/// the costs F and G, the parent cell (PX, PZ) and Status, which holds the open or closed marker of
/// the search that last touched the cell. A struct, so the whole array is one block that a new
/// search reuses without clearing.
/// </summary>
public struct PathFinderNodeFast
{
    public Int32 F;
    public Int32 G;
    public UInt16 PX;
    public UInt16 PZ;
    public byte Status;
}
