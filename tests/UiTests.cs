/*
 * Checks the UI framework through screens built in code. Screen adds an interface to an inactive
 * object, sets its item list and then activates it, so the items are built when it wakes.
 * RecordingUi logs hover enters and exits and clicks as its items report them, and DialogReceiver
 * logs the messages a dialog sends. Each test drives the pointer with a Play script and then
 * checks those logs, the selection, or item rectangles.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static JobUi;

/// <summary>An interface that writes down what its items tell it.</summary>
public class RecordingUi : UiInterface
{
    /// <summary>
    /// One entry per event, in the order the items report them.
    /// </summary>
    public readonly List<string> mEvents = new List<string>();

    public override void ProcessHoverEnter(UiItem item)
    {
        mEvents.Add("enter " + item.GetName());
    }

    public override void ProcessHoverExit(UiItem item)
    {
        mEvents.Add("exit " + item.GetName());
    }

    public override void ProcessClicked(UiItem item)
    {
        // The base handling runs first, so the interface behaves as usual and only the record is
        // added.
        base.ProcessClicked(item);
        mEvents.Add("click " + item.GetName());
    }
}

/// <summary>The object a dialog sends its button messages to.</summary>
public class DialogReceiver : MonoBehaviour
{
    /// <summary>
    /// The names of the dialog's button messages, in the order they are received.
    /// </summary>
    public readonly List<string> mMessages = new List<string>();

    public void OnYesButton()
    {
        mMessages.Add("yes");
    }

    public void OnNoButton()
    {
        mMessages.Add("no");
    }
}

// The UI framework (UiInterface, UiItem and the item kinds) as the game's screens use it.
public class UiTests : EngineTest
{
    // an interface as its level holds it: the component's fields are set before it wakes
    private static T Screen<T>(string name, params UiItemInfo[] items) where T : UiInterface
    {
        GameObject go = new GameObject(name);
        // Inactive while _ItemInfo is set, so the items exist when the interface wakes.
        go.active = false;
        T ui = (T)go.AddComponent(typeof(T));
        ui._ItemInfo = items;
        go.active = true;
        return ui;
    }

    [Fact]
    public void ConfirmDialogSendsTheClickedButtonsMessage()
    {
        DialogReceiver receiver = (DialogReceiver)new GameObject("pfUiPlayerChoiceMenu").AddComponent(typeof(DialogReceiver));
        GameObject go = new GameObject("PfUiGenericDB");
        go.active = false;
        UiGenericDB db = (UiGenericDB)go.AddComponent(typeof(UiGenericDB));
        db._ItemInfo = new UiItemInfo[]
        {
            Item("TxtDialog", UiItemType.TEXT, 200, 150, 240, 40),
            Item("YesBtn", UiItemType.BUTTON, 200, 250, 100, 50),
            Item("NoBtn", UiItemType.BUTTON, 340, 250, 100, 50),
            Item("OKBtn", UiItemType.BUTTON, 270, 320, 100, 50),
            Item("CloseBtn", UiItemType.BUTTON, 560, 20, 40, 40),
        };
        db._MessageObject = receiver.gameObject;
        db._YesMessage = "OnYesButton";
        db._NoMessage = "OnNoButton";
        go.active = true;
        db.SetText("Start a new game in this slot?");
        // Only Yes and No are shown: the later click at (320, 345) falls in OKBtn's rect 270..370
        // by 320..370 and sends nothing.
        db.SetButtonVisibility(true, true, false, false);

        // (250, 275) falls in YesBtn's rect 200..300 by 250..300, and (390, 275) in NoBtn's rect
        // 340..440.
        Play("click 250 275\nclick 390 275\nclick 320 345\nwait");

        Assert.Equal(new[] { "yes", "no" }, receiver.mMessages);
        Assert.Equal("Start a new game in this slot?", ((UiText)db.FindItem("TxtDialog")).GetText());
    }

    [Fact]
    public void MenuItemClickReachesTheParentAndSelectsTheItem()
    {
        GameObject go = new GameObject("PfUiShop");
        go.active = false;
        RecordingUi shop = (RecordingUi)go.AddComponent(typeof(RecordingUi));
        UiMenu menu = (UiMenu)go.AddComponent(typeof(UiMenu));
        // The menu passes its item clicks to the interface with this name, here the RecordingUi on
        // the same object.
        menu._ParentInterfaceName = "RecordingUi";
        menu._MenuRect = new Rect(100, 100, 300, 100);
        menu._ItemRect = new Rect(0, 0, 100, 100);
        menu._IsRow = true;
        menu._NumRowOrCol = 1;
        menu._ItemInfo = new UiItemInfo[]
        {
            Item("Apple", UiItemType.BUTTON, 0, 0, 80, 80),
            Item("Pear", UiItemType.BUTTON, 0, 0, 80, 80),
            Item("Plum", UiItemType.BUTTON, 0, 0, 80, 80),
        };
        go.active = true;

        // the second cell of the row is 200..300 across, its item centred in it
        Play("click 250 150\nwait");

        Assert.Contains("click Pear", shop.mEvents);
        Assert.Equal("Pear", menu.GetSelectedItem().GetName());
    }

    [Fact]
    public void ItemUnderThePointerGetsHoverAndClickAndTheTopOneWins()
    {
        RecordingUi ui = Screen<RecordingUi>("PfUiTest",
            Item("Back", UiItemType.BUTTON, 0, 0, 100, 100),
            Item("Front", UiItemType.BUTTON, 50, 50, 100, 100));

        // (75, 75) lies in both buttons, so Front, listed last, is the one the pointer is over;
        // the bare click uses the current pointer.
        Play("pointer 25 25\nwait\npointer 75 75\nwait\nclick\npointer 400 400\nwait");

        Assert.Equal(new[] { "enter Back", "exit Back", "enter Front", "click Front", "exit Front" }, ui.mEvents);
        Assert.Null(ui.GetMouseOverItem());
    }

    [Fact]
    public void DisabledOrNonInteractiveItemsAndInterfacesGetNothing()
    {
        RecordingUi ui = Screen<RecordingUi>("PfUiTest",
            Item("Off", UiItemType.BUTTON, 0, 0, 100, 100),
            Item("Label", UiItemType.TEXT, 200, 0, 100, 100),
            Item("Go", UiItemType.BUTTON, 400, 0, 100, 100));
        ui.FindItem("Off").Disable();
        ui.FindItem("Label").SetInteractive(false);

        // Neither the disabled button nor the non-interactive label logs anything, not even a
        // hover.
        Play("click 50 50\nclick 250 50");
        Assert.Empty(ui.mEvents);

        // With the interface non-interactive, the click on Go, the only enabled button, also logs
        // nothing.
        ui.SetInteractive(false);
        Play("click 450 50");
        Assert.Empty(ui.mEvents);

        ui.SetInteractive(true);
        ui.FindItem("Off").Enable();
        Play("click 450 50\nclick 50 50");
        // Clicks move the pointer, so each click also brings an enter, and leaving Go for Off
        // brings "exit Go".
        Assert.Equal(new[] { "enter Go", "click Go", "exit Go", "enter Off", "click Off" }, ui.mEvents);
    }

    [Fact]
    public void OneClickIsProcessedOnceAFrameOverAllInterfaces()
    {
        RecordingUi first = Screen<RecordingUi>("PfUiFirst", Item("A", UiItemType.BUTTON, 0, 0, 100, 100));
        RecordingUi second = Screen<RecordingUi>("PfUiSecond", Item("B", UiItemType.BUTTON, 0, 0, 100, 100));

        Play("click 50 50");

        // Both interfaces have a button at the same place, and the click is counted over both.
        int clicks = first.mEvents.FindAll(e => e.StartsWith("click")).Count + second.mEvents.FindAll(e => e.StartsWith("click")).Count;
        Assert.Equal(1, clicks);
        // The static frame number marks the click as taken for this frame, so later interfaces
        // skip it.
        Assert.Equal(Time.frameCount, UiInterface.mClickProcessedFrame);

    }

    [Fact]
    public void ChildrenMoveWithTheirParentAndTheInterface()
    {
        UiItemInfo card = Item("Card", UiItemType.BUTTON, 0, 0, 200, 200);
        card._ChildItemInfo = new UiItemInfoC[] { Item("Badge", UiItemType.BUTTON, 150, 150, 40, 40) };
        RecordingUi ui = Screen<RecordingUi>("PfUiTest", card);
        UiItem badge = ui.FindItem("Badge");
        // The child's rect is offset from its parent, which is at (0, 0).
        Assert.Equal(new Rect(150, 150, 40, 40), badge.GetRenderRect());

        ui.FindItem("Card").SetPosition(300, 100);
        // Moving the card to (300, 100) carries the badge to 150 + 300 = 450 and 150 + 100 = 250.
        Assert.Equal(new Rect(450, 250, 40, 40), badge.GetRenderRect());

        ui.SetPosition(-100, 0);
        Play("click 360 260\nwait");
        // Moving the interface by -100 gives 450 - 100 = 350, and the click at (360, 260) falls
        // inside the badge's new rect.
        Assert.Equal(new Rect(350, 250, 40, 40), badge.GetRenderRect());
        Assert.Contains("click Badge", ui.mEvents);
    }

    [Fact]
    public void CursorFollowsThePointerAndTakesNoClicks()
    {
        RecordingUi ui = Screen<RecordingUi>("PfUiTest", Item("Go", UiItemType.BUTTON, 300, 200, 100, 100));
        // A second interface holds the cursor item, which FindCursorItem looks up by name.
        Screen<UiCursorManager>("PfUiCursorManager", Item("Arrow", UiItemType.ITEM, 0, 0, 32, 32));
        UiItem arrow = UiCursorManager.FindCursorItem("Arrow");

        Play("pointer 320 220\nwait");
        Assert.True(arrow.IsVisible());
        Assert.Equal(new Vector2(320, 220), arrow.GetScreenPosition());

        Play("click 350 250");
        // The arrow sits over Go at (350, 250), yet the click still reaches Go inside 300..400 by
        // 200..300.
        Assert.Equal(new Vector2(350, 250), arrow.GetScreenPosition());
        Assert.Contains("click Go", ui.mEvents);
    }
}
