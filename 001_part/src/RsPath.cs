using System.Collections.Generic;

/// <summary>
/// Paths resolved for the current level. RsResourceManager uninitializes them on each level
/// change, so the next level resolves its own.
/// </summary>
public static class RsPath
{
    private static Dictionary<string, string> mResolvedPaths = new Dictionary<string, string>();

    /// <summary>
    /// Forgets every path resolved so far.
    /// </summary>
    public static void Uninitialize()
    {
        mResolvedPaths.Clear();
    }
}
