using UnityEngine;

// Sits on usable objects, NPCs, enemy spawners and proximity triggers.
// Reports what happens to its object to DelusionQuest, and TriggerTask advances its task, if it names one.
public class QuestObject : MonoBehaviour
{
    [Header("Quest Object ID. Object name if empty.")]
    public string QuestObjectID;

    [Header("TriggerTask. Nothing if TaskID is empty.")]
    public string TaskID;
    public int TaskStage;
    public bool TaskPopup;

    public void CallUsed()
    {
        CallQuestEvent(EQuestType.Use);
    }

    public void CallTalked()
    {
        CallQuestEvent(EQuestType.Talk);
    }

    public void CallKilled()
    {
        CallQuestEvent(EQuestType.Kill);
    }

    public void CallApproached()
    {
        CallQuestEvent(EQuestType.Approach);
    }

    public void TriggerTask()
    {
        if (string.IsNullOrEmpty(TaskID)) { return; }

        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger(TaskID, TaskStage, TaskPopup);
    }

    private void CallQuestEvent(EQuestType questType)
    {
        if (MonoSingleton<DelusionQuest>.Instance == null) { return; }

        string id = string.IsNullOrEmpty(QuestObjectID) ? gameObject.name : QuestObjectID;
        MonoSingleton<DelusionQuest>.Instance.QuestObjectCalled.Invoke(id, questType);
    }
}
