/*
 * Defines the quest data model: condition and object-state enums, two delegates, and structs
 * nesting a quest into scenarios and then sub-quests, each with its own Completed flag.
 */
using System.Collections.Generic;
using UnityEngine;

public enum EQuestObjectiveCondition
{
    Equal,
    More,
    Less,
    Add,
    Remove
}

public enum EQuestObjectState
{
    Activate,
    Deactivate
}

public delegate void QuestEvent(string questID);
public delegate void QuestAction();

/// <summary>
/// As a struct it is copied by value, but the list in BranchingScenarios is still shared between
/// copies.
/// </summary>
public struct QuestInfo
{
    public bool Completed;
    public string Title;
    public string Description;
    public string SpriteRefStr;
    public QuestScenarioInfo MainScenario;
    public List<QuestScenarioInfo> BranchingScenarios;
}

public struct QuestScenarioInfo
{
    public bool Completed;
    public string Description;
    public List<SubQuestInfo> subQuests;
}

public struct SubQuestInfo
{
    public bool Completed;
    public bool Mandatory;
    public string Description;
}
