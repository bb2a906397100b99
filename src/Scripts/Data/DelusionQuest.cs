using UnityEngine;
using UnityEngine.Events;

// The quest singleton: announces every fact change (FactDB.SetFact) and every quest object event
// (QuestObject: used, talked to, killed, approached) to its listeners.
public class DelusionQuest : MonoSingleton<DelusionQuest>
{
    // sends the ID of the quest object and what happened to it
    [System.Serializable]
    public class QuestObjectEvent : UnityEvent<string, EQuestType> { }

    [Header("Fact Events")]
    public FactUpdatedEvent FactUpdated = new FactUpdatedEvent();
    public FactBoolStateEvent FactBoolState = new FactBoolStateEvent();
    public FactIntStateEvent FactIntState = new FactIntStateEvent();
    public FactUpdatedEvent FactItemAdded = new FactUpdatedEvent();
    public FactUpdatedEvent FactItemRemoved = new FactUpdatedEvent();

    [Header("Quest Object Events")]
    public QuestObjectEvent QuestObjectCalled = new QuestObjectEvent();
}
