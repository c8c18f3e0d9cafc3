using UnityEngine;
using Xunit;

// Job 6: the debug console (UiConsole), opened by its key, taking typed commands.
public class ConsoleTests : EngineTest
{
    private static void Command(string text)
    {
        Play("type " + text + "\nwait 1\nkey Return\nwait 1");
    }

    [Fact]
    public void ConsoleOpensByItsKeyRunsCommandsAndKeepsHistory()
    {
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
        Assert.Equal(new[] { "set con s 800 600", "help", "nonsense" }, UiConsole.mCommandHistory.GetRange(UiConsole.mCommandHistory.Count - 3, 3));

        // ` alone closes it
        Play("key BackQuote\nwait 1");
        Assert.False(UiConsole._Visible);
    }
}
