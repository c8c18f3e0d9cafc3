using System.Linq;
using UnityEngine;
using Xunit;

// Job 11: quests, NPC engagement and messages (TaskManager, Task, EngagementMgr, CoMessageSystem), and job 9, the
// backpack (UiBackpack, UiBackpackMenu) that a talk opens for a gift, run by a
// level's CoCommonLevel over the quest data of data/ (LevelData.bin, tsGlobalListing.bin, TaskData1-1.bin and 1-2, the
// TaskData files of levels 2 to 5, the XM01, XM02 and X2M01 to X5M01 dialog bundles), with the status popup and the
// catch task of data/Resources (PfUiBookPopUp, PfCatchTask).
public class QuestTests : StartupTest
{
    private const string FRANK = "NPCs.unity3d/PfFranK";
    private const string HOPS = "NPCs.unity3d/PfHopsK";
    private const string KISHA = "NPCs.unity3d/PfKishK";

    private static NPCAvatar sNpc;
    private HopsHideGame mHideGame;

    /// <summary>A new game's save data in story mode, as the game menu starts it.</summary>
    private static void NewPlayer()
    {
        WiiFrameUpdate.pGameMode = GameMode.Story;
        WsWebService.InitGameSaveData();
        ProductData.Init();
    }

    /// <summary>A player in story mode at level 1 who has done inMission quests, and the level as its scene holds it.</summary>
    private void StartLevel(int inMission)
    {
        NewPlayer();
        // as the end of a quest saves it: the quests done, none under way
        ProductData.pInstance.Mission = inMission;
        ProductData.pInstance.Step = -1;
        // the game's start loads these (ProductStartup)
        CoLevelData.Init();
        CoGlobalListing.Init();
        if (TaskManager.pInstance != null)
        {
            // the quest state of the last level played
            TaskManager.pInstance.KillAllTasks();
        }

        // the town, where the quests of level 1 are played
        Application.LoadLevel("Town");
        typeof(RsResourceManager).TypeInitializer.Invoke(null, null);

        new GameObject("PfAvatar").AddComponent<AvAvatarController>();
        AvAvatar.Init();
        // Frank, near where the player comes back from Hops's game
        GameObject level = Level(FRANK, new Vector3(3f, 0f, -7f), "DlgFran", "DlgHops");
        // Frank's group of things to catch, hidden until its quest step
        GameObject group = new GameObject("GrpFranCatch");
        for (int i = 0; i < 3; i++)
        {
            GameObject item = new GameObject("PfFranCatch0" + (i + 1));
            item.transform.parent = group.transform;
            item.AddComponent<Renderer>();
            item.AddComponent<ObCollect>();
            item.active = false;
        }
        // and Hops, whose hide and seek the town holds
        mHideGame = MiniGameJobTests.HideGame();

        level.AddComponent<CoCommonLevel>();
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pState == TaskManager.State.RUNNING, 60));
        PlayerLoop.RunFrame();
        AvAvatar.pState = AvAvatarState.IDLE;
    }

    /// <summary>A level's common object as its scene holds it: the avatar's camera, the toolbar with the count that
    /// a catch step shows on it and its backpack, the NPCs' speech, messages and engagements, and the NPC inNpc at inAt.</summary>
    private static GameObject Level(string inNpc, Vector3 inAt, params string[] inSpeech)
    {
        AvAvatar.pAvatarCam = new GameObject("PfAvatarCamera");
        AvAvatar.pAvatarCam.AddComponent<CaAvatarCam>();
        GameObject level = new GameObject("PfCommonLevel");
        UiItemInfo countBkg = JobUi.Item("BkgCatchCount", UiItemType.ITEM, 560, 20, 60, 60);
        UiItemInfo count = JobUi.Item("TxtCatchCount", UiItemType.TEXT, 570, 35, 40, 30);
        countBkg._Visible = false;
        count._Visible = false;
        UiToolbar toolbar = JobUi.Add<UiToolbar>("PfUiToolbar", countBkg, count);
        toolbar.transform.parent = level.transform;
        // its backpack, with the star's icon from the decor manager and the cursor manager's loading item
        JobUi.Backpack(toolbar.gameObject);
        DecorManager.DecorItem star = new DecorManager.DecorItem();
        star._Name = "PfItemGoldStar";
        star._Icon = JobUi.Tex("IcoGoldStar");
        new GameObject("PfDecorManager").AddComponent<DecorManager>()._ItemList = new[] { star };
        JobUi.Wake(JobUi.Add<UiCursorManager>("PfUiCursorManager", JobUi.Item("Loading", UiItemType.ITEM, 0, 0, 64, 64)), true);
        JobUi.Wake(toolbar, true);
        JobUi.NpcSpeech(level, inSpeech);
        level.AddComponent<CoMessageSystem>();
        new GameObject("PfEngagementMgr").AddComponent<EngagementMgr>();

        GameObject npc = new GameObject(inNpc.Substring("NPCs.unity3d/".Length));
        npc.transform.position = inAt;
        npc.AddComponent<ObClickable>();
        sNpc = npc.AddComponent<NPCAvatar>();
        sNpc._Name = inNpc;
        return level;
    }

    /// <summary>The game started to its menu, and the first slot's player loaded there.</summary>
    private static void LoadFirstSlot()
    {
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "GameMenu", 300));
        LoadSlot(1, false);
    }

    /// <summary>The game started, and the first slot's player at level index inLevel, as the map test makes one.</summary>
    private static void PlayerAtLevel(int inLevel)
    {
        StartGame();
        LoadFirstSlot();
        ProductData.pInstance.Level = inLevel;
    }

    /// <summary>The story goes on in inLevel, holding the NPC inNpc: the level starts, and the player clicks the NPC,
    /// whom its quest's step is to meet.</summary>
    private void MeetInLevel(string inLevel, string inNpc, string inSpeech)
    {
        WiiFrameUpdate.pGameMode = GameMode.Story;
        LevelStarted();
        RsResourceManager.LoadLevel(inLevel);
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == inLevel, 300));
        Level(inNpc, new Vector3(20f, 0f, 0f), inSpeech).AddComponent<CoCommonLevel>();
        Assert.True(PlayerLoop.RunUntil(() => AvAvatar.pState == AvAvatarState.FREE && !WiiLoadingScreen.pActive, 300));
        Assert.Equal("Meet", CurrentTask().mType);
        ClickNpc();
    }

    // the pointer over the NPC and the click released there (stand-in picking sends nothing)
    private static void ClickNpc()
    {
        ObClickable clickable = sNpc.gameObject.GetComponent<ObClickable>();
        clickable.OnMouseEnter();
        clickable.OnMouseUp();
    }

    private static Task CurrentTask()
    {
        return TaskManager.pInstance.pTaskList.First.Value;
    }

    [Fact]
    public void LevelOnesQuestsArePlayedThroughByMeetingFrankWinningHopssGameDeliveringTheStarAndCatching()
    {
        StartLevel(0);
        Assert.Equal(0, TaskManager.pInstance.pCurrQuestStep);
        Assert.Equal(101u, CurrentTask().mTaskID);

        // the player clicks Frank: the avatar walks to him, and meeting him completes the first step
        ClickNpc();
        Assert.True(PlayerLoop.RunUntil(() => EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL, 200));
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pCurrQuestStep == 1, 30));
        Assert.True(ProductData.TaskComplete(101));
        Assert.Equal(102u, CurrentTask().mTaskID);
        Assert.True(PlayerLoop.RunUntil(() => EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NONE, 30));

        // the second step is Hops's game: the player comes to it, Hops hides and is found, and the game reports its win
        UiGenericDB db = mHideGame._ConfirmDialogBox.GetComponent<UiGenericDB>();
        mHideGame.gameObject.active = true;
        Assert.True(PlayerLoop.RunUntil(() => db._Visible, 60));
        MiniGameJobTests.Click(db.FindItem("YesBtn"));
        string place = Application.LoadedLevels.Last();
        GameObject marker = new GameObject("PfMarker_HopsHide" + place.Substring("GrpHopsHide".Length));
        marker.transform.parent = new GameObject(place).transform;
        marker.transform.position = new Vector3(30f, 0f, 30f);
        Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("PfHopsK").transform.position == marker.transform.position, 10));
        AvAvatar.pObject.transform.position = new Vector3(29f, 0f, 29f);
        PlayerLoop.RunFrame();
        Assert.True(CurrentTask().pCompleted);

        // the game left, the step ends: Frank, near the player, offers the third step in person and gives the star it
        // asks for; the talk waits for it, and the toolbar's backpack opens on its gift page
        Assert.True(PlayerLoop.RunUntil(() => db._Visible && MiniGameJobTests.LastClip("VO_Pool") == "DlgHopsKHidePlayAgain", 120));
        MiniGameJobTests.Click(db.FindItem("NoBtn"));
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pCurrQuestStep == 2, 10));
        Assert.Equal(103u, CurrentTask().mTaskID);
        Assert.True(PlayerLoop.RunUntil(() => MiniGameJobTests.LastClip("VO_Pool") == "DlgFranStarOffer", 30));
        UiBackpack backpack = AvAvatar.pToolbar.GetComponent<UiBackpack>();
        Assert.True(PlayerLoop.RunUntil(() => backpack.enabled, 100));
        Assert.True(InventoryData.FindItem("PfItemGoldStar") >= 0);
        Assert.Equal(0, AvAvatarStatus.pExperience);

        // the player hands Frank the star: he thanks for it, and the step and the quest end
        UiBackpackMenu menu = backpack.GetComponent<UiBackpackMenu>();
        PlayerLoop.RunFrames(2);
        MiniGameJobTests.Click(menu.GetMenuItemRect(0));
        Assert.True(PlayerLoop.RunUntil(() => MiniGameJobTests.LastClip("VO_Pool") == "DlgFranStarThanks", 300));
        Assert.True(InventoryData.FindItem("PfItemGoldStar") < 0);
        Assert.True(PlayerLoop.RunUntil(() => AvAvatarStatus.pExperience == 1, 300));
        Assert.Equal(-1, ProductData.pInstance.Step);
        Assert.Equal("DlgFranQuestEnd", TaskManager.pInstance.pQuestEndDlg);

        // Frank, in the talk, speaks the end of the quest to the player
        Assert.True(PlayerLoop.RunUntil(() => MiniGameJobTests.LastClip("VO_Pool") == "DlgFranQuestEnd", 30));
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pQuestEndDlg == "", 30));

        // the status popup (the level holds none: data/Resources gives it) shows the level's book at its first quest
        UiBookPopUp popup = GameObject.Find("PfUiBookPopUp").GetComponent<UiBookPopUp>();
        Assert.True(PlayerLoop.RunUntil(() => popup._Visible, 30));
        Assert.Equal("StageLevel01_01", popup.FindItem("StatusImage").GetTexture().name);

        // then the next quest is offered with its intro message and begins when it has been heard
        Assert.True(PlayerLoop.RunUntil(() => CoMessageSystem.pCurrentMessage != null
            && CoMessageSystem.pCurrentMessage.mDialog.name == "DlgFranQuest2Intro", 300));
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pTaskList.Count > 0, 30));
        Assert.Equal(201u, CurrentTask().mTaskID);
        Assert.False(popup._Visible);

        // the talks over, the avatar and the world take input again: the player clicks Frank, whom the second
        // quest's first step is to meet
        Assert.True(PlayerLoop.RunUntil(() => EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NONE, 300));
        ClickNpc();
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pCurrQuestStep == 1, 300));
        Assert.Equal(202u, CurrentTask().mTaskID);

        // its next step is a catch: Frank's group comes out, and the toolbar counts what is left to catch
        Transform group = GameObject.Find("GrpFranCatch").transform;
        UiToolbar toolbar = AvAvatar.pToolbar.GetComponent<UiToolbar>();
        UiText count = (UiText)toolbar.FindItem("TxtCatchCount");
        Assert.True(toolbar.FindItem("BkgCatchCount").IsVisible() && count.IsVisible());
        Assert.Equal("3", count.GetText());
        Assert.True(group.GetChild(2).gameObject.active);
        // each one touched is caught (stand-in physics hits nothing: the touch the engine would report is sent here)
        group.GetChild(0).gameObject.SendMessage("OnTriggerEnter", null);
        Assert.Equal("2", count.GetText());
        Assert.False(group.GetChild(0).renderer.enabled);
        group.GetChild(1).gameObject.SendMessage("OnTriggerEnter", null);
        Assert.Equal(1, AvAvatarStatus.pExperience);

        // the last one caught completes the step, which ends the quest; the count leaves the toolbar
        group.GetChild(2).gameObject.SendMessage("OnTriggerEnter", null);
        Assert.Equal(2, AvAvatarStatus.pExperience);
        Assert.Equal(-1, ProductData.pInstance.Step);
        PlayerLoop.RunFrame();
        Assert.Null(GameObject.Find("PfCatchTask"));
        Assert.False(count.IsVisible());
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void APlayerSavedAtLevelTwoIsContinuedAfterARestartAndPlaysLevelTwosQuestToLevelThree()
    {
        // the first slot's player at level 2, saved; the console restarted, and the slot continued in story mode
        PlayerAtLevel(1);
        ForceSave();
        Restart();
        LoadFirstSlot();
        int pets = ProductData.pInstance.UnlockedPets;

        // its last scene starts with level 2's quest, and meeting Frank there ends it
        MeetInLevel(ProductData.pInstance.LastScene, FRANK, "DlgFran");
        Assert.True(PlayerLoop.RunUntil(() => MiniGameJobTests.LastClip("VO_Pool") == "DlgFranLevel2Meet", 300));
        Assert.True(PlayerLoop.RunUntil(() => AvAvatarStatus.pLevel == 2, 600));
        Assert.Equal(pets + 1, ProductData.pInstance.UnlockedPets);

        // level 3's quest is offered by Hops, whose game it is: he is not in the neighborhood, so his offer is heard
        // as a message, and it gives the player nothing
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pTaskList.Count > 0, 300));
        Assert.Equal(3101u, CurrentTask().mTaskID);
        Assert.True(PlayerLoop.RunUntil(() => CoMessageSystem.pCurrentMessage != null
            && CoMessageSystem.pCurrentMessage.mDialog.name == "DlgHopsLevel3Offer", 300));
        Assert.True(InventoryData.FindItem("PfItemGoldStar") < 0);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void LevelFivesLastQuestCompletesThePlayThrough()
    {
        // the first slot's player at level 5 goes to the jungle, where Kisha is to be met
        PlayerAtLevel(4);
        MeetInLevel("Jungle", KISHA, "DlgKish");
        Assert.True(PlayerLoop.RunUntil(() => ProductData.pInstance.PlayThrough == 1, 600));
        Assert.Equal(0, ProductData.pInstance.Level);
        // the experience the first level needs: its tfExp, one a quest
        Assert.Equal(2, AvAvatarStatus.pExperienceNeeded);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TaskCompletesOnlyOnTheObjectiveOfItsType()
    {
        NewPlayer();
        TaskManager.Init();
        TaskManager.pInstance.KillAllTasks();
        TaskData.Uninit();
        TaskData.Init(1, 1);
        Assert.True(PlayerLoop.RunUntil(() => TaskData.pIsReady, 10));

        // outside a quest, tasks set up are active at once
        Task game = TaskManager.pInstance.SetUpAndBeginTask(102);
        Task delivery = TaskManager.pInstance.SetUpAndBeginTask(103);
        Task build = TaskManager.pInstance.SetUpAndBeginTask(104);
        Assert.True(game.mbActive && delivery.mbActive && build.mbActive);
        Assert.Null(TaskManager.pInstance.SetUpAndBeginTask(999));

        // another type's event, another NPC or another item completes nothing
        Assert.Null(TaskManager.CheckForTaskCompletion("Meet", FRANK, "", ""));
        Assert.Null(TaskManager.CheckForTaskCompletion("NPCGame", FRANK));
        Assert.Null(TaskManager.CheckForTaskCompletion("Delivery", "GenericPlant", FRANK));
        Assert.Null(TaskManager.CheckForTaskCompletion("Delivery", "PfItemGoldStar", "NPCs.unity3d/PfCJK"));
        Assert.Null(TaskManager.CheckForTaskCompletion("Build", "GenericDecor", "PfMarker_MyHouse", 2u));

        // a build is done when as many items as asked are built at its place
        Assert.Null(TaskManager.CheckForTaskCompletion("Build", "GenericPlant", "PfMarker_MyHouse", 1u));
        Assert.Same(build, TaskManager.CheckForTaskCompletion("Build", "GenericPlant", "PfMarker_MyHouse", 2u));
        Assert.Same(delivery, TaskManager.CheckForTaskCompletion("Delivery", "PfItemGoldStar", FRANK));
        Assert.Same(game, TaskManager.CheckForTaskCompletion("NPCGame", HOPS));

        // completed, it is kept in the save and reports no more
        Assert.True(ProductData.TaskComplete(102) && ProductData.TaskComplete(103) && ProductData.TaskComplete(104));
        Assert.Null(TaskManager.CheckForTaskCompletion("NPCGame", HOPS));
    }

    [Fact]
    public void StepsRunInOrder()
    {
        StartLevel(0);

        // the second step's event, while the first step runs, completes nothing
        Assert.Null(TaskManager.CheckForTaskCompletion("NPCGame", HOPS));
        Assert.Equal(TaskCompletionType.NO_COMPLETION, TaskManager.GiveTaskReward());
        Assert.Equal(0, ProductData.pInstance.Step);

        // the first step done, the second one's task is set up and the step saved
        Assert.NotNull(TaskManager.CheckForTaskCompletion("Meet", FRANK, "", ""));
        Assert.Equal(TaskCompletionType.QUEST_STEP_COMPLETED, TaskManager.GiveTaskReward());
        Assert.Equal(1, ProductData.pInstance.Step);
        Assert.Equal(102u, CurrentTask().mTaskID);
        Assert.Single(TaskManager.pInstance.pTaskList);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void CompletedQuestIsNotOfferedAgain()
    {
        // the first quest done: the level starts with the second one's intro
        StartLevel(1);
        Assert.Equal(1, TaskManager.pInstance.pQuestDataRec.pIndex);
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pTaskList.Count > 0, 30));
        Assert.Equal(201u, CurrentTask().mTaskID);

        // both done: the level has no more quests and the player goes on to the next level, no further, whose quest
        // begins
        PlayerLoop.Reset();
        StartLevel(2);
        Assert.Equal(1, AvAvatarStatus.pLevel);
        Assert.Equal(0, AvAvatarStatus.pExperience);
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pTaskList.Count > 0, 30));
        Assert.Equal(2101u, CurrentTask().mTaskID);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
