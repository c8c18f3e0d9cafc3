using UnityEngine;
using Xunit;

// Job 9: the backpack (UiBackpack, UiBackpackMenu) over the carried items (InventoryData, InventoryItemData), on the
// level's toolbar object, with the level's decor manager giving the items' icons and the cursor manager's loading
// item; a talk that waits for a gift opens it on its gift page.
public class BackpackJobTests : StartupTest
{
    [Fact]
    public void HopssTalkOpensTheBackpackWhereHeRefusesTheStarAndItsCloseEndsTheTalk()
    {
        // a player at level 3 comes to the town, where Hops, beside the player, offers his game in person and gives a
        // star with it
        QuestTests.PlayerAtLevel(2);
        // as the end of level 2's quest saves it: no quest under way
        ProductData.pInstance.Step = -1;
        QuestTests.StartInLevel("Town", QuestTests.HOPS, new Vector3(1f, 0f, 0f), "DlgHops");
        Assert.True(PlayerLoop.RunUntil(() => MiniGameJobTests.LastClip("VO_Pool") == "DlgHopsLevel3Offer", 300));

        // the talk waits for a gift: the toolbar's backpack opens on its gift page, which shows the star
        UiBackpack backpack = AvAvatar.pToolbar.GetComponent<UiBackpack>();
        Assert.True(PlayerLoop.RunUntil(() => backpack.enabled, 100));
        Assert.True(backpack.FindItem("BtnBpGift").IsDisabled());
        UiBackpackMenu menu = backpack.GetComponent<UiBackpackMenu>();
        PlayerLoop.RunFrames(2);
        Assert.Equal(1, menu.GetNumItems());
        Assert.Equal("IcoGoldStar", menu.FindItemAt(0).GetTexture().name);

        // the star offered to Hops: no task asks him for it, so he refuses it and the player keeps it
        MiniGameJobTests.Click(menu.GetMenuItemRect(0));
        Assert.Equal("DlgHopsRefuse", MiniGameJobTests.LastClip("VO_Pool"));
        Assert.True(InventoryData.FindItem("PfItemGoldStar") >= 0);
        Assert.True(backpack.enabled);

        // the close button ends the talk: the toolbar, the avatar and the world's clicks are back
        MiniGameJobTests.Click(backpack.FindItem("BtnBpClose"));
        Assert.False(backpack.enabled);
        Assert.Equal(EngagementMode.NONE, EngagementMgr.pEngagementMgr.GetMode());
        Assert.True(AvAvatar.pToolbar.GetComponent<UiToolbar>().enabled);
        Assert.True(ObClickable.pGlobalActive);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
