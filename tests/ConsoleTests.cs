/*
 * Drives the debug console with scripted key and typing input through Play, resetting the
 * console's static state first because UiConsole keeps its object, visibility, rect and histories
 * in statics. The first test checks the open and close keys, the resize, the help and
 * invalid-command replies, and the command history. The second adds each command-set component to
 * the console object and checks one typed command per set against the game state it changes and
 * the last display line. The last test checks that the camera stats labels and the memory report
 * appear only while their component or static flag is on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Job 6: the debug console (UiConsole), opened by its key, taking typed commands.
public class ConsoleTests : EngineTest
{
    /// <summary>
    /// Each command is typed, given a frame, then entered with Return and given another frame, so
    /// its reply is in the display history before the asserts run.
    /// </summary>
    private static void Command(string text)
    {
        Play("type " + text + "\nwait 1\nkey Return\nwait 1");
    }

    [Fact]
    public void ConsoleOpensByItsKeyRunsCommandsAndKeepsHistory()
    {
        // mObject and _Visible are static, so they are cleared to start the test from a closed
        // console with no earlier instance.
        UiConsole.mObject = null;
        UiConsole._Visible = false;
        new GameObject("Console").AddComponent<UiConsole>();

        // a lone ` doesn't open it; Ctrl+Shift+` does
        Play("key BackQuote\nwait 1");
        Assert.False(UiConsole._Visible);
        Play("keydown LeftShift\nkeydown LeftControl\nkey BackQuote\nwait 1\nkeyup LeftShift\nkeyup LeftControl");
        Assert.True(UiConsole._Visible);

        Command("set con s 800 600");
        Assert.Equal(800f, UiConsole._Rect.width);
        Assert.Equal(600f, UiConsole._Rect.height);

        Command("help");
        Assert.Contains("===== Command List =====", UiConsole.mDisplayHistory);
        Assert.Contains("Set Console Size <width> < height>", UiConsole.mDisplayHistory);

        Command("nonsense");
        Assert.Equal("!!!ERROR!!! Invalid command.", UiConsole.mDisplayHistory[UiConsole.mDisplayHistory.Count - 1]);
        // Invalid commands are still kept in the command history; the last three entries are
        // compared in typing order.
        Assert.Equal(new[] { "set con s 800 600", "help", "nonsense" }, UiConsole.mCommandHistory.GetRange(UiConsole.mCommandHistory.Count - 3, 3));

        // ` alone closes it
        Play("key BackQuote\nwait 1");
        Assert.False(UiConsole._Visible);
    }

    private static string LastLine()
    {
        return UiConsole.mDisplayHistory[UiConsole.mDisplayHistory.Count - 1];
    }

    [Fact]
    public void EachCommandSetRunsItsTypedCommand()
    {
        UiConsole.mObject = null;
        UiConsole._Visible = false;
        GameObject console = new GameObject("Console");
        console.AddComponent<UiConsole>();
        console.AddComponent<AvConsoleCommands>();
        console.AddComponent<TaskConsoleCommands>();
        console.AddComponent<CameraConsole>();
        console.AddComponent<GroceryConsole>();
        console.AddComponent<InventoryConsole>();
        console.AddComponent<LhConsole>();
        console.AddComponent<MenuResConsole>();
        console.AddComponent<TutorialMgrConsole>();
        new GameObject("PfAvatar");
        // The avatar object is created and AvAvatar.Init run, and the console opened, before the
        // teleport command moves the avatar to 1,2,3.
        AvAvatar.Init();
        Play("keydown LeftShift\nkeydown LeftControl\nkey BackQuote\nwait 1\nkeyup LeftShift\nkeyup LeftControl");
        Assert.True(UiConsole._Visible);

        Command("teleport avatar to position 1,2,3");
        Assert.Equal(new Vector3(1, 2, 3), AvAvatar.GetPosition());
        Assert.StartsWith("Avatar teleported to", LastLine());

        Command("show task status");
        Assert.Equal("---- No task manager", LastLine());

        Command("framerate on");
        Assert.True(GrFPS._Display);
        Assert.Equal("framerate display ON", LastLine());

        // the grocery level is set on the store the level holds
        UiGroceryStore store = JobUi.Add<UiGroceryStore>("PfUiGroceryStore");
        store._Questions = new GrLevelQuestion[] { new GrLevelQuestion(), new GrLevelQuestion(), new GrLevelQuestion(),
            new GrLevelQuestion(), new GrLevelQuestion(), new GrLevelQuestion() };
        store.gameObject.AddComponent(typeof(UiGroceryMain));
        store.gameObject.AddComponent(typeof(UiGroceryPopUp));
        store.gameObject.AddComponent(typeof(CoIdleManager));
        JobUi.Wake(store, false);
        Command("set grocery level 2");
        Assert.Equal(2, store.mLevel);
        Assert.Equal("- Grocery level set to 2", LastLine());

        Command("inventory PfDecorLamp");
        Assert.Equal(1, InventoryData.GetQuantity("PfDecorLamp"));
        Assert.Equal("PfDecorLamp added.", LastLine());

        // without the Learning House the reward command says so; with it, the reward is put in the inventory
        Command("reward item 0");
        // The reward command looks up the Learning House, so it fails until PfLearningHouse is
        // built below.
        Assert.Equal("ERROR: Couldn't find LearningHouse object", LastLine());
        GameObject house = new GameObject("PfLearningHouse");
        // The house stays inactive while LhLessonMenu is added and given its disc decor, so the
        // component wakes with that field already set.
        house.active = false;
        LhLessonMenu lessons = (LhLessonMenu)house.AddComponent(typeof(LhLessonMenu));
        lessons.enabled = false;
        lessons._DiscDecor = new GameObject("PfDiscDecor");
        house.active = true;
        Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
        UtDataIO.TableCollectionResAssign(((TextAsset)Resources.Load("RS_DATA/TbRewards")).bytes, tables);
        LhStatics.pRewardsTable = tables["tnRewards"];
        Command("reward item 1");
        Assert.Contains("Get item at index 1", UiConsole.mDisplayHistory);
        Assert.Equal(1, InventoryData.GetQuantity("DecorDiscJazz"));
        // Rewarding index 1 leaves the next reward index at 2.
        Assert.Equal(2, LhStatics.pRewardIndex);

        Command("unlock menu");
        Assert.True(CoBundleLoader._ForceUnlockAll);
        Assert.Equal("- Menu Res UnLocked.", LastLine());

        Command("tutorial completed check 1");
        Assert.True(TutorialManager.mIgnoreCompletedCheck);
        Assert.Equal("---- Tutorial Completed Check siwtched to True", LastLine());
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void CameraStatsAndMemoryStatusShowOnlyWhileOn()
    {
        // the camera's position in feet and its axes, drawn while the component is enabled
        GameObject cam = new GameObject("Camera");
        // Ten units show in the first label as 32.800 feet, ten times 3.28.
        cam.transform.localPosition = new Vector3(10, 0, 0);
        CaCameraStats stats = cam.AddComponent<CaCameraStats>();
        PlayerLoop.RunFrames(2);
        Assert.Equal("Position(f): 32.800, 0.000, 0.000", GUI.Labels[0]);
        Assert.Equal("At: 0.000, 0.000, 1.000", GUI.Labels[2]);
        // Disabling the component removes its labels from the next frame on.
        stats.enabled = false;
        PlayerLoop.RunFrames(1);
        Assert.Empty(GUI.Labels);

        // the memory report on button One, only while enabled
        new GameObject("Memory").AddComponent<WiiMemoryStatus>();
        TextWriter stdout = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            // mEnabled is a static gate: with it off, pressing One prints nothing; with it on, the
            // MEM1 line appears.
            WiiMemoryStatus.mEnabled = false;
            Play("press One\nwait\nrelease One\nwait");
            Assert.DoesNotContain("WiiPerf: MEM1", captured.ToString());
            WiiMemoryStatus.mEnabled = true;
            Play("press One\nwait\nrelease One\nwait");
            Assert.Contains("WiiPerf: MEM1", captured.ToString());
        }
        finally
        {
            Console.SetOut(stdout);
        }
    }
}
