/// <summary>
/// UtTable Array Resource Entry describes a BLOB containing a retrieved UtTable Array.
/// </summary>
public struct UtTableArrayResEntry
{
    /// <summary>
    /// Bit flags for mFlags; NONE is the empty mask, so test bits with a mask, not with equality.
    /// </summary>
    public const uint FLAG_TABLE_ARRAY_NONE = 0;
    public const uint FLAG_TABLE_ARRAY_DEFAULT = 1;

    public uint mFlags;
    public uint mType;
    public uint mLength;
    public uint mElementCount;
}
