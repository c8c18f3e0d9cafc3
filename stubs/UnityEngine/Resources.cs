// Stand-in for the engine: Resources, loading from data/Resources/ (text and binary files as TextAsset, images as a
// blank Texture2D, sounds as AudioClip, a .prefab file as an inactive GameObject template
// carrying the components its lines name, with the inspector values and child objects its lines set).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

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

        // a prefab stands as an inactive object, kept across levels like an asset. Each line of its file names a
        // script (or engine component) the object carries, or sets an inspector value of one as the prefab holds it:
        // "Script.field = value", the field found by a path through nested fields and array elements
        // ("UiGenericDB._ItemInfo[0]._Pos = 200 250"; an array grows to hold the index), or adds a child object by its
        // path below the object, its parent named before it: "child Legs/Root_J"
        private static GameObject Prefab(string file, string name)
        {
            GameObject go = new GameObject(name);
            go.active = false;
            go.mKeepOnLoad = true;
            go.mPrefab = true;
            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#", StringComparison.Ordinal)) continue;
                if (text.StartsWith("child ", StringComparison.Ordinal))
                {
                    string childPath = text.Substring(6).Trim();
                    int slash = childPath.LastIndexOf('/');
                    GameObject child = new GameObject(childPath.Substring(slash + 1));
                    child.active = false;
                    child.mPrefab = true;
                    child.transform.parent = slash < 0 ? go.transform : go.transform.Find(childPath.Substring(0, slash));
                    continue;
                }
                int equals = text.IndexOf('=');
                if (equals < 0)
                {
                    go.AddComponent(text);
                    continue;
                }
                string path = text.Substring(0, equals).Trim();
                int dot = path.IndexOf('.');
                SetField(go.GetComponent(path.Substring(0, dot)), path.Substring(dot + 1), text.Substring(equals + 1).Trim());
            }
            return go;
        }

        // sets the field at the path ("field", "field.inner", "field[2].inner") of the object to the value
        private static void SetField(object target, string path, string value)
        {
            int dot = path.IndexOf('.');
            string head = dot < 0 ? path : path.Substring(0, dot);
            string rest = dot < 0 ? null : path.Substring(dot + 1);
            int index = -1;
            int bracket = head.IndexOf('[');
            if (bracket >= 0)
            {
                index = int.Parse(head.Substring(bracket + 1, head.Length - bracket - 2));
                head = head.Substring(0, bracket);
            }
            FieldInfo field = target.GetType().GetField(head, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (index < 0)
            {
                field.SetValue(target, FieldValue(field.GetValue(target), field.FieldType, rest, value));
                return;
            }
            Array array = (Array)field.GetValue(target);
            Type element = field.FieldType.GetElementType();
            if (array == null || array.Length <= index)
            {
                Array grown = Array.CreateInstance(element, index + 1);
                if (array != null) Array.Copy(array, grown, array.Length);
                array = grown;
                field.SetValue(target, array);
            }
            array.SetValue(FieldValue(array.GetValue(index), element, rest, value), index);
        }

        // the value of a field of the type: the line's value at the end of the path, else the one it holds (made if
        // none, as the engine's serializer makes it) with the rest of the path set in it
        private static object FieldValue(object current, Type type, string rest, string value)
        {
            if (rest == null) return Parse(type, value);
            if (current == null)
            {
                current = Activator.CreateInstance(type);
                GameObject.InitSerializedFields(current, 0);
            }
            SetField(current, rest, value);
            return current;
        }

        // a value as a line writes it: text, a number, true or false, an enum's name, or the numbers of a Vector2,
        // Vector3, Rect or Color apart by spaces
        private static object Parse(Type type, string value)
        {
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type.IsPrimitive) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            float[] n = Array.ConvertAll(value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), s => float.Parse(s, CultureInfo.InvariantCulture));
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
            if (type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
            return new Color(n[0], n[1], n[2], n[3]);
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
