/// <summary>
/// The kind of a resource, which decides where RsResourceManager reads it from (ASSET_BUNDLE from
/// the disc's bundle table, the rest from Resources) and what WiiResource.GetValue hands back.
/// </summary>
public enum RsResourceType
{
    /// <summary>
    /// Unknown extension: the raw object, or the bytes of a text asset.
    /// </summary>
    NONE = 0,
    ASSET_BUNDLE,
    /// <summary>
    /// The bytes of the text asset.
    /// </summary>
    XML,
    IMAGE,
    /// <summary>
    /// The text of the text asset.
    /// </summary>
    TEXT_ASSET,
    AUDIO,
    NONSTREAMING_AUDIO,
    MOVIE,
    /// <summary>
    /// A data file shipped with a level (task data): read like NONE, so a text asset gives its bytes.
    /// </summary>
    BUNDLE,
}
