// Stand-in for the engine: where the game's files (data/) and the console's storage (save/) lie on this machine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Folders
    {
        private static string sData;
        private static string sSave;

        /// <summary>The data folder: WII_DATA if set, else the first `data` folder of the working folder or its ancestors.</summary>
        public static string Data
        {
            get
            {
                if (sData == null)
                {
                    string env = Environment.GetEnvironmentVariable("WII_DATA");
                    if (!string.IsNullOrEmpty(env)) sData = Path.GetFullPath(env);
                    else
                    {
                        for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                        {
                            string candidate = Path.Combine(d.FullName, "data");
                            if (Directory.Exists(candidate))
                            {
                                sData = candidate;
                                break;
                            }
                        }
                        if (sData == null) sData = Path.GetFullPath("data");
                    }
                }
                return sData;
            }
            set { sData = value; }
        }

        /// <summary>The console's storage: WII_SAVE if set, else save/ under the working folder.</summary>
        public static string Save
        {
            get
            {
                if (sSave == null)
                {
                    string env = Environment.GetEnvironmentVariable("WII_SAVE");
                    sSave = Path.GetFullPath(string.IsNullOrEmpty(env) ? "save" : env);
                }
                Directory.CreateDirectory(sSave);
                return sSave;
            }
            set { sSave = value; }
        }

        /// <summary>A path relative to the data folder, with the engine's slashes.</summary>
        public static string InData(string relative)
        {
            return Path.Combine(Data, relative.Replace('\\', '/').TrimStart('/'));
        }
    }
}
