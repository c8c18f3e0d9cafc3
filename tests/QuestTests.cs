using UnityEngine;
using Xunit;

// Job 11: quests, NPC engagement and messages (TaskManager, Task, EngagementMgr, CoMessageSystem), run by a
// level's CoCommonLevel over the quest data of data/ (LevelData.bin, TaskData1-1.bin, the XM01 dialog bundle).
public class QuestTests : EngineTest
{
    private const string FRANK = "NPCs.unity3d/PfFranK";

    private NPCAvatar mFrank;
    private GameObject mAvatar;

    /// <summary>A new player in story mode at level 1, and the level as its scene holds it.</summary>
    private void StartLevel()
    {
        WiiFrameUpdate.pGameMode = GameMode.Story;
        ProductData.InitDefault();
        // the game's start loads these (ProductStartup)
        CoLevelData.Init();
        CoGlobalListing.Init();
        if (TaskManager.pInstance != null)
        {
            // the quest state of the last level played
            TaskManager.pInstance.KillAllTasks();
        }

        mAvatar = new GameObject("PfAvatar");
        mAvatar.AddComponent<AvAvatarController>();
        AvAvatar.Init();
        AvAvatar.pAvatarCam = new GameObject("PfAvatarCam");
        AvAvatar.pAvatarCam.AddComponent<CaAvatarCam>();
        UiBookPopUp popup = new GameObject("PfUiBookPopUp").AddComponent<UiBookPopUp>();
        popup._BadgeBoardAppearSnd = new SnSound();

        GameObject level = new GameObject("PfCommonLevel");
        GameObject toolbar = new GameObject("PfUiToolbar");
        toolbar.transform.parent = level.transform;
        toolbar.AddComponent<UiToolbar>();
        NPCManager npcs = level.AddComponent<NPCManager>();
        npcs._NPCInfo = new NPCManager.Info[0];
        AudioClip greeting = new AudioClip();
        greeting.name = "DlgFranGreet";
        npcs._NPCAudio = new[] { greeting };
        level.AddComponent<CoMessageSystem>();
        new GameObject("PfEngagementMgr").AddComponent<EngagementMgr>();

        GameObject frank = new GameObject("PfFranK");
        frank.transform.position = new Vector3(20f, 0f, 0f);
        frank.AddComponent<ObClickable>();
        mFrank = frank.AddComponent<NPCAvatar>();
        mFrank._Name = FRANK;

        level.AddComponent<CoCommonLevel>();
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pState == TaskManager.State.RUNNING && TaskManager.pInstance.IsQuestActive(), 60));
        AvAvatar.pState = AvAvatarState.IDLE;
    }

    private Task CurrentTask()
    {
        return TaskManager.pInstance.pTaskList.First.Value;
    }

    [Fact]
    public void NpcClickedStartsItsQuestAndTheQuestEndsWithRewardAndMessage()
    {
        StartLevel();
        Assert.Equal(0, TaskManager.pInstance.pCurrQuestStep);
        Assert.Equal(101u, CurrentTask().mTaskID);

        // the player clicks Frank: the avatar walks to him, and meeting him completes the first step
        mFrank.gameObject.GetComponent<ObClickable>().OnMouseEnter();
        mFrank.gameObject.GetComponent<ObClickable>().OnMouseUp();
        Assert.True(PlayerLoop.RunUntil(() => EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NORMAL, 200));
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pCurrQuestStep == 1, 30));
        Assert.True(ProductData.TaskComplete(101));
        Assert.Equal(102u, CurrentTask().mTaskID);
        Assert.True(PlayerLoop.RunUntil(() => EngagementMgr.pEngagementMgr.GetMode() == EngagementMode.NONE, 30));

        // Frank's game won reports the second step's task; the reward of the quest follows
        Assert.Same(CurrentTask(), TaskManager.CheckForTaskCompletion("NPCGame", FRANK));
        Assert.Equal(TaskCompletionType.QUEST_STEP_COMPLETED, TaskManager.GiveTaskReward());
        Assert.Equal(1, AvAvatarStatus.pExperience);
        Assert.Equal(-1, ProductData.pInstance.Step);
        Assert.Equal("DlgFranQuestEnd", TaskManager.pInstance.pQuestEndDlg);

        // Frank speaks the end of the quest, then the status display brings its reward message
        Assert.True(PlayerLoop.RunUntil(() => CoMessageSystem.pCurrentMessage != null
            && CoMessageSystem.pCurrentMessage.mDialog.name == "DlgFranReward", 60));
        Assert.Equal(AvAvatarState.STATUS, AvAvatar.pState);

        // then the next quest is offered with its intro message and begins when it has been heard
        Assert.True(PlayerLoop.RunUntil(() => CoMessageSystem.pCurrentMessage != null
            && CoMessageSystem.pCurrentMessage.mDialog.name == "DlgFranQuest2Intro", 300));
        Assert.True(PlayerLoop.RunUntil(() => TaskManager.pInstance.pTaskList.Count > 0, 30));
        Assert.Equal(201u, CurrentTask().mTaskID);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
