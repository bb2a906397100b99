using System;
using System.Collections.Generic;
using UnityEngine;

//The singleton to use the Delusion Tasks
//Manages creating new player tasks, updating active player tasks, storing data
public class DelusionTasks : MonoSingleton<DelusionTasks>
{ 
    /// <summary>
    /// Suffix of every completion fact key, e.g. task "T1" gives "T1Complete"; facts saved under
    /// another suffix would no longer match.
    /// </summary>
    [HideInInspector] public string completeString = "Complete";
    public TaskData playerTasks; //Clone of root data FOR THIS PLAYER ONLY. What is saved.

    private bool isAdding = false;
    private bool isRemoving = false;

    private bool usesQuestNoteScreen;


    public event Action OnTaskUpdated; //Reloads UI when its opened.

    public override void Init()
    {
        base.Init();     
    }

    //Needs to be called by Save Manager on Save Load
    //We don't save the entire Task class as it can be so big, but parts like stage and title can change between reloads
    //As such, we simply save which tasks the player has, as well as what stage they are on, then reinforce from the master TaskData.
    public void RefreshTasksFromData()
    {
        Debug.LogWarning("REFRESHING PLAYER TASK DATA FROM ROOT. Player Task Count = " + playerTasks.taskDataList.Count);

        //Go through the player's saved data
        //Refresh the stage list of each player task from the master data.
        for (int i = 0; i < playerTasks.taskDataList.Count; i++)
        {
            Debug.Log("Refreshing Task: " + playerTasks.taskDataList[i].taskID);
            Task t = MonoSingleton<DelusionTextFiles>.Instance.ReturnTask(playerTasks.taskDataList[i].taskID);
            if (t != null)
            {
                playerTasks.taskDataList[i].stages = t.stages; //This just refreshes stage data from root (Master Text Data)
                Debug.Log("Refreshing Task!");
            }
            else
            {
                Debug.LogError("Could not find task in root task data: " + playerTasks.taskDataList[i].taskID);
            }
        }
    }

    /// <summary>
    /// Returns the first player task with that ID, or null if none or if player data is not set.
    /// </summary>
    public Task GetPlayerTask(string newTaskID)
    {
        if (playerTasks != null)
        {
            for (int i = 0; i < playerTasks.taskDataList.Count; i++)
            {
                if (playerTasks.taskDataList[i].taskID == newTaskID)
                {
                    return playerTasks.taskDataList[i];
                }
            }
        }       

        return null;
    }

    /// <summary>
    /// Returns the first stage with that ID; a missing ID logs an error and returns null.
    /// </summary>
    public TaskStage GetStage(Task taskToSearch, int newStageID)
    {
        for (int n = 0; n < taskToSearch.stages.Count; n++)
        {
            if (taskToSearch.stages[n].stageID == newStageID)
            {
                return taskToSearch.stages[n];
            }
        }

        Debug.LogError("TaskStage " + newStageID + " not found in " + taskToSearch.taskID);
        return null;
    }

    /// <summary>
    /// Check order: root and stage must exist; an unstarted task only starts from a canStartTask
    /// stage; a complete task rejects all stages; a needsItem stage needs its item in any case;
    /// then ordering rules apply.
    /// </summary>
    public bool TaskStageTrigger(string newTaskID, int newStageID, bool hasPopup)
    {
        // Stored in a field because CalculateItemsAndRewards reads it later in the same call
        // chain; it always holds the value of the latest trigger.
        usesQuestNoteScreen = hasPopup;

        Task rootTask = MonoSingleton<DelusionTextFiles>.Instance.ReturnTask(newTaskID);
        if (rootTask == null)
        {
            return false;
        }

        TaskStage newStage = GetStage(rootTask, newStageID);

        if (newStage == null || rootTask == null)
        {
            return false;
        }

        Task playerTask = GetPlayerTask(newTaskID);

        //START NEW TASK
        if (playerTask == null)
        {
            if (newStage.canStartTask)
            {               
                return StartTask(rootTask, newStageID);               
            }
            else
            {
                Debug.Log(newTaskID + " stage " + newStageID + " not triggered: Task not active & stage doesn't start Tasks.");
                return false;
            }           
        }
        //UPDATE EXISTING TASK
        else
        {
            if (playerTask.isComplete)
            {
                Debug.Log(newTaskID + " stage " + newStageID + " not triggered: Task already complete!");
                return false;
            }

            //The stage the task is currently on. Could be null if that task doesn't use stages.
            TaskStage activeStage = playerTask.activeStage;

            if (newStage.needsItem)
            {
                if (GetRequiredItem(newStage) == null)
                {
                    Debug.Log(newTaskID + " stage " + newStageID + " not triggered: Required item not found!");
                    return false;
                }
            }

            //This just triggers this step regardless of active stage.
            if(newStage.ignoresStageHeirarchy)
            {
                // Skips the ordering checks below, but not the completion check or the
                // required-item check above.
                return UpdateTask(playerTask, newStageID);
            }

            //If this stage has a requirement for a certain stage to be active, check for that.
            if(newStage.requiresActiveStage != null)
            {
                bool hasRequirement = false;

                if (newStage.requiresActiveStage.Count > 0)
                {
                    if (activeStage == null)
                    {
                        Debug.Log(newTaskID + " stage " + newStageID + " not triggered: requires specific stage, but activeStage is null.");
                        return false;
                    }

                    foreach (int i in newStage.requiresActiveStage)
                    {
                        if (i == activeStage.stageID)
                        {
                            hasRequirement = true;
                        }
                    }

                    if(hasRequirement)
                    {
                        return UpdateTask(playerTask, newStageID);
                    }
                    else
                    {
                        Debug.Log(newTaskID + " stage " + newStageID + " not triggered: requires specific stage, but activeStage does not match.");
                        return false;
                    }
                }
            }

            //If there is no stage requirement, just check if active stage is null or only trigger if new stage is higher in tree.
            if(activeStage == null)
            {
                return UpdateTask(playerTask, newStageID);
            }
            else if(newStageID > activeStage.stageID)
            {
                return UpdateTask(playerTask, newStageID);
            }
            else
            {
                Debug.Log(newTaskID + " stage " + newStageID + " not triggered: new stage is LOWER than active stage in heirarchy.");
                return false;
            }
        }
    }

    private bool StartTask(Task rootTask, int newStageID)
    {
        //Create a new player task at the new stage
        Task playerTask = rootTask.CloneTask();
        playerTask.activeStage = GetStage(playerTask, newStageID);
        // Added before TaskUpdated so the task is already listed when OnTaskUpdated listeners run.
        playerTasks.taskDataList.Add(playerTask);
        // Applies the starting stage's facts and rewards. Unlike UpdateTask, this path neither
        // calls CompleteTask nor saves.
        TaskUpdated(playerTask, playerTask.activeStage);

        //Set this fact to true as it'll be checked elsewhere. This just means any fact that lines up with the taskID and is true means it's active.
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(rootTask.taskID, true);

        Debug.Log("Setting TASK TITLE fact. taskTitle: " + rootTask.taskID + " newStageID: " + newStageID);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(rootTask.taskID, newStageID);

        //Show popup
        string note = MonoSingleton<DelusionTextFiles>.Instance.GetText("QUEST_STARTED") + " " + rootTask.taskTitle;
        MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(rootTask.taskSpriteID), note, true);

        return true;
    }

    private bool UpdateTask(Task playerTask, int newStageID)
    {
        Debug.Log("updating task");

        //Set the player task to the new active stage
        playerTask.activeStage = GetStage(playerTask, newStageID);

        //Determine if it is a complete task
        if (playerTask.activeStage.completesQuest)
        {
            CompleteTask(playerTask, newStageID);
        }
        else
        {
            //Show popup
            string note = MonoSingleton<DelusionTextFiles>.Instance.GetText("QUEST_UPDATED") + " " + playerTask.taskTitle;
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(playerTask.taskSpriteID), note, true);
        }

        //Update the store UI, provide events to all listeners.
        TaskUpdated(playerTask, playerTask.activeStage);

        //Save game if not in debug
        if (!MonoSingleton<DelusionManager>.Instance.debugMode)
        {
            MonoSingleton<DelusionSave>.Instance.Save();
        }

        return true;
    }

    private void CalculateItemsAndRewards(Task playerTask)
    {
        if (!string.IsNullOrEmpty(playerTask.activeStage.itemGiven))
        {
            StoreItem(playerTask.activeStage);
        }

        // Only positive amounts are granted; zero or negative values are ignored.
        if (playerTask.activeStage.glimmersGiven > 0)
        {
            MonoSingleton<DelusionStats>.Instance.IncreaseGlimmers(playerTask.activeStage.glimmersGiven, true, true);
        }

        if(playerTask.activeStage.coinGiven > 0)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeCoin(playerTask.activeStage.coinGiven, true, false);
        }

        if(usesQuestNoteScreen)
        {
            MonoSingleton<DelusionBooks>.Instance.StartQuestNote(playerTask.taskTitle, playerTask.activeStage.stageDescription, false, null);
        }       

        Debug.Log("remove item? " + playerTask.activeStage.itemRemoved);

        if (playerTask.activeStage.itemsToRemove != null || !string.IsNullOrEmpty(playerTask.activeStage.itemRemoved))
        {
            // Two or more listed items go through RemoveMultipleItems; a single listed item takes
            // the itemRemoved path, which holds that same item.
            if (playerTask.activeStage.itemsToRemove?.Count > 1)
            {               
                RemoveMultipleItems(playerTask.activeStage);
            }
            else if (!string.IsNullOrEmpty(playerTask.activeStage.itemRemoved))
            {
                RemoveItem(playerTask.activeStage);
            }
        }

        if(playerTask.activeStage.factionsToChange != null)
        {
            ChangeFactions(playerTask.activeStage);
        }
    }

    private void CompleteTask(Task playerTask, int newStageID)
    {
        //Show popup
        string note = MonoSingleton<DelusionTextFiles>.Instance.GetText("QUEST_FINISHED") + " " + playerTask.taskTitle;
        MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(playerTask.taskSpriteID), note, true);

        //Flag as complete
        playerTask.isComplete = true;

        //Set active to false and complete to true
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(playerTask.taskID, false);
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(playerTask.taskID + completeString, true);
    }

    //Used when creating a new character or restarting. Adds completion facts.
    public void AddTaskCompleteFacts()
    {
        //We get this list from taskTextData and add the completion fact for each title
        List<string> allTaskTitles = MonoSingleton<DelusionTextFiles>.Instance.ReturnAllTaskIDs();

        foreach(string s in allTaskTitles)
        {
            // Only missing facts are added as false; a value already saved, true or false, is
            // kept.
            string completeTitle = s + completeString;

            bool currentValue;
            if (!MonoSingleton<DelusionSave>.Instance.Facts.GetFact(completeTitle, out currentValue))
            {
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact(completeTitle, false);
            }
        }
    }

    private void TaskUpdated(Task playerTask, TaskStage stage)
    {
        // True facts are set before false ones, so a fact in both lists ends up false.
        if(stage.factsToSetTrue != null)
        {
            foreach (string s in stage.factsToSetTrue)
            {
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact(s, true);
            }
        }

        if (stage.factsToSetFalse != null)
        {
            foreach (string s in stage.factsToSetFalse)
            {
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact(s, false);
            }
        }

        // Stores the stage ID under the task ID as a separate int fact, beside the bool fact of
        // the same name.
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(playerTask.taskID, playerTask.activeStage.stageID);
        CalculateItemsAndRewards(playerTask);
        if(OnTaskUpdated != null)
        {
            OnTaskUpdated();
        }
    }

    /// <summary>
    /// Removal
    /// </summary>

    private ItemInstance GetRequiredItem(TaskStage stage)
    {
        if(stage.removeItemHasRarity)
        {
            return MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(stage.itemRemoved, stage.removedRarity);
        }
        else
        {
            return MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(stage.itemRemoved);
        }       
    }

    /// <summary>
    /// The same rarity rule applies to every listed item. Missing items are skipped, so a partial
    /// list is returned; null means none were found.
    /// </summary>
    private List<ItemInstance> GetMultipleReqdItems(TaskStage stage)
    {
        List<ItemInstance> itemsToReturn = new List<ItemInstance>();

        for(int i = 0; i < stage.itemsToRemove.Count; i++)
        {
            ItemInstance item;
            if (stage.removeItemHasRarity)
            {
                item = MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(stage.itemsToRemove[i], stage.removedRarity);
            }
            else
            {
                item = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(stage.itemsToRemove[i]);
            }

            if (item != null)
            {
                itemsToReturn.Add(item);
            }
        }

        if(itemsToReturn.Count < 1)
        {
            return null; //Does not have any items!
        }

        return itemsToReturn;
    }
    private void RemoveItem(TaskStage stage)
    {
        // The flag makes a nested call, made while a removal is still running, return without
        // acting.
        if (isRemoving || stage.itemRemoved == null)
        {
            return;
        }

        isRemoving = true;
        ItemInstance toRemove = GetRequiredItem(stage);
        if (toRemove != null)
        {
            Debug.Log("Removing item:" + toRemove.ReturnItemName());
            // One unit is removed per listed item, whatever stack the player holds.
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(toRemove, 1, true);
        }

        isRemoving = false;
    }

    private void RemoveMultipleItems(TaskStage stage)
    {
        if(isRemoving || stage.itemsToRemove == null)
        {
            return;
        }

        isRemoving = true;
        List<ItemInstance> itemsToRemove = GetMultipleReqdItems(stage);

        if (itemsToRemove != null)
        {
            if (itemsToRemove.Count > 0)
            {              
                foreach(ItemInstance i in itemsToRemove)
                {
                    Debug.Log("Removing items:" + i.ReturnItemName());
                    MonoSingleton<DelusionInventory>.Instance.RemoveItem(i, 1, true);
                }
            }
        }
        isRemoving = false;
    }

    //Used when task has trigger that rewards items
    private void StoreItem(TaskStage stage)
    {
        Debug.Log("Storing item from task");
        // Same nesting guard as removal, for granting items.
        if (isAdding || stage.itemGiven == null)
        {
            return;
        }

        isAdding = true;

        ItemInstance newItem = MonoSingleton<DelusionInventory>.Instance.CreateItem(stage.itemGiven, stage.itemRarity, 1);
        MonoSingleton<DelusionInventory>.Instance.StoreItem(newItem, ItemPopupMode.ForceNote, 0);
        isAdding = false;
    }

    private void ChangeFactions(TaskStage stage)
    {
        if (stage.factionsToChange == null)
        {
            return;
        }

        if (stage.factionsToChange.Count < 1)
        {
            return;
        }

        foreach (KeyValuePair<string, int> kvp in stage.factionsToChange)
        {
            Factions parsedValue = Factions.None;
            // The key must name a Factions member; Enum.TryParse also accepts a numeric string.
            // The value is passed on as the allegiance change.
            if (Enum.TryParse(kvp.Key, out parsedValue))
            {
                MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(parsedValue, kvp.Value);
            }
            else
            {
                Debug.LogError("Task Faction Change: Could not parse faction string " + kvp.Key);
            }
        }
    }
}

//This is the base data structure for a mega quest, which would include one or more tasks, each with their own stages
[System.Serializable]
public class Task
{
    public string taskID;
    public string taskTitle;
    public List<TaskStage> stages;

    //Display stuff
    public string taskSpriteID;

    public bool isComplete;
    public TaskStage activeStage;

    /// <summary>
    /// The new task shares the stages list and activeStage object with the source; nothing is
    /// copied by value.
    /// </summary>
    public Task CloneTask()
    {
        Task newTask = new Task()
        {
            taskID = this.taskID,
            taskTitle = this.taskTitle,
            stages = this.stages,
            taskSpriteID = this.taskSpriteID,
            isComplete = this.isComplete,
            activeStage = this.activeStage
        };

        return newTask;
    }
}

//This is the building block of tasks, each is it own little step
[System.Serializable]
public class TaskStage
{
    //Description and ID
    public int stageID;
    public string stageDescription;

    //Stages with this set can start the task if it is not active yet
    public bool canStartTask;

    //If this is true, the taskstage will trigger when fired regardless of its order in the task hierarchy
    //This can be used to cause one task to result in another task being completed.
    public bool ignoresStageHeirarchy; 
    /// <summary>
    /// Null or empty means no requirement; otherwise the player's active stageID must be one of
    /// these.
    /// </summary>
    public List<int> requiresActiveStage; //To start this, there must be a currently active stage that matches these criteria. (stageID on player's task)

    //If this stage ends the task, enter true.
    //If this is false, the task can be updated via callout later.
    public bool completesQuest;

    //Facts can be used to store more specific information about a task. This allows different characters in the same area to be aware of the same story points.
    public List<string> factsToSetTrue;
    public List<string> factsToSetFalse;

    //Glims, coins, & itemID (for sprite), rarity for item. These are ADDED to old values.
    public int glimmersGiven;
    public string itemGiven;
    public ItemRarity itemRarity;
    public int coinGiven;
    //Remove an item from the inventory.
    public bool needsItem; //Used when no stage start it, but only when player has it.

    public string itemRemoved;
    public List<string> itemsToRemove;

    public bool removeItemHasRarity;
    public ItemRarity removedRarity;

    //Faction Related
    public Dictionary<string, int> factionsToChange;
}
