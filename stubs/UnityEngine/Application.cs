// Stand-in for the engine: Application, with level loading (levels are empty: scenes are not written) and the
// Wii build's bundle buffer and loading screen calls, which keep what they are given.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Application
    {
        public enum eLoadingType
        {
            NoLoadingScreen = 0,
            NormalLoadingAndBlank = 1,
            NormalLoading = 2
        }

        private static string sLoadedLevelName = "";
        private static int sLoadedLevel;
        private static string sPendingLevel;
        private static bool sPendingAdditive;

        /// <summary>Bundle buffers defined by DefineBundleBuffer, in order.</summary>
        public static readonly List<string[]> BundleBuffers = new List<string[]>();
        /// <summary>Levels whose assets or bundles were unloaded, in order.</summary>
        public static readonly List<string> UnloadedLevels = new List<string>();
        /// <summary>Levels loaded so far, in order.</summary>
        public static readonly List<string> LoadedLevels = new List<string>();
        public static eLoadingType LoadingScreen = eLoadingType.NoLoadingScreen;
        public static readonly List<string> Executed = new List<string>();

        public static bool isEditor
        {
            // Always false in this stub, unlike Unity, which is true inside the editor.
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            // Always WiiPlayer here, unlike Unity, which reports the platform actually running.
            get { return RuntimePlatform.WiiPlayer; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string loadedLevelName
        {
            get { return sLoadedLevelName; }
        }

        public static int loadedLevel
        {
            get { return sLoadedLevel; }
        }

        public static bool isLoadingLevel
        {
            get { return sPendingLevel != null; }
        }

        public static string dataPath
        {
            get { return Folders.Data; }
        }

        public static void LoadLevel(string name)
        {
            Load(name, false);
        }

        public static void LoadLevel(int index)
        {
            // Loads the level named Level plus the index, unlike Unity, which loads the scene at
            // that build index.
            Load("Level" + index, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Load(name, true);
        }

        // The engine loads a level at the end of the frame it was asked in.
        private static void Load(string name, bool additive)
        {
            Debug.Log("LoadLevel" + (additive ? "Additive " : " ") + name);
            sPendingLevel = name;
            sPendingAdditive = additive;
            if (!PlayerLoop.InFrame) FinishLevelLoad();
        }

        internal static void FinishLevelLoad()
        {
            if (sPendingLevel == null) return;
            string name = sPendingLevel;
            bool additive = sPendingAdditive;
            sPendingLevel = null;
            if (!additive)
            {
                foreach (GameObject go in GameObject.sAll.ToArray())
                {
                    if (go.transform.parent == null && !go.mKeepOnLoad) PlayerLoop.DestroyNow(go);
                }
                sLoadedLevelName = name;
                // Counts loads, additive ones included, so after two earlier loads this gives 3,
                // unlike Unity, where loadedLevel is the scene's build index.
                sLoadedLevel = LoadedLevels.Count + 1;
                Time.LevelLoaded();
            }
            LoadedLevels.Add(name);
            foreach (MonoBehaviour mb in PlayerLoop.Behaviours())
            {
                if (mb.IsLive) mb.CallMessage("OnLevelWasLoaded", sLoadedLevel, true);
            }
        }

        public static void Quit()
        {
            // Only logs in this stub, unlike Unity, which closes the player.
            Debug.Log("Application.Quit");
        }

        public static void DefineBundleBuffer(string[] levels)
        {
            BundleBuffers.Add(levels);
        }

        public static void UnloadBundles(string level)
        {
            UnloadedLevels.Add(level);
        }

        public static void UnloadLevelAssets(string level, bool unloadBundles)
        {
            UnloadedLevels.Add(level);
        }

        public static void EnableLoadingScreen(eLoadingType type)
        {
            LoadingScreen = type;
        }

        public static void Execute(string command)
        {
            Executed.Add(command);
        }

        internal static void Reset()
        {
            sLoadedLevelName = "";
            sLoadedLevel = 0;
            sPendingLevel = null;
            BundleBuffers.Clear();
            UnloadedLevels.Clear();
            LoadedLevels.Clear();
            Executed.Clear();
            LoadingScreen = eLoadingType.NoLoadingScreen;
            Resources.sLoaded.Clear();
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WiiPlayer = 6,
        WindowsEditor = 7
    }
}
