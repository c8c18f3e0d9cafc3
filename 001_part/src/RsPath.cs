/// <summary>
/// The paths resources are found under for the current level. RsResourceManager uninitializes them
/// on each level change, so the next level starts from its own. On this platform URLs are used as
/// they are given (RsResourceManager.ParseURL passes them through), so no path is kept between
/// levels and there is nothing to forget.
/// </summary>
public static class RsPath
{
    public static void Uninitialize()
    {
    }
}
