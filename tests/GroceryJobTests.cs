/*
 * Builds the grocery store's interfaces on one inactive object, wakes them, and plays a
 * first-level ticket through simulated clicks. Each wanted food is bought by clicking its category
 * tab, then the food in that menu, then the next free cart slot. Afterwards the test checks the
 * store's questions, the check marks, the cart's counts per texture, the completed rounds and gold
 * stars, and that the popup's Yes starts a fresh ticket.
 */
using UnityEngine;
using Xunit;
using static JobUi;

// Job 18: the grocery store as its level joins it: UiGroceryStore with its main bar, its popup, its idle manager,
// the four food menus (tabs on the store's bar) and the cart on one object, the questions read from
// data/Resources/RS_DATA/TbGroceryQuestions.xml; the ticket is answered by clicking foods and cart slots.
public class GroceryJobTests : EngineTest
{
    /// <summary>
    /// Order matters: a question's mType, cast to int, picks its tab here, just as it indexes the
    /// store's food menus.
    /// </summary>
    private static readonly string[] sTabs = { "BtnFruits", "BtnVeggies", "BtnFoods", "BtnCandies" };

    public GroceryJobTests()
    {
        // xUnit creates a new instance for each test, so save data is initialised before every
        // test that later reads stars.
        WsWebService.InitGameSaveData();
    }

    // six foods of a category in a 3x2 grid of 100x100 cells under the tabs; only the fruits show at first
    private static T FoodMenu<T>(GameObject go, string tab, string food) where T : UiMenu
    {
        T menu = (T)go.AddComponent(typeof(T));
        menu._ParentInterfaceName = "UiGroceryStore";
        menu._ParentBtnName = tab;
        menu._ScrollPrevBtnName = "";
        menu._BitmapList = new Texture[0];
        menu._MenuRect = new Rect(20, 100, 300, 200);
        menu._ItemRect = new Rect(0, 0, 100, 100);
        menu._IsRow = true;
        menu._NumRowOrCol = 2;
        menu._Visible = typeof(T) == typeof(UiFruitsMenu);
        UiItemInfo[] items = new UiItemInfo[6];
        for (int i = 0; i < 6; i++)
        {
            items[i] = Item(food + i, UiItemType.BUTTON, 0, 0, 80, 80);
            items[i]._Bitmap = Tex("Tx" + food + i);
        }
        menu._ItemInfo = items;
        // The two clip arrays are set by field name on the concrete type T, with one clip per food
        // in each.
        typeof(T).GetField("_ItemSound").SetValue(menu, Clips("Vo" + food, 6));
        typeof(T).GetField("_ItemSoundS").SetValue(menu, Clips("Vo" + food + "s", 6));
        return menu;
    }

    private static void ClickAt(Rect r)
    {
        // Clicks the rect's centre, truncated to whole pixels, then waits three frames: Rect(20,
        // 100, 100, 100) gives "click 70 150".
        Play("click " + (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2) + "\nwait 3");
    }

    private static void Click(UiItem item)
    {
        ClickAt(item.GetRenderRectOnScreen());
    }

    [Fact]
    public void ShoppingTicketIsFilledInTheCartAndCheckedOutForAStar()
    {
        GameObject go = new GameObject("PfUiGroceryStore");
        // The object stays inactive until every component has its fields set, so they wake with
        // those values when it is activated at the end of setup.
        go.active = false;
        UiGroceryStore store = go.AddComponent<UiGroceryStore>();
        store._ItemInfo = new[]
        {
            Item("BtnFruits", UiItemType.BUTTON, 20, 40, 60, 40), Item("BtnVeggies", UiItemType.BUTTON, 90, 40, 60, 40),
            Item("BtnFoods", UiItemType.BUTTON, 160, 40, 60, 40), Item("BtnCandies", UiItemType.BUTTON, 230, 40, 60, 40),
            Item("Sel1", UiItemType.ITEM, 20, 400, 40, 40), Item("Sel2", UiItemType.ITEM, 120, 400, 40, 40),
            Item("Sel3", UiItemType.ITEM, 220, 400, 40, 40), Item("Sel4", UiItemType.ITEM, 320, 400, 40, 40),
            Item("Check1", UiItemType.ITEM, 60, 400, 20, 20), Item("Check2", UiItemType.ITEM, 160, 400, 20, 20),
            Item("Check3", UiItemType.ITEM, 260, 400, 20, 20), Item("Check4", UiItemType.ITEM, 360, 400, 20, 20),
            Item("Number1", UiItemType.TEXT, 60, 430, 20, 20), Item("Number2", UiItemType.TEXT, 160, 430, 20, 20),
            Item("Number3", UiItemType.TEXT, 260, 430, 20, 20), Item("Number4", UiItemType.TEXT, 360, 430, 20, 20),
        };
        // Six empty questions for the store to fill; the ticket is then read from the first one.
        store._Questions = new GrLevelQuestion[6];
        for (int i = 0; i < 6; i++) store._Questions[i] = new GrLevelQuestion();
        store._FoodIcons = new[] { Tex("IcoFruits"), Tex("IcoVeggies"), Tex("IcoFoods"), Tex("IcoCandies") };
        store._FoodIconSound = Clips("VoCategory", 4);
        GsSoundFXList fx = new GsSoundFXList();
        fx._Place = Clip("SfxPlace");
        fx._Wrong = Clip("SfxWrong");
        fx._Oopse = Clip("VoOops");
        fx._Done = Clip("SfxDone");
        fx._GreatJob = Clip("VoGreatJob");
        fx._GreatJobStar = Clip("VoGreatJobStar");
        fx._NoMore = Clip("SfxNoMore");
        fx._Number = Clips("VoNumber", 4);
        store._UISoundFXs = fx;
        UiGroceryMain main = go.AddComponent<UiGroceryMain>();
        main._ItemInfo = new[] { Item("BtnGsBack", UiItemType.BUTTON, 10, 440, 40, 40), Item("BtnGsHelp", UiItemType.BUTTON, 590, 440, 40, 40) };
        UiGroceryPopUp popup = go.AddComponent<UiGroceryPopUp>();
        popup._ItemInfo = new[] { Item("BtnDBoxYes", UiItemType.BUTTON, 220, 250, 80, 40), Item("BtnDBoxNo", UiItemType.BUTTON, 340, 250, 80, 40) };
        popup._Visible = false;
        popup._ShowVO = Clip("VoPlayAgain");
        go.AddComponent<CoIdleManager>();
        FoodMenu<UiFruitsMenu>(go, "BtnFruits", "Fruit");
        FoodMenu<UiVeggiesMenu>(go, "BtnVeggies", "Veggie");
        FoodMenu<UiFoodsMenu>(go, "BtnFoods", "Food");
        FoodMenu<UiCandiesMenu>(go, "BtnCandies", "Candy");
        UiCartMenu cart = go.AddComponent<UiCartMenu>();
        cart._ParentInterfaceName = "UiGroceryStore";
        cart._ParentBtnName = "";
        cart._ScrollPrevBtnName = "";
        cart._BitmapList = new Texture[0];
        cart._MenuRect = new Rect(360, 100, 240, 200);
        // A 240x200 area holds 80x100 items three across and two down, matching the six slots
        // built below.
        cart._ItemRect = new Rect(0, 0, 80, 100);
        cart._IsRow = true;
        cart._NumRowOrCol = 2;
        cart._ItemInfo = new UiItemInfo[6];
        for (int i = 0; i < 6; i++) cart._ItemInfo[i] = Item("Slot" + i, UiItemType.BUTTON, 0, 0, 60, 60);
        go.active = true;

        // the first level's ticket (no stars yet): two questions for one food each, the rest of the ticket hidden
        Assert.True(PlayerLoop.RunUntil(() => ((UiText)store.FindItem("Number1")).GetText() != "", 60));
        PlayerLoop.RunFrames(2);
        Assert.Equal(0, store.mLevel);
        GrQuestion[] ticket = store._Questions[0]._Question;
        Assert.Equal(2, ticket.Length);
        // Sel3 being hidden shows that ticket lines beyond the first two are not displayed.
        Assert.False(store.FindItem("Sel3").IsVisible());

        // The required counts are copied now, to compare with the cart once the round is over.
        int[] wanted = { ticket[0].mNumberReq, ticket[1].mNumberReq };
        // Shared by both questions so each unit lands in a new slot: counts of 2 and 3 fill slots
        // 0-1, then 2-4. The ticket's total must fit the cart's six slots.
        int slot = 0;
        foreach (GrQuestion q in ticket)
        {
            UiMenu menu = store.mFoodMenus[(int)q.mType];
            // The menu item at mIndex and the store's lookup must give the same texture, since the
            // cart is later counted by that texture.
            Assert.Same(menu.FindItemAt(q.mIndex).GetTexture(), store.GetItemTexture(q.mType, q.mIndex));
            for (int n = q.mNumberReq; n > 0; n--)
            {
                // The tab is clicked before every unit and its menu asserted visible; then the
                // food and a cart slot are clicked.
                Click(store.FindItem(sTabs[(int)q.mType]));
                Assert.True(menu._Visible);
                ClickAt(menu.GetMenuItemRect(q.mIndex));
                ClickAt(cart.GetMenuItemRect(slot++));
            }
        }
        PlayerLoop.RunFrames(5);

        // every question met, the cart holds the foods, the star is won and the popup asks to play again
        Assert.True(store._Questions[0].IsAllMet());
        Assert.True(store.FindItem("Check1").IsVisible());
        Assert.True(store.FindItem("Check2").IsVisible());
        for (int i = 0; i < 2; i++)
        {
            // Each food's placed count in the cart equals what its question asked for.
            Assert.Equal(wanted[i], cart.GetNumPlaced(store.GetItemTexture(ticket[i].mType, ticket[i].mIndex)));
        }
        Assert.Equal(1, store.mCompletedRounds);
        // The finished round counts as one completed round and one gold star for the store's
        // scene.
        Assert.Equal(1, SceneData.GetGoldStars("GroceryStore"));
        Assert.True(popup._Visible);

        // yes: a new ticket and an empty cart
        Click(popup.FindItem("BtnDBoxYes"));
        Assert.False(popup._Visible);
        // A first slot that takes clicks again and an unmet question show that the cart and ticket
        // were reset.
        Assert.True(cart.FindItemAt(0).IsInteractive());
        Assert.False(store._Questions[0].IsAllMet());
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
