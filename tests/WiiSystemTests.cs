/*
 * Checks the system handling of a started game: the HOME button, reset and power, a disconnected
 * remote, and an error that stays latched. Each test starts the game, drives buttons and errors
 * through input scripts, and reads the static state, message and volumes on WiiFrameUpdate and
 * SnChannel. Console calls are recorded through the WiiOS.OnSystemCall hook, which is cleared in a
 * finally block so that later tests see no hook.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Job 3: the Wii system buttons and errors (WiiFrameUpdate's states and message window, WiiMote, WiiMessages).
public class WiiSystemTests : StartupTest
{
    [Fact]
    public void HomeStopsTheMovieSwapsTheVolumeAndReturnsToReady()
    {
        // The system master volume is set before the game starts, so the HOME menu's volume can be
        // traced back to it.
        WiiAX.masterVolume = 0.8f;
        StartGame();
        SnChannel.pGlobalVolume = 0.5f;
        string movie = Path.Combine(mSaveFolder, "intro.thp");
        // An empty file is enough for the movie player to prepare and start playing.
        File.WriteAllBytes(movie, new byte[0]);
        WiiMoviePlayer.Prepare(movie, false, 0);
        WiiMoviePlayer.Play(0, 0, 640, 456);
        Assert.True(WiiMoviePlayer.IsPlaying());

        Input.Script = new InputScript("press HOME\nwait\nrelease HOME\nwait 5");
        Assert.True(PlayerLoop.RunUntil(() => WiiFrameUpdate.pWiiState == WiiState.HOME, 5));
        Assert.False(WiiMoviePlayer.IsPlaying());
        // In HOME the game's global volume is set to the system's 0.8 in place of its own 0.5.
        Assert.Equal(0.8f, SnChannel.pGlobalVolume);

        // the player turns the system volume down in the HOME menu
        WiiAX.masterVolume = 0.3f;
        Assert.True(PlayerLoop.RunUntil(() => WiiFrameUpdate.pWiiState == WiiState.READY, 5));
        Assert.Equal(0.5f, SnChannel.pGlobalVolume);
        // On the return the game's 0.5 comes back, and the master volume the player chose, 0.3, is
        // what gets recorded.
        Assert.Equal(0.3f, WiiFrameUpdate.pOriginalUserVolume);
    }

    [Fact]
    public void ResetAndPowerReachTheConsole()
    {
        List<string> calls = new List<string>();
        WiiOS.OnSystemCall = calls.Add;
        try
        {
            StartGame();
            Play("reset\nwait 3");
            Assert.Equal(new[] { "Restart" }, calls.ToArray());
            Assert.Equal(WiiState.WAIT, WiiFrameUpdate.pWiiState);

            // as the restarted game: the flags start clear
            WiiFrameUpdate.pWiiSystemFlags = WiiSystemFlags.NONE;
            WiiFrameUpdate.pWiiState = WiiState.READY;
            Play("power\nwait 3");
            Assert.Equal(new[] { "Restart", "ShutdownSystem" }, calls.ToArray());
        }
        finally
        {
            WiiOS.OnSystemCall = null;
        }
    }

    [Fact]
    public void ADisconnectedRemoteShowsItsMessageUntilItIsBack()
    {
        StartGame();
        // After the wait the disconnected remote shows its message and the state is WIIMOTEERROR.
        Play("error controllerDisconnected\nwait 16");
        Assert.Equal(WiiMessage.CONT_10, WiiFrameUpdate.pWiiMessage);
        Assert.Equal(WiiState.WIIMOTEERROR, WiiFrameUpdate.pWiiState);

        Play("error None\nwait 2");
        Assert.Equal(WiiMessage.NO_ERROR, WiiFrameUpdate.pWiiMessage);
        Assert.Equal(WiiState.READY, WiiFrameUpdate.pWiiState);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ALatchedNandMessageOutlastsAControllerErrorAndRefusesReady()
    {
        StartGame();
        // Three bytes are written into slot 1 before it is loaded, and the load is expected to
        // latch NAND_07.
        File.WriteAllBytes(Slot(1), new byte[] { 1, 2, 3 });
        LoadSlot(1, true);
        Assert.Equal(WiiMessage.NAND_07, WiiFrameUpdate.pWiiMessage);

        WiiFrameUpdate.pWiiState = WiiState.READY;
        // Setting READY is refused while the latched message stands, so the state stays NANDERROR.
        Assert.Equal(WiiState.NANDERROR, WiiFrameUpdate.pWiiState);

        Play("error controllerDisconnected\nwait 16");
        Assert.Equal(WiiMessage.CONT_10, WiiFrameUpdate.pWiiMessage);
        Play("error None\nwait 2");
        // Once the remote is back, the latched NAND message returns in place of the cleared
        // controller message.
        Assert.Equal(WiiMessage.NAND_07, WiiFrameUpdate.pWiiMessage);
        Assert.Equal(WiiState.NANDERROR, WiiFrameUpdate.pWiiState);

        // "Press B to return to Wii Menu"
        List<string> calls = new List<string>();
        WiiOS.OnSystemCall = calls.Add;
        try
        {
            // B is the only way out shown for this message, and it leads to the console call.
            Play("click B");
            Assert.Equal(new[] { "ReturnToMenu" }, calls.ToArray());
        }
        finally
        {
            WiiOS.OnSystemCall = null;
        }
    }
}
