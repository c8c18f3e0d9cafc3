// Stand-in for the engine: PlayerPrefs, kept in a file of the console's storage so values survive a restart.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static Dictionary<string, string> sValues;
        private static string sLoadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Folders.Save, "playerprefs.txt"); }
        }

        // one "key=value" per line; a value is "i:", "f:" or "s:" followed by the text, with \n and \\ escaped
        private static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (sValues == null || sLoadedFrom != path)
                {
                    sValues = new Dictionary<string, string>();
                    sLoadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0) sValues[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
                        }
                    }
                }
                return sValues;
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\e");
        }

        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    b.Append(c == 'n' ? '\n' : c == 'e' ? '=' : c);
                }
                else b.Append(s[i]);
            }
            return b.ToString();
        }

        public static void Save()
        {
            StringBuilder b = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                b.Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, b.ToString(), Encoding.UTF8);
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            // Writes the whole file on every change, so each SetInt, SetFloat, SetString,
            // DeleteKey or DeleteAll reaches disk at once; Unity keeps changes in memory and
            // writes them on Save or when the application quits.
            Save();
        }

        private static string Get(string key, string kind)
        {
            string v;
            if (Values.TryGetValue(key, out v) && v.StartsWith(kind)) return v.Substring(2);
            return null;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "i:");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, "f:");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            string v = Get(key, "s:");
            return v ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
