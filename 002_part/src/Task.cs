using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One task record in play: reads its data, sets up the scene objects it needs, checks completion
/// events against its objective and cleans up.
/// </summary>
public class Task
{
    /// <summary>
    /// 20 feet is 6.096 meters, so the default squared range is about 37.16 square meters.
    /// </summary>
    public const float DEFAULT_RANGE = 20.0f * 0.3048f;     // convert feet into meters
    public const float DEFAULT_RANGE_SQ = DEFAULT_RANGE * DEFAULT_RANGE;

    /// <summary>
    /// uint.MaxValue marks "no task"; pCompleted reads false and ignores writes while it holds.
    /// </summary>
    public uint mTaskID = uint.MaxValue;		// Unique ID for task
    public string mType = "";					// Type of task: Transport, Delivery, Build, Catch, Meet, Visit
    public UtData.Record mTaskRecord = null;	// Record containing all the task info
    public int mNumOffers = 0;					// Number of NPCs that will render offers
    public bool mbActive = false;				// Task has been activated
    public bool mbHintsActive = false;			// Hints have been offered as part of activating task
    public int mCompletedQty = 0;				// Number of completed sub-task items.
    public bool mbTutorialTask = false;
    public GameObject mObjectiveNpcObj = null;
    public string mObjectiveNpcTypeKey = "";
    public AudioClip mObjectiveNpcVO = null;
    public string mObjectiveMouthAnim = "";
    public string mOffererNPCType = "";
    public GameObject mGroup = null;
    public string mTableID = "";				// for tutorial tables

    public Task()
    {
        ClearInfo();
    }

    #region Utility

    public bool pCompleted
    {
        get
        {
            if (mTaskID == uint.MaxValue)
            {
                return false;
            }

            // Completion is kept in product data by ID, not in this object, so it survives
            // ClearInfo and new Task instances.
            return ProductData.TaskComplete((int)mTaskID);
        }

        set
        {
            // Setting false never clears a completion; only true is passed on.
            if (value &&
                mTaskID != uint.MaxValue)
            {
                ProductData.CompleteTask((int)mTaskID);
            }
        }
    }

    /// <summary>
    /// Leaves mTaskID and mTaskRecord untouched, so a cleared task still answers pCompleted for its
    /// old ID.
    /// </summary>
    public void ClearInfo()
    {
        mbActive = false;
        mbHintsActive = false;
        mType = "";
        mNumOffers = 0;
        mCompletedQty = 0;
        mObjectiveNpcObj = null;
        mObjectiveNpcTypeKey = "";
        mObjectiveNpcVO = null;
        mbTutorialTask = false;
        mOffererNPCType = "";
        mGroup = null;
        mTableID = "";
    }
    #endregion Utility

    #region Content Management

    /// <summary>
    /// Loads the record for the ID, reads the objective, sets up NPCs and pets, then either
    /// completes a pending saved completion or activates the task.
    /// </summary>
    public UtStatus SetUpAndBegin(uint taskID)
    {
        Debug.Log(">>>>>>>>>>>> TASK: SETUP NEW TASK ID: " + taskID);
        // Get the record
        mTaskID = taskID;
        int index = TaskData.GetRecordIndex(mTaskID);
        // mTaskID is already set even when the record is missing, so pCompleted still reflects
        // this ID.
        if (index == -1)
        {
            return (UtStatus.NOT_FOUND);
        }
        mTaskRecord = new UtData.Record(TaskData.pData, TaskData.pContainer, index);

        // Get the task type
        mType = mTaskRecord.GetValue<String>("tfTaskType");
        Debug.Log(">>>>>>>>>>>> TASK: TASK TYPE: " + mType);
        
        // Get the objective stuff
        UtData objectiveValue = mTaskRecord.GetValue<UtData>("tsObjective");
        mObjectiveNpcTypeKey  = objectiveValue.GetValue<String>(null, "tfObjectiveNPC", 0);
        Debug.Log(">>>>>>>>>>>> TASK: OBJECTIVE NPC KEY: " + mObjectiveNpcTypeKey);
        String ObjectiveNPCVO = objectiveValue.GetValue<String>(null, "tfObjectiveNPCVO", 0);
        mObjectiveNpcVO = (true == TaskData.ValidateResourceID(ObjectiveNPCVO)) ? TaskManager.pInstance.GetQuestDialog(ObjectiveNPCVO) : null;
        Debug.Log(">>>>>>>>>>>> TASK: OBJECTIVE NPC VO: " + ObjectiveNPCVO);
        String ObjectiveMouthAnim = objectiveValue.GetValue<String>(null, "tfMouthAnim", 0);
        // A missing mouth anim falls back to "Talk"; an empty string is kept as it is.
        mObjectiveMouthAnim = (null != ObjectiveMouthAnim) ? ObjectiveMouthAnim : "Talk";
        Debug.Log(">>>>>>>>>>>> TASK: OBJECTIVE MOUTH ANIM: " + mObjectiveMouthAnim);

        UtData npcData = mTaskRecord.GetValue<UtData>("tsNPCSetup");
        // Only the NPC setup counts toward offers; pets are set up but not counted.
        mNumOffers = TaskManager.pInstance.SetUpNPCs(npcData, false);
        // Pet support
        UtData petData = mTaskRecord.GetValue<UtData>("tsPetSetup");
        TaskManager.pInstance.SetUpNPCs(petData, true);

        // Try to find the objective NPC
        mObjectiveNpcObj = (true == TaskData.ValidateResourceID(mObjectiveNpcTypeKey)) ? NPCManager.FindNPC(mObjectiveNpcTypeKey) : null;

        //We need to check to see if this one has a completion parameter set, and some sub data has been passed in
        string taskType = "";
        string value1 = "";
        bool bOffer = true;
        // A completion saved in player prefs finishes the task at once, with no offers, before
        // motivators get a turn.
        if (true == this.ProcessPendingTaskCompletion())
        {
            mNumOffers = 0;
            mbActive = true;
            return UtStatus.SUCCESS;
        }

        // Give the Introduced Motivator a chance to claim the offer.
        if (TaskManager.pInstance.pStatusMode == TaskManager.TaskSTATUSMODES.Motivators)
        {
            bOffer = TaskManager.pInstance.IM_Offer(TaskData.pData, TaskData.pContainer, index, out taskType, out value1, this);
        }

        if (bOffer == true)
        {
            // Sponsored Motivators
            mNumOffers = 0;
        }

        // Activates straight away when nothing offers the task and no quest is running, or when
        // the motivator took the offer.
        if ((0 == mNumOffers &&
            false == TaskManager.pInstance.IsQuestActive()) ||
            bOffer == true)
        {
            this.ActivateTask();
        }

        return UtStatus.SUCCESS;
    }

    /// <summary>
    /// Turns on scene objects and sets reward globals for this task type; most work happens only
    /// when the setup world matches the current level.
    /// </summary>
    public UtStatus SetUpType()
    {
        UtData objective = mTaskRecord.GetValue<UtData>("tsObjective");
        UtData setup = mTaskRecord.GetValue<UtData>("tsTaskSetup");

        String objLocKey = objective.GetValue<String>(null, "tfObjectiveLocation", 0);
        Debug.Log(">>>>>>>>>>>> TASK: OBJECTIVE LOCATION KEY: " + objLocKey);
        String objItemKey = objective.GetValue<String>(null, "tfObjectiveItem", 0);
        Debug.Log(">>>>>>>>>>>> TASK: OBJECTIVE ITEM KEY: " + objItemKey);
        String worldKey = (null == setup) ? "" : setup.GetValue<String>(null, "tfSetupWorldLevel", 0);
        Debug.Log(">>>>>>>>>>>> TASK: SETUP WORLD: " + worldKey);

        // Cache level.
        String curLevel = RsResourceManager.pCurrentLevel;

        // Clear out the reward type
        GridManager.pRewardItem = "";
        // Both reward globals are cleared first so a previous task's reward does not carry over to
        // a type that sets none.
        LhLessonMenu.pTaskReward = "";

        // Find children - these are objects that will be on and off in the level scene - they will be turned on and off when setting up and cleaning up the task.
        if ((null != setup) && 
            mType != "Catch" &&
            mType != "GridPlay" &&
            mType != "ActionGame" &&
            worldKey == curLevel)
        {
            // Catch, GridPlay and ActionGame are skipped here; Catch finds its own group below
            // with catch handling attached.
            String setupDataKey = (null == setup) ? "" : setup.GetValue<String>(null, "tfSetupData", 0);
            if (true == TaskData.ValidateResourceID(setupDataKey))
            {
                mGroup = GameObject.Find(setupDataKey);
                if (null != mGroup)
                {
                    mGroup.SetActiveRecursively(true);
                }
            }
        }

        // Setup Build Task
        if (mType == "Build")
        {
            String objWorldKey = objective.GetValue<String>(null, "tfObjectiveWorldLevel", 0);
            // Check if this is the correct level to do this kind of stuff on
            if (curLevel == objWorldKey)
            {
                // check if objective has BUILD TABLE
                if (objective.HasKey(null, "tfObjectiveTable"))
                {
                    String buildKey = objective.GetValue<String>(null, "tfObjectiveTable", 0);
                    mTableID = (true == TaskData.ValidateResourceID(buildKey)) ? buildKey : "";
                }
            }
        }

        // Setup Catch Task
        else if (mType == "Catch")
        {
            if (worldKey == curLevel)
            {
                // Find all objects that must be caught.
                String setupDataKey = setup.GetValue<String>(null, "tfSetupData", 0);
                if (true == TaskData.ValidateResourceID(setupDataKey))
                {
                    mGroup = GameObject.Find(setupDataKey);
                    if (null != mGroup)
                    {
                        mGroup.SetActiveRecursively(true);
                        // The number of children in the group is the number of items to catch,
                        // also used as the default goal in CheckForCompletion.
                        mCompletedQty = mGroup.transform.childCount;

                        // create the catch task object
                        GameObject catchTaskObj = GameObject.Find("PfCatchTask");
                        
                        if (catchTaskObj == null)
                        {
                            catchTaskObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PfCatchTask"));
                            // if that worked, name it so can find it later and
                            if (null != catchTaskObj)
                            {
                                catchTaskObj.name = "PfCatchTask";
                            }
                        }
                        if (null != catchTaskObj)
                        {
                            // have to set it up for this task
                            CatchTask catchTask = (CatchTask)catchTaskObj.GetComponent(typeof(CatchTask));

                            UtDebug.Assert(null != catchTask);
                            catchTask.SetupForTask(mCompletedQty);

                            // Assign this task object to each of the collect objects
                            IEnumerator e = mGroup.transform.GetEnumerator();
                            while (e.MoveNext())
                            {
                                Transform child = (Transform)e.Current;
                                ObCollect coll = (ObCollect)child.GetComponent(typeof(ObCollect));
                                if (coll)
                                {
                                    // Each collectable reports to the shared catch object rather
                                    // than to this task.
                                    coll._MessageObject = catchTaskObj;
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("ERROR: UNABLE TO FIND CATCH SETUP GROUP IN WORLD: " + setupDataKey);
                    }
                }
            }
        }

        // Setup Tutorial Task
        else if (mType == "Tutorial")
        { 
            String objWorldKey = objective.GetValue<String>(null, "tfObjectiveWorldLevel", 0);
            // Check if this is world where needed items may be found

            if (!TaskData.ValidateResourceID(objWorldKey) || curLevel == objWorldKey)
            {
                // find tutorials
                String tutorialKey = objective.GetValue<String>(null, "tfObjectiveTutorial", 0);
                UtDebug.Assert(TaskData.ValidateResourceID(tutorialKey));
            }
        }

        // Build playtimes
        else if (mType == "GridPlay")
        {
            String moodKey = objective.GetValue<String>(null, "tfObjectiveMood", 0);
            GridManager.pRewardItem = moodKey;
        }
        else if (mType == "ActionGame")
        {
            if (worldKey == curLevel)
            {
            }
        }
        else if (mType == "LearningGame")
        {
            LhLessonMenu.pTaskReward = objItemKey;
        }

        // tutorial tables
        UtData tutorialTableValue = mTaskRecord.GetValue<UtData>("tsTutorialTable");
        if (null != tutorialTableValue)
        {
            String tutorialTableKey = tutorialTableValue.GetValue<String>(null, "tfTableNsName", 0);
            if (TaskData.ValidateResourceID(tutorialTableKey))
            {
                String tableWorldKey = tutorialTableValue.GetValue<String>(null, "tfWorldLevel", 0);
                if (TaskData.ValidateResourceID(tableWorldKey))
                {
                    if (curLevel == tableWorldKey)
                    {
                    }
                }
            }
        }

        return UtStatus.SUCCESS;
    }

    /// <summary>
    /// Removes the catch object and hides the task group's children.
    /// </summary>
    public UtStatus CleanUpType()
    {
        if (mType == "Catch")
        {
            // turn off catching thing
            GameObject catchTaskObj = GameObject.Find("PfCatchTask");
            if (null != catchTaskObj)
            {
                CatchTask catchTask = (CatchTask)catchTaskObj.GetComponent(typeof(CatchTask));

                UtDebug.Assert(null != catchTask);
                catchTask.CleanUp();
                UnityEngine.Object.Destroy(catchTaskObj);
            }
        }
        if (null != mGroup)
        {
            // Deactivates every child, then turns just the root back on, so the group stays found
            // by name while its contents are hidden.
            mGroup.SetActiveRecursively(false);
            mGroup.active = true;
            mGroup = null;
        }

        return UtStatus.SUCCESS;
    }

    /// <summary>
    /// Polls Visit and NPCVisit tasks for arrival; other types complete only through
    /// CheckForCompletion.
    /// </summary>
    public UtStatus Update()
    {
        if (mType == "Visit" ||
            mType == "NPCVisit")
        {
            UtData objectiveValue = mTaskRecord.GetValue<UtData>("tsObjective");

            // Make sure we are in the correct level
            String objWorldKey = objectiveValue.GetValue<String>(null, "tfObjectiveWorldLevel", 0);
            UtDebug.Assert(TaskData.ValidateResourceID(objWorldKey), "OBJECTIVE WORLD IS NULL.");
            String curLevel = RsResourceManager.pCurrentLevel;
            if (curLevel == objWorldKey)
            {
                // Determine if we have reached destination
                bool bReached = false;
                String objLocKey = objectiveValue.GetValue<String>(null, "tfObjectiveLocation", 0);
                
                if (TaskData.ValidateResourceID(objLocKey))
                {
                    GameObject objLocObj = GameObject.Find(objLocKey);
                    // make sure we can find the thing
                    if (null != objLocObj)
                    {
                        // Get location and range
                        float rangeSq = DEFAULT_RANGE_SQ;
                        float range = objectiveValue.GetValue<float>(null, "tfObjectiveRange", 0);
                        // A range of 0 means none was given and the 20 foot default applies; any
                        // other value is read as feet.
                        if (0.0f != range)
                        {
                            range *= 0.3048f; // convert feet to meters
                            rangeSq = range * range;
                        }

                        GameObject visitorObj = null;
                        if (mType == "Visit")
                        {
                            visitorObj = AvAvatar.pObject;
                        }
                        else if (mType == "NPCVisit")
                        {
                            visitorObj = NPCManager.FindNPC(mObjectiveNpcTypeKey);
                            if (null == visitorObj)
                            {
                                // The visiting NPC may not have spawned yet; returning here just
                                // tries again next update.
                                return (UtStatus.SUCCESS);
                            }
                        }
                        // compare visitor to location
                        UtDebug.Assert(null != visitorObj);

                        // Calculate the distance squared to the target
                        Vector3 locPos = objLocObj.transform.position;
                        Vector3 visitorPos = visitorObj.transform.position;
                        Vector3 distPos = visitorPos - locPos;
                        float distSq = distPos.sqrMagnitude;
                        // check if distance is W/I range
                        bReached = (distSq < rangeSq);
                    }
                    else
                    {
                        Debug.LogError("ERROR: UNABLE TO FIND OBJECTIVE LOCATION IN WORLD: " + objLocKey);
                    }
                }
                else 
                {
                    // There is no objective location - so, no reqt to be near anything.
                    // check if we're indoors
                    String objInteriorKey = objectiveValue.GetValue<String>(null, "tfObjectiveInterior", 0);
                    // An interior key with no location never completes here; only a location-free,
                    // interior-free visit counts on arrival in the level.
                    if (TaskData.ValidateResourceID(objInteriorKey))
                    {
                    }
                    else
                    {
                        // just visiting the level satisfies this.
                        bReached = true;
                    }
                }

                // Did we complete the visit?
				// WARNING: completion message is not being consumed if not in avatar mode, because toolbar is there to close open windows for the player.
				if (AvAvatar.pToolbar != null && AvAvatar.pToolbar.active)
				{
	                // Only while the avatar toolbar is up, so completion waits until the player is
	                // back in avatar mode.
	                if (mbActive && 
						false == pCompleted &&
	                    bReached)
	                {
	                    pCompleted = true;
	                    Debug.Log("Task " + mTaskID + " marked for completion by VisitTask update.");
		                
						// Did this task start an engagement that we want to move the player to after it is completed?
		                if (TaskData.ValidateResourceID(EngagementMgr.mStartEngagement))
		                {
		                    GameObject npcObj = NPCManager.FindNPC(EngagementMgr.mStartEngagement);
		                    if (null != npcObj)
		                    {
		                        // set the player up by this npc.
		                        AvAvatar.TeleportToNPC(npcObj, true);
		                    }
		                    // clear the global engagement.
		                    EngagementMgr.mStartEngagement = "";
		                }
						// Give reward
		                TaskManager.GiveTaskReward();
					}
	            }
            }
        }
	
        return (UtStatus.SUCCESS);

    }

    public UtStatus End()
    {
        // Clean up choice boards
        CleanUpType();
        // Retract all the offers associated with this task.
        UtData npcData = mTaskRecord.GetValue<UtData>("tsNPCSetup");
       TaskManager.pInstance.CleanUpNPCs(npcData);
        return (UtStatus.SUCCESS);
    }

    /// <summary>
    /// Consumes a completion saved in player prefs, never in the editor. Only the type key is
    /// deleted on success; the value keys remain until overwritten.
    /// </summary>
    public bool ProcessPendingTaskCompletion()
    {
        System.String taskType = "";
        if (false == Application.isEditor &&
            true == PlayerPrefs.HasKey("task_completion_task_type"))
        {
            taskType = PlayerPrefs.GetString("task_completion_task_type", "");
        }
        
        Debug.Log("*=*=* Cached Task Type: " + ((taskType == "")?"NULL":taskType) + " *=*=*");

        //Now we need to check and see if we have a task to complete for this
        //PetBonus type, and if we do we should auto complete it.
        if(taskType != "")
        {
            System.String taskValue1, taskValue2, taskValue3;
            taskValue1 = PlayerPrefs.GetString("task_completion_value_1", "");
            taskValue2 = PlayerPrefs.GetString ("task_completion_value_2", "");
            taskValue3 = PlayerPrefs.GetString ("task_completion_value_3", "");
            
            Debug.Log("*=*=* Cached Task values: " +  taskValue1 + ", " + taskValue2 + ", " + taskValue3 + " *=*=*");

            Task t = this.CheckForCompletion(true, taskType, taskValue1, taskValue2, taskValue3);

            if (t != null)
            {
                PlayerPrefs.DeleteKey("task_completion_task_type");
                return true;
            }
        }

        return false;
    }

/// <summary>
/// Builds the expected goals for this task type from the objective data and completes the task only
/// when all three values match them. Types not listed fall through with goals equal to the values,
/// so any event of the right type completes them.
/// </summary>
public Task CheckForCompletion(bool ignoreActiveState, string taskType, object value1, object value2, object value3)
    {
        // The values are dereferenced here, so none of them may be null.
        Debug.Log("task: " + taskType + ", value1: " + value1.ToString() + ", value2: " + value2.ToString() + ", value3: " + value3.ToString());
        
        // Already completed, inactive (unless ignored) or a different type returns null without
        // changing anything.
        if (true == pCompleted ||
	        ((false == mbActive && false == ignoreActiveState) ||
	        taskType != mType))
        {
            return (null);
        }

        UtData objectiveValue = mTaskRecord.GetValue<UtData>("tsObjective");
        // these are the things we're going after
        String objWorldKey = objectiveValue.GetValue<String>(null, "tfObjectiveWorldLevel", 0);
        String curLevel = RsResourceManager.pCurrentLevel;
        String objLocKey = objectiveValue.GetValue<String>(null, "tfObjectiveLocation", 0);
        String objInterKey = objectiveValue.GetValue<String>(null, "tfObjectiveInterior", 0);
        String objItemKey = objectiveValue.GetValue<String>(null, "tfObjectiveItem", 0);
        uint objItemQty = objectiveValue.GetValue<uint>(null, "tfObjectiveQty", 0);
        String objTutorialKey = objectiveValue.GetValue<String>(null, "tfObjectiveTutorial", 0);

        // initialize goal
        object goal1 = value1;
        object goal2 = value2;
        object goal3 = value3;

        // decide what the thing is they should have
        if (mType == "Delivery")
        {
            // delivery tasks use tfObjectiveItem as the ObjType
            UtDebug.Assert(TaskData.ValidateResourceID(objItemKey));
            goal1 = objItemKey;
            goal2 = mObjectiveNpcTypeKey;

            if (objItemKey == "AllArtHouse")
            {
                // An "AllArtHouse" objective accepts any of these three items in place of the
                // exact key.
                if (value1.Equals("Drawing") || value1.Equals("GreetingCard") || value1.Equals("FramedPhoto"))
                {
                    goal1 = value1;
                }
            }
        }
        else if (mType == "Build")
        {
            // Hack, a bit hardcoded here, but right now, "AllArtHouse" is the ID string we use to dictate that
            // the completion of this task involves us recieving an "AllArtHouse" item. In this specific situation, we will
            // check the value1 variable, which is the item we got in our case .. check if that item derived from either the
            // Drawing, GreetingCard or FramedPhoto base classes then set goal1 to that string instead. This is because 
            // those classes share a common ancestor and thus, we can count those items as an "AllArtHouse" item.
            if (TaskData.ValidateResourceID(objItemKey))
            {
                goal1 = objItemKey;
                if (objItemKey == "AllArtHouse")
                {
                    if (value1.Equals("Drawing") || value1.Equals("GreetingCard") || value1.Equals("FramedPhoto"))
                    {
                        goal1 = value1;
                    }
                }
            }
            else
            {
                goal1 = value1; // ANY
            }

            // if there's just a single item to craft then go with value3 = qty
            if (objItemQty != 0)
            {
                if (value1.Equals(goal1))
                {
                    // value3 may be a boxed uint or its text form. A reported count below the
                    // needed quantity makes the goal the quantity, so it will not match until
                    // enough are made.
                    uint reportedQty = 0;
                    if (value3 is uint)
                    {
                        reportedQty = (uint)value3;
                    }
                    else
                    {
                        uint.TryParse(value3.ToString(), out reportedQty);
                    }
                    if (objItemQty > reportedQty)
                    {
                        goal3 = objItemQty;
                    }
                }
                else
                {
                    // Any other item makes value3 unmatchable against goal3.
                    value3 = uint.MaxValue;
                }
            }

            goal2 = objLocKey;
        }
        else if (mType == "Catch")
        {
            if (0 != objItemQty)
            {
                // The record's quantity wins; otherwise the number of children found at setup is
                // used.
                goal1 = (int)objItemQty;
            }
            else
            {
                goal1 = mCompletedQty;
            }
            
            if (null != mGroup)
            {
                goal2 = mGroup.name;
            }
            else
            {
                goal2 = "";
            }
        }
        else if (mType == "Meet")
        {
            // for meet tasks we need to meet any NPC
            goal1 = mObjectiveNpcTypeKey;
            goal2 = value2;
        }
        else if (mType == "Visit")
        {
            if (curLevel == objWorldKey)
            {
                // indoors or at a location within this level

                if (TaskData.ValidateResourceID(objInterKey))
                {
                    // In the objective level the event's first value must match the interior, or
                    // be empty when there is none.
                    goal1 = objInterKey;
                }
                else
                {
                    goal1 = "";
                }

                goal2 = value2;
            }
            else if (value1.Equals(objWorldKey))
            {
                // respond when we enter this level


                goal1 = value1;

                // First, check to see if we're aiming for a location
                if (TaskData.ValidateResourceID(objLocKey))
                {
                    // Entering the level alone does not complete a task that targets a location;
                    // Update handles arrival.
                    goal2 = "";
                }
                    // If not location is present, then only to be considered satisfied, we need to enter the level
                else
                {
                    goal2 = value2;
                }
                
                
                
            }
            else
            {
                goal1 = "";
                goal2 = "";
            }
        }
        else if (mType == "LearningGame")
        {
            // module = value1; response = value2;
            goal1 = value1;
            goal2 = value2;
        }
        else if (mType == "Creative")
        {
            // these tasks are completed by MAKING something in the art display area
            // Items are placed into art display areas as AvAvatar children GameObjects with the type, usually Game name added to name.
            // Tutorial Task or Menu Navigate
            goal1 = objItemKey;
            goal2 = value2;

            // Handle same deal as updated in the previous 2 oclock hackfixed tasks think exception handles both as everything should be derived from Drawing, GreetingCard how ever Allarthouse might stay in the Art House probably not but just incase
            if (objItemKey == "AllArtHouse")
            {
                if (value1.Equals("Drawing") || value1.Equals("GreetingCard") || value1.Equals("FramedPhoto"))
                {
                    goal1 = value1;
                }
            } 
        }
        else if (mType == "Tutorial")
        {
            // module = value1; response = value2;
            goal1 = objTutorialKey;
            goal2 = value2;
        }
        else if (mType == "NPCGame")
        {
            goal1 = mObjectiveNpcTypeKey;
            goal2 = value2;
        }
        else if (mType == "PetNurture")
        {
            // this is, Objective Noun of Objective Adjective at Objective Location
            string stat = objectiveValue.GetValue<string>(null, "tfObjectiveNurtureType", 0);
            string pet = objectiveValue.GetValue<string>(null, "tfObjectivePet", 0);

            goal1 = stat;
            // No pet in the record means any pet reported by the event matches.
            if (pet != null)
            {
                goal2 = pet;
            }
            else
            {
                goal2 = value2;
            }
            if (TaskData.ValidateResourceID(objItemKey))
            {
                goal3 = objItemKey;
            }
            else
            {
                goal3 = value3;
            }
        }
        else if (mType == "PetTrick")
        {
            // speak, good-bye, etc.
            goal1 = value1;
            goal2 = value2;
        }
        else if (mType == "PetTraining")
        {
            // Singing, Telling a Joke, Running, etc.
            string petTrickType = objectiveValue.GetValue<string>(null, "tfTrickType", 0);
            goal1 = petTrickType;
            goal2 = value2;
        }
        else if (mType == "Photo")
        {
            goal1 = value1;
            goal2 = value2;
        }
        else if (mType == "GridPlay")
        {
            goal1 = value1;
            goal2 = value2;
        }
        else if (mType == "ActionGame")
        {
            goal1 = value1;
            goal2 = value2;
        }
        else if (mType == "Parade")
        {
            goal1 = value1;
            goal2 = value2;
        }
        else if (mType == "PetVisit")
        {
            goal1 = value1;
            goal2 = value2;
        }
        else if (mType == "WatchMovie")
        {
            goal1 = value1;
            goal2 = value2;
        }

        // Final Check
        Debug.Log("goal1: " + goal1.ToString() + ", goal2: " + goal2.ToString() + ", goal3: " + goal3.ToString());

        // Equals on boxed values needs both the same type and value, so callers must pass the same
        // numeric types as the goals.
        if (value1.Equals(goal1) &&
            value2.Equals(goal2) &&
            value3.Equals(goal3))
        {

            pCompleted = true;
            Debug.Log("Task " + mTaskID + " marked for completion by CheckForCompletion.");
        }

        // Returns this when the task was already or just now completed;
        // ProcessPendingTaskCompletion depends on the non-null result.
        return ((pCompleted) ? this : null);
    }

    public UtStatus GiveReward()
    {
        if (pCompleted)
        {
            Completed();
        }
        
        return (UtStatus.SUCCESS);
    }

    /// <summary>
    /// Ends the task (scene cleanup and NPC offer removal) and returns nothing more; rewards are
    /// handled elsewhere.
    /// </summary>
    public UtStatus Completed()
    {
        Debug.Log("Task " + mTaskID + " completed.");
        End();
        return (UtStatus.SUCCESS);
    }

	#endregion Content Management

    #region Offer Interface

    public void ActivateTask()
    {
        // Activation runs once; mbHintsActive guards SetUpType from being repeated.
        if (mbHintsActive)
        {
            return;
        }
        SetUpType();
        mbHintsActive = true;
        // mark task as active
        mbActive = true;
        if (TaskManager.pInstance.IsQuestActive())
        {
        }
    }
    #endregion Offer Interface
}
