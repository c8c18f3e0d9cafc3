using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>A test that starts the game as the Player does: the startup object with its scripts, run until
/// WiiFrameUpdate has finished its start.</summary>
public abstract class StartupTest : EngineTest
{
    protected StartupTest()
    {
        // the console's buttons latch their flags until the game restarts; a test starts with none
        WiiFrameUpdate.pWiiSystemFlags = WiiSystemFlags.NONE;
        // and as on a first start no game mode is kept, so ProductStartup reloads no slot
        WiiFrameUpdate.pGameMode = GameMode.Restart;
    }

    protected static void StartGame()
    {
        Program.CreateStartupObject();
        PlayerLoop.RunFrames(3);
        Assert.True(PlayerLoop.RunUntil(() => WiiFrameUpdate.pStartComplete, 100));
        Assert.Equal(WiiState.READY, WiiFrameUpdate.pWiiState);
    }

    /// <summary>The level shown starts: its start takes the loading screen down, as a level's start does.</summary>
    protected static void LevelStarted()
    {
        RsResourceManager.DestroyLoadScreen();
        Assert.True(PlayerLoop.RunUntil(() => !WiiLoadingScreen.pActive, 300));
    }

    protected string Slot(int inSlot)
    {
        return Path.Combine(mSaveFolder, "S" + inSlot + "data.bin");
    }

    // as the game menu does: the slot is loaded and the menu waits until it is
    protected static void LoadSlot(int inSlot, bool inForce)
    {
        WiiFrameUpdate.LoadUserDataBySlot(inSlot, inForce);
        Assert.True(PlayerLoop.RunUntil(() => WiiFrameUpdate.pIsLoaded, 60));
    }

    protected static void ForceSave()
    {
        WiiFrameUpdate.ForcedSaveRecord3();
        Assert.True(PlayerLoop.RunUntil(() => WiiFrameUpdate.pLastSaveComplete, 60));
    }
}

// Job 2: the save slots (WiiFrameUpdate, WiiNVFileAccess, WsWebService, NewGameSaveData).
public class SaveSlotsTests : StartupTest
{
    [Fact]
    public void FirstStartCreatesTheSlotsAndAChosenSlotIsSavedAndLoadedBack()
    {
        StartGame();
        for (int i = 1; i <= 3; i++)
        {
            Assert.True(File.Exists(Slot(i)));
        }
        Assert.True(File.Exists(Path.Combine(mSaveFolder, "banner.bin")));

        // the game menu reads the progress before the chosen slot loads
        Assert.Equal(0, ProductData.pInstance.PlayThrough);
        LoadSlot(2, false);
        Assert.Equal(2, WiiFrameUpdate.pSlotIndex);
        ProductData.pInstance.LastScene = "Town";
        SceneData.Init("Town");
        Assert.Equal(1, SceneData.AddGoldStar("GroceryStore"));
        ForceSave();

        // other data in memory, then the slot read back from its file
        WsWebService.InitGameSaveData();
        LoadSlot(2, true);
        Assert.Equal(WiiMessage.NO_ERROR, WiiFrameUpdate.pWiiMessage);
        Assert.Equal("Town", ProductData.pInstance.LastScene);
        SceneData.Init("Town");
        Assert.Equal(1, SceneData.GetGoldStars("GroceryStore"));

        LoadSlot(1, false);
        Assert.Equal("Neighborhood", ProductData.pInstance.LastScene);
    }

    [Fact]
    public void AChangeIsAutosavedOncePerPeriod()
    {
        float period = WiiFrameUpdate._AutoSaveSeconds;
        WiiFrameUpdate._AutoSaveSeconds = 2f;
        try
        {
            StartGame();
            LoadSlot(1, false);
            byte[] before = File.ReadAllBytes(Slot(1));
            MasteryData.Init();
            MasteryData.AddLesson(4, 7);
            MasteryData.Save();

            PlayerLoop.RunFrames(30);
            Assert.Equal(before, File.ReadAllBytes(Slot(1)));
            Assert.False(WiiFrameUpdate.pLastSaveComplete);
            Assert.True(PlayerLoop.RunUntil(() => WiiFrameUpdate.pLastSaveComplete, 60));
            Assert.NotEqual(before, File.ReadAllBytes(Slot(1)));

            WsWebService.InitGameSaveData();
            Assert.False(MasteryData.IsMastered(4, 7));
            LoadSlot(1, true);
            Assert.True(MasteryData.IsMastered(4, 7));
        }
        finally
        {
            WiiFrameUpdate._AutoSaveSeconds = period;
        }
    }

    [Fact]
    public void ADamagedSlotGivesNand07AndFreshDataThatASavesOverIt()
    {
        StartGame();
        LoadSlot(3, false);
        ProductData.pInstance.LastScene = "Beach";
        ForceSave();
        byte[] file = File.ReadAllBytes(Slot(3));
        file[file.Length / 2] ^= 0x5A;
        File.WriteAllBytes(Slot(3), file);

        LoadSlot(3, true);
        Assert.Equal(WiiMessage.NAND_07, WiiFrameUpdate.pWiiMessage);
        Assert.Equal(WiiState.NANDERROR, WiiFrameUpdate.pWiiState);
        Assert.Equal("Neighborhood", ProductData.pInstance.LastScene);

        // "Press A to Delete File": the fresh data is saved over the slot and the message goes
        Play("click\nwait 10");
        Assert.Equal(WiiMessage.NO_ERROR, WiiFrameUpdate.pWiiMessage);
        Assert.Equal(WiiState.READY, WiiFrameUpdate.pWiiState);
        LoadSlot(3, true);
        Assert.Equal(WiiMessage.NO_ERROR, WiiFrameUpdate.pWiiMessage);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AFullStorageGivesNand03AndNoSlots()
    {
        for (int i = 0; i < 30; i++)
        {
            File.WriteAllBytes(Path.Combine(mSaveFolder, "other" + i + ".bin"), new byte[1]);
        }
        Program.CreateStartupObject();
        PlayerLoop.RunFrames(20);
        Assert.Equal(WiiMessage.NAND_03, WiiFrameUpdate.pWiiMessage);
        Assert.Equal(WiiState.NANDERROR, WiiFrameUpdate.pWiiState);
        Assert.False(WiiFrameUpdate.pStartComplete);
        Assert.False(File.Exists(Slot(1)));
    }

    [Fact]
    public void LoadGameSaveDataRefusesBytesThatAreNotSaveData()
    {
        WsWebService.InitGameSaveData();
        WsWebService.mWiiSaveGame.pProductData.LastScene = "Jungle";
        byte[] saved = WsWebService.SaveGameSaveData();

        Assert.False(WsWebService.LoadGameSaveData(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 }));
        Assert.NotEqual("Jungle", WsWebService.mWiiSaveGame.pProductData.LastScene);

        // the slot buffer passes the data with the buffer's unused bytes after it
        byte[] buffer = new byte[saved.Length + 4096];
        saved.CopyTo(buffer, 0);
        Assert.True(WsWebService.LoadGameSaveData(buffer));
        Assert.Equal("Jungle", WsWebService.mWiiSaveGame.pProductData.LastScene);
    }
}
