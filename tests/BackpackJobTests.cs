using UnityEngine;
using Xunit;

// Job 9: the backpack (UiBackpack, UiBackpackMenu) over the carried items (InventoryData, InventoryItemData), on the
// level's interface object beside its toolbar, with the level's decor manager giving the items' icons and names and
// the cursor manager's loading item; an NPC's delivery task under way takes the item chosen.
public class BackpackJobTests : EngineTest
{
    private const string FRANK = "NPCs.unity3d/PfFranK";
    private const string STAR = "PfItemGoldStar";


    [Fact]
    public void BackpackShowsTheCarriedGiftAndGivesItToTheNpcWhoAskedForIt()
    {
        // a new game in story mode, its data read, Frank's delivery task under way and a gold star carried
        WiiFrameUpdate.pGameMode = GameMode.Story;
        WsWebService.InitGameSaveData();
        ProductData.Init();
        CoGlobalListing.Init();
        TaskManager.Init();
        TaskManager.pInstance.KillAllTasks();
        TaskData.Uninit();
        TaskData.Init(1, 1);
        Assert.True(PlayerLoop.RunUntil(() => TaskData.pIsReady && CoGlobalListing.pIsReady, 30));
        Task delivery = TaskManager.pInstance.SetUpAndBeginTask(103);
        InventoryData.Init();

        InventoryData.AddItem(STAR);
        Assert.Equal(10, InventoryData.GetCategory(STAR));

        // the level: the cursor manager's loading item, the decor manager, and Frank in talk with the player (his
        // engagement as it stands once its lines are chosen)
        JobUi.Wake(JobUi.Add<UiCursorManager>("PfUiCursorManager", JobUi.Item("Loading", UiItemType.ITEM, 0, 0, 64, 64)), true);
        DecorManager decor = (DecorManager)new GameObject("PfDecorManager").AddComponent(typeof(DecorManager));
        DecorManager.DecorItem star = new DecorManager.DecorItem();
        star._Name = STAR;
        star._Icon = new Texture2D(4, 4);
        decor._ItemList = new[] { star };
        // the NPC manager holds the NPCs' speech that the global listing names
        JobUi.NpcSpeech(new GameObject("PfNPCManager"), "DlgFran");
        EngagementMgr engagement = (EngagementMgr)new GameObject("PfEngagementMgr").AddComponent(typeof(EngagementMgr));
        GameObject frankObj = new GameObject("PfFranK");
        frankObj.AddComponent(typeof(ObClickable));
        NPCAvatar frank = (NPCAvatar)frankObj.AddComponent(typeof(NPCAvatar));
        frank._Name = FRANK;
        PlayerLoop.RunFrame();
        engagement.mNPC_Obj = frank;
        engagement.GetDefaultDialogs();

        // the backpack on the level's interface object, closed
        GameObject toolbar = new GameObject("PfUiToolbar");
        toolbar.active = false;
        UiBackpackMenu menu = JobUi.Backpack(toolbar);
        UiBackpack backpack = (UiBackpack)toolbar.GetComponent(typeof(UiBackpack));
        JobUi.Wake(backpack, false);
        PlayerLoop.RunFrame();

        // opened for the delivery: the gift page shows the star with its icon
        backpack.pDeliveryMode = true;
        backpack.enabled = true;
        PlayerLoop.RunFrames(2);
        Assert.True(backpack.FindItem("BtnBpGift").IsDisabled());
        Assert.Equal(1, menu.GetNumItems());
        UiItem item = menu.FindItemAt(0);
        Assert.Same(star._Icon, item.GetTexture());
        Assert.True(item.IsInteractive());

        // chosen, it goes to Frank: his task is done, he thanks the player, the star leaves the backpack, and the backpack
        // closes
        Rect at = menu.GetMenuItemRect(0);
        Play("click " + (int)(at.x + at.width / 2) + " " + (int)(at.y + at.height / 2));
        Assert.True(delivery.pCompleted);
        Assert.Equal(-1, InventoryData.FindItem(STAR));
        Assert.Equal(1, engagement.mbCompletedDeliveryTask);
        Assert.Equal("DlgFranThankYou", SnChannel.FindChannel("VO_Pool", "VOChannel").pClip.name);
        Assert.False(backpack.enabled);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
