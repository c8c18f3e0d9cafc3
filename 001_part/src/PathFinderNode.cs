using System;

/// <summary>
/// One step of a path that mpPath hands back: the cell it stands on (X, Z), the cell it came from
/// (PX, PZ) and the search costs it was reached with. F = G + H, where G is the cost walked from
/// the start and H the estimate left to the end. A struct, so mpPath fills one in place field by
/// field and copies it into its result list.
/// </summary>
public struct PathFinderNode
{
    public Int32 F;
    public Int32 G;
    public Int32 H;
    public UInt16 X;
    public UInt16 Z;
    public UInt16 PX;
    public UInt16 PZ;
}
