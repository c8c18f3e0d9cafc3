// Stand-in for the engine: AssetBundle. A bundle is a folder of data/ whose files (and those of its subfolders) are
// its assets, each made by Resources.LoadFile and named after its file without the extension; a file in place of a
// folder is a bundle holding that file alone. The main asset is the one named like the bundle, else the first by name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly string mPath;
        // assets made so far, by file; a file that makes no asset maps to null
        private readonly Dictionary<string, Object> mAssets = new Dictionary<string, Object>();
        private bool mUnloaded;

        internal AssetBundle(string path)
        {
            mPath = path;
            name = Path.GetFileNameWithoutExtension(path.TrimEnd('/', '\\'));
        }

        // the bundle's files in name order
        private string[] Files()
        {
            string[] files;
            if (Directory.Exists(mPath)) files = Directory.GetFiles(mPath, "*", SearchOption.AllDirectories);
            else if (File.Exists(mPath)) files = new[] { mPath };
            else files = new string[0];
            List<string> kept = new List<string>();
            foreach (string f in files)
            {
                if (!Path.GetFileName(f).StartsWith(".", StringComparison.Ordinal)) kept.Add(f);
            }
            kept.Sort(StringComparer.Ordinal);
            return kept.ToArray();
        }

        private Object Asset(string file)
        {
            Object asset;
            if (!mAssets.TryGetValue(file, out asset) || (!ReferenceEquals(asset, null) && asset.mDestroyed))
            {
                asset = Resources.LoadFile(file, typeof(Object));
                mAssets[file] = asset;
            }
            return asset;
        }

        // an asset is asked for by its file name without or with the extension, or by its path in the bundle
        private bool Matches(string file, string assetName)
        {
            string n = assetName.Replace('\\', '/');
            if (string.Equals(Path.GetFileNameWithoutExtension(file), n, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(Path.GetFileName(file), n, StringComparison.OrdinalIgnoreCase)) return true;
            if (file.Length > mPath.Length && file.StartsWith(mPath, StringComparison.Ordinal))
            {
                string rel = file.Substring(mPath.Length).Replace('\\', '/').TrimStart('/');
                string relNoExt = Path.ChangeExtension(rel, null);
                return string.Equals(rel, n, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(relNoExt, n, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        public Object mainAsset
        {
            get
            {
                if (mUnloaded) return null;
                Object first = null;
                foreach (string file in Files())
                {
                    Object a = Asset(file);
                    if (a == null) continue;
                    if (string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)) return a;
                    if (first == null) first = a;
                }
                return first;
            }
        }

        public Object Load(string name)
        {
            return Load(name, typeof(Object));
        }

        /// <summary>The first asset of that name that is of the type (a prefab asked for as a component type gives
        /// that component of it); null if none (or once unloaded).</summary>
        public Object Load(string name, Type type)
        {
            if (mUnloaded || name == null) return null;
            if (type == null) type = typeof(Object);
            foreach (string file in Files())
            {
                if (!Matches(file, name)) continue;
                Object a = Asset(file);
                if (a != null && type.IsInstanceOfType(a)) return a;
                GameObject prefab = a as GameObject;
                if (prefab != null && typeof(Component).IsAssignableFrom(type) && prefab.GetComponent(type) != null) return prefab.GetComponent(type);
            }
            return null;
        }

        public Object[] LoadAll()
        {
            return LoadAll(typeof(Object));
        }

        public Object[] LoadAll(Type type)
        {
            List<Object> all = new List<Object>();
            if (mUnloaded) return all.ToArray();
            if (type == null) type = typeof(Object);
            foreach (string file in Files())
            {
                Object a = Asset(file);
                if (a != null && type.IsInstanceOfType(a)) all.Add(a);
            }
            return all.ToArray();
        }

        /// <summary>After Unload the bundle loads nothing more; with true the assets it made are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            mUnloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object a in mAssets.Values)
                {
                    if (a != null) DestroyImmediate(a);
                }
            }
            mAssets.Clear();
        }
    }
}
