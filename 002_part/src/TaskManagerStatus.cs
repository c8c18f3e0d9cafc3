using UnityEngine;

/// <summary>
/// Writes the quest system's status to the debug console (its "Show Task Status" command): the
/// task manager's state, the quest step, the status mode and every task in its list.
/// </summary>
public class TaskManagerStatus
{
    public static void Show()
    {
        UiConsole.WriteLine("---- Task manager state: " + TaskManager.pState);

        TaskManager manager = TaskManager.pInstance;

        if (manager == null)
        {
            UiConsole.WriteLine("---- No task manager");
            return;
        }

        UiConsole.WriteLine("---- Quest step: " + manager.pCurrQuestStep + (manager.pQuestStepActive ? " (active)" : "")
                            + ", status mode: " + manager.pStatusMode + ", offered: " + TaskManager.pOffered);

        if (manager.pTaskList == null || manager.pTaskList.Count == 0)
        {
            UiConsole.WriteLine("---- No tasks");
            return;
        }

        foreach (Task task in manager.pTaskList)
        {
            UiConsole.WriteLine("Task " + task.mTaskID + " " + task.mType
                                + (task.mbActive ? " active" : " inactive")
                                + ", done " + task.mCompletedQty
                                + (task.pCompleted ? ", completed" : ""));
        }
    }
}
