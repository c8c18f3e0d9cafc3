// Stand-in for the engine: WiiDVDFile, the disc's asset bundle reads. A disc path such as "/unity/Data/Town.unity3d"
// is a folder (or file) of data/, read as an AssetBundle; the index the disc table gives it is not needed to find it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class WiiDVDFile
    {
        // bundles loaded and not unloaded, by disc path
        private static readonly Dictionary<string, AssetBundle> sLoaded = new Dictionary<string, AssetBundle>();

        /// <summary>The bundle at the disc path; null, with an error line, when data/ does not hold it.</summary>
        public static AssetBundle LoadAssetBundle(string path, ushort index)
        {
            AssetBundle bundle;
            if (sLoaded.TryGetValue(path, out bundle)) return bundle;
            string full = Folders.InData(path);
            if (!System.IO.File.Exists(full) && !System.IO.Directory.Exists(full))
            {
                Debug.LogError("WiiDVDFile: no bundle " + path + " (index " + index + ") in " + Folders.Data);
                return null;
            }
            bundle = new AssetBundle(full);
            sLoaded[path] = bundle;
            return bundle;
        }

        /// <summary>Unloads the bundle loaded from the disc path; its assets stay.</summary>
        public static void UnloadAssetBundle(string path, int index)
        {
            AssetBundle bundle;
            if (sLoaded.TryGetValue(path, out bundle))
            {
                sLoaded.Remove(path);
                bundle.Unload(false);
            }
        }
    }
}
