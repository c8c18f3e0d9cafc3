/*
 * Registers four debug console commands with UiConsole when the component starts. They jump to a
 * quest, step or avatar level, force a task to complete, kill all tasks, or show task status. Each
 * is a nested UiConsole.Command whose Execute reads the typed arguments and calls
 * TaskManager.pInstance. One-based numbers the user types are turned into zero-based indices. Only
 * SetQuest and CompleteTask override Help.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TaskConsoleCommands : MonoBehaviour
{
    private class SetQuest : UiConsole.Command
    {
        public SetQuest()
            : base("Set Quest")
        {
        }

        public override string Help()
        {
            return "Set Quest <quest index> [<quest step num>] - or - Set Quest Step | Level <quest step num> | <quest level num>";
        }

        public override void Execute(string[] args)
        {
            if (args != null && args.Length > 0 && TaskManager.pInstance != null)
            {
                // Every task is killed before the arguments are checked, so a rejected step or
                // level still leaves no task running.
                TaskManager.pInstance.KillAllTasks();

                // Keywords match by prefix, so "s" or "ste" select Step and "l" selects Level. A
                // number such as "3" matches neither keyword and falls through to the quest index
                // branch.
                if ("Step".StartsWith(args[0], StringComparison.CurrentCultureIgnoreCase))
                {
                    if (args.Length > 1)
                    {
                        // Input is one-based: "1" becomes step 0, and anything that yields 0 or
                        // less is rejected.
                        int step = UtStringUtil.ParseForNumber<int>(args[1], 0) - 1;
                        if (step < 0)
                        {
                            UiConsole.WriteLine("ERROR: Invalid quest step " + args[1]);
                        }
                        else
                        {
                            // Restarts the quest already stored in AvAvatarStatus.pExperience at
                            // the chosen step. The step is parsed again here with int.Parse and
                            // NumberStyles.Number.
                            TaskManager.pInstance.StartQuest(AvAvatarStatus.pExperience, int.Parse(args[1], System.Globalization.NumberStyles.Number) - 1);
                        }
                    }
                    return;
                }

                if ("Level".StartsWith(args[0], StringComparison.CurrentCultureIgnoreCase))
                {
                    if (args.Length > 1)
                    {
                        int level = UtStringUtil.ParseForNumber<int>(args[1], 0) - 1;
                        if (level >= 0)
                        {
                            // Only a zero result from CanChangeToLevel changes the level. For
                            // example, "Level 3" sets pLevel to 2 when allowed, and any other
                            // result reaches the error message.
                            int results = AvAvatarStatus.CanChangeToLevel(level);
                            if (0 == results)
                            {
                                AvAvatarStatus.pLevel = level;
                                TaskManager.pInstance.StartNextQuest();
                                return;
                            }
                        }
                        UiConsole.WriteLine("ERROR: Invalid quest level " + args[1]);
                    }
                    return;
                }

                // Neither keyword matched, so the first argument is a one-based quest index: "Set
                // Quest 4" stores 3 in pExperience.
                int quest = UtStringUtil.ParseForNumber<int>(args[0], 0) - 1;
                if (quest < 0)
                {
                    UiConsole.WriteLine("ERROR: Invalid quest " + args[0]);
                }
                else
                {
                    // pExperience is written before the step is checked, so an invalid step still
                    // leaves the quest index changed.
                    AvAvatarStatus.pExperience = quest;

                    if (args.Length > 1)
                    {
                        int step = UtStringUtil.ParseForNumber<int>(args[1], 0) - 1;
                        if (step < 0)
                        {
                            UiConsole.WriteLine("ERROR: Invalid quest step " + args[1]);
                        } 
                        else 
                        {
                            TaskManager.pInstance.StartQuest(AvAvatarStatus.pExperience, step);
                        }
                    }
                    else
                    {
                        TaskManager.pInstance.StartNextQuest();
                    }
                }
            }
        }
    }

    private class CompleteTask : UiConsole.Command
    {
        public CompleteTask()
            : base("Force Task Completion")
        {
        }

        public override string Help()
        {
            return "Force Task Completion [<task ID>]";
        }

        public override void Execute(string[] args)
        {
            if (TaskManager.pInstance != null)
            {
                // Zero means no ID was given, and the loop then completes the first task in the
                // list.
                uint taskID = 0;
                if (args != null && args.Length > 0)
                {
                    taskID = UtStringUtil.ParseForNumber<uint>(args[0], 0);
                }

                LinkedList<Task> taskList = TaskManager.pInstance.pTaskList;
                if (null != taskList)
                {
                    foreach (Task task in taskList)
                    {
                        // At most one task is completed per call, because the loop returns on the
                        // first match.
                        if (taskID == 0 || task.mTaskID == taskID)
                        {
                            task.pCompleted = true;
                            TaskManager.GiveTaskReward();
                            UiConsole.WriteLine("Task " + task.mTaskID + " completed");
                            return;
                        }
                    }
                }

                // Also reached when the list is null or holds no match. With no ID given, the
                // message shows 0.
                UiConsole.WriteLine("ERROR: Task not found with ID " + taskID);
            }
            else
            {
                UiConsole.WriteLine("ERROR: TaskManager not ready.");
            }
        }
    }

    private class KillAllTasks : UiConsole.Command
    {
        public KillAllTasks()
            : base("Kill All Tasks")
        {
        }

        public override void Execute(string[] args)
        {
            if (TaskManager.pInstance != null)
            {
                TaskManager.pInstance.KillAllTasks();
            }
        }
    }

    private class ShowStatus : UiConsole.Command
    {
        public ShowStatus()
            : base("Show Task Status")
        {
        }

        public override void Execute(string[] args)
        {
			TaskManagerStatus.Show();
        }
    }

    /// <summary>
    /// The commands become available only once this component has started in a scene.
    /// </summary>
    void Start()
    {
        UiConsole.AddCommand(new SetQuest());
		UiConsole.AddCommand(new CompleteTask());
		UiConsole.AddCommand(new KillAllTasks());
		UiConsole.AddCommand(new ShowStatus());
    }
}
