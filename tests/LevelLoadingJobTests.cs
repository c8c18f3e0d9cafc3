using UnityEngine;
using Xunit;

// Job 4: level loading and transitions, from RsResourceManager.LoadLevel through the loading screen and the
// LoadTransition level to the level and its extra parts, and back to the last level.
public class LevelLoadingJobTests : EngineTest
{
    /// <summary>
    /// What the levels' scenes hold, as the engine would load them (scenes are not written): the LoadTransition
    /// level holds its WiiLoadTransition, and every other level's start code takes the loading screen down.
    /// </summary>
    public class LevelScenes : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void OnLevelWasLoaded(int inLevel)
        {
            string name = Application.loadedLevelName;
            if (name == WiiLoadTransition.TRANSITION_LEVEL)
            {
                new GameObject("PfLoadTransition").AddComponent(typeof(WiiLoadTransition));
            }
            else if (!name.Contains("_Ext"))
            {
                RsResourceManager.DestroyLoadScreen();
            }
        }
    }

    internal static WiiLoadingScreen AddLoadingScreen()
    {
        WiiLoadingScreen screen = (WiiLoadingScreen)new GameObject("PfWiiLoadingScreen").AddComponent(typeof(WiiLoadingScreen));
        screen._ImageTextures = new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4) };
        screen._FadeTexture = new Texture2D(4, 4);
        screen._FadeTime = 0.5f;
        screen._ChangeDelay = 0.0f;
        return screen;
    }

    // A start of the game sets the level loaders' statics afresh (the persistent values are read back).
    internal static void StartGame(string inStartLevel)
    {
        Application.LoadLevel(inStartLevel);
        typeof(RsResourceManager).TypeInitializer.Invoke(null, null);
        typeof(WiiLoadTransition).TypeInitializer.Invoke(null, null);
        AddLoadingScreen();
        new GameObject("LevelScenes").AddComponent(typeof(LevelScenes));
    }

    [Fact]
    public void LevelLoadsWithItsPartsBehindTheLoadingScreenAndReturnsToTheLastLevel()
    {
        StartGame("Neighborhood");
        RsResourceManager.LoadLevel("Town");
        Assert.True(WiiLoadingScreen.pActive);
        PlayerLoop.RunUntil(() => !WiiLoadingScreen.pActive, 200);
        Assert.Equal("Town", Application.loadedLevelName);
        Assert.Equal("Town", RsResourceManager.pCurrentLevel);
        Assert.Equal("Neighborhood", RsResourceManager.pLastLevel);
        Assert.Equal(new[] { "Neighborhood", "LoadTransition", "Town", "Town_Ext2", "Town_Ext1" }, Application.LoadedLevels.ToArray());
        // a main level holds no avatar: the loading screen makes it from its prefab, and it is kept from level to level
        GameObject avatar = AvAvatar.pObject;
        Assert.Equal("PfAvatar", avatar.name);
        Assert.NotNull(avatar.GetComponent(typeof(AvAvatarController)));

        RsResourceManager.LoadLevel("Beach");
        PlayerLoop.RunUntil(() => Application.loadedLevelName == "Beach" && !WiiLoadingScreen.pActive, 200);
        Assert.Equal("Town", RsResourceManager.pLastLevel);
        Assert.True(avatar);
        // the transition level unloads the level left, with its parts
        Assert.Equal(new[] { "Town", "Town_Ext1", "Town_Ext2" }, Application.UnloadedLevels.ToArray());

        RsResourceManager.LoadLevel(RsResourceManager.pLastLevel);
        PlayerLoop.RunUntil(() => Application.loadedLevelName == "Town" && !WiiLoadingScreen.pActive, 200);
        Assert.Equal("Town", RsResourceManager.pCurrentLevel);
        Assert.Equal("Beach", RsResourceManager.pLastLevel);

        // every level and part loaded is a bundle of the disc's bundle list
        foreach (string level in Application.LoadedLevels)
        {
            Assert.NotNull(RsResourceManager.pBundleData.FindEntry(level));
        }
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void StartupKeepsThePseudoBundlesAndLoadsTheStartLevelOnceThePartTablesAreRead()
    {
        // the startup level's bundle objects: a collection holding one pseudo bundle with its assets
        GameObject bundles = new GameObject("PfPseudoBundles");
        BundleCollection collection = (BundleCollection)bundles.AddComponent(typeof(BundleCollection));
        GameObject partsObject = new GameObject("PfAvatarParts");
        partsObject.transform.parent = bundles.transform;
        GameObject hat = new GameObject("PfHatCap");
        hat.transform.parent = partsObject.transform;
        Texture2D hair = new Texture2D(4, 4);
        hair.name = "TxHairBrown";
        PseudoBundle parts = (PseudoBundle)partsObject.AddComponent(typeof(PseudoBundle));
        parts._BundlePath = "RS_SHARED/AvatarParts.unity3d";
        parts._MainAssetName = "PfHatCap";
        parts._Objects = new Object[] { hair, hat };
        collection._BundleObjects = new GameObject[] { partsObject };

        new GameObject("PfPartAssets").AddComponent(typeof(AvPartAssets));
        AvWiiStartup startup = (AvWiiStartup)new GameObject("Startup").AddComponent(typeof(AvWiiStartup));
        startup._AssetBundles = bundles;
        startup._StartLevel = "AvatarCreator";

        PlayerLoop.RunUntil(() => Application.loadedLevelName == "AvatarCreator", 20);
        Assert.Empty(PlayerLoop.Exceptions);

        // the copy made at startup outlives the level change and is found by part of its path
        PseudoBundle found = BundleCollection.GetBundle("avatarparts");
        Assert.NotNull(found);
        Assert.Equal("PseudoBundles", found.transform.parent.name);
        RsBundle bundle = RsBundle.CreateReference(found);
        Assert.Same(hair, bundle.Load("txhairbrown"));
        Assert.Equal("PfHatCap", bundle.mainAsset.name);
        Assert.Same(found.transform.Find("PfHatCap"), bundle.Load("PfHatCap", typeof(Transform)));
        Assert.Null(bundle.Load("TxHairBrown", typeof(GameObject)));
        Assert.Null(BundleCollection.GetBundle("RS_DATA/Town"));
    }

    [Fact]
    public void LevelThatNeedsARestartLoadsAfterTheRestartFromWhereTheGameLeft()
    {
        StartGame("Neighborhood");
        RsResourceManager.LoadLevel("Library");
        Assert.True(PlayerLoop.RunUntil(() => Application.Executed.Count > 0, 100));
        Assert.Equal("Library", PlayerPrefs.GetString("load_level"));
        Assert.StartsWith("images/", PlayerPrefs.GetString("tex_1"));
        Assert.Equal("Neighborhood", RsResourceManager.pLastLevel);
        Assert.DoesNotContain("LoadTransition", Application.LoadedLevels);

        // the console restarts the game; the startup finds the level to load and shows the loading screen for it
        PlayerLoop.Reset();
        StartGame("Startup");
        Assert.True(RsResourceManager.ProcessReset());
        Assert.True(PlayerLoop.RunUntil(() => !WiiLoadingScreen.pActive, 200));
        Assert.Equal(new[] { "Startup", "Library" }, Application.LoadedLevels.ToArray());
        Assert.Equal("Library", RsResourceManager.pCurrentLevel);
        Assert.Equal("Neighborhood", RsResourceManager.pLastLevel);
        Assert.Equal("", PlayerPrefs.GetString("load_level"));
        Assert.False(RsResourceManager.ProcessReset());
    }
}
