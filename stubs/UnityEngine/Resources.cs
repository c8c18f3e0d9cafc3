// Stand-in for the engine: Resources, loading from data/Resources/ (text and binary files as TextAsset, images as a
// blank Texture2D, sounds as AudioClip, a .prefab file as an inactive GameObject template
// carrying the components its lines name).
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly string[] sTextExt = { ".txt", ".xml", ".bytes", ".bin", ".csv", ".json", "" };
        private static readonly string[] sImageExt = { ".png", ".jpg", ".tga", ".psd" };
        private static readonly string[] sSoundExt = { ".wav", ".ogg", ".aif", ".mp3" };
        internal static readonly System.Collections.Generic.Dictionary<string, Object> sLoaded = new System.Collections.Generic.Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            string basePath = Path.Combine(Folders.InData("Resources"), path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(basePath);
            if (!Directory.Exists(dir)) return null;
            foreach (string candidate in Directory.GetFiles(dir, Path.GetFileName(basePath) + "*"))
            {
                if (Path.GetFileNameWithoutExtension(candidate) == Path.GetFileName(basePath) || Path.GetFileName(candidate) == Path.GetFileName(basePath))
                {
                    // the engine gives the same asset each time it is loaded (until it is destroyed)
                    Object asset;
                    if (sLoaded.TryGetValue(candidate, out asset) && asset != null && type.IsInstanceOfType(asset)) return asset;
                    asset = LoadFile(candidate, type);
                    if (asset != null)
                    {
                        sLoaded[candidate] = asset;
                        return asset;
                    }
                }
            }
            return null;
        }

        /// <summary>Makes the engine object that a file of data/ stands for, if it fits the type asked.</summary>
        public static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (ext == ".prefab")
            {
                asset = Prefab(file, name);
            }
            else if (Array.IndexOf(sImageExt, ext) >= 0)
            {
                asset = new Texture2D(4, 4);
            }
            else if (Array.IndexOf(sSoundExt, ext) >= 0)
            {
                asset = new AudioClip();
            }
            else if (Array.IndexOf(sTextExt, ext) >= 0)
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else
            {
                return null;
            }
            asset.name = name;
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        // a prefab stands as an inactive object, kept across levels like an asset; each line of its file names a
        // script (or engine component) the object carries, as the prefab held it
        private static GameObject Prefab(string file, string name)
        {
            GameObject go = new GameObject(name);
            go.active = false;
            go.mKeepOnLoad = true;
            go.mPrefab = true;
            foreach (string line in File.ReadAllLines(file))
            {
                string component = line.Trim();
                if (component.Length > 0 && !component.StartsWith("#", StringComparison.Ordinal)) go.AddComponent(component);
            }
            return go;
        }

        public static void UnloadAsset(Object asset)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] mBytes;

        public TextAsset()
        {
            mBytes = new byte[0];
        }

        public TextAsset(byte[] bytes)
        {
            mBytes = bytes;
        }

        public TextAsset(string text)
        {
            mBytes = System.Text.Encoding.UTF8.GetBytes(text);
        }

        public byte[] bytes
        {
            get { return mBytes; }
        }

        public string text
        {
            get
            {
                int start = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(mBytes, start, mBytes.Length - start);
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }
    }
}
