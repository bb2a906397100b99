/*
 * Stores dialogue graph nodes in a ScriptableObject asset and finds them by ID or title. Each
 * DialogueNodeData holds a node's positions, speaker, text, actions, choices, branching, next-node
 * strings and one level of sub-nodes, with value equality over all of those fields.
 * DialogueSystemDB keeps the top-level nodes in Dialogues. Its lookups scan them in list order,
 * also check each node's direct sub-nodes, and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;
using XNode;

[System.Serializable]
public class DialogueNodeData : System.IEquatable<DialogueNodeData>
{
    [ReadOnlySO]
    public string ID = "";

    public string Title = "";
    public string SpeakerTag = "";

    public float posX = 0f;
    public float posY = 0f;
    public float mainPosX = 0f;
    public float mainPosY = 0f;

    public float Time;
    public EDialogueTransitionType Type;
    public DialogueNodeTextData Text;

    public DialogueNodeActionData OnNodeEnter;

    public List<DialogueNodeTextData> Choices = new List<DialogueNodeTextData>();
    public List<DialogueNodeActionData> OnChoice = new List<DialogueNodeActionData>();

    public DialogueBranching Branching;

    public List<string> NextNodes = new List<string>();
    public List<DialogueNodeData> DialogueSubNodes = new List<DialogueNodeData>();

    public override bool Equals(object obj)
    {
        // The as cast turns any object that is not a DialogueNodeData into null, and the typed
        // overload treats null as unequal.
        return Equals(obj as DialogueNodeData);
    }

    public bool Equals(DialogueNodeData other)
    {
        // Compares every field. Floats use exact ==, and the List fields go through
        // EqualityComparer<List<T>>.Default, which for List<T> is reference equality. So two nodes
        // whose lists have equal content but are separate instances compare unequal.
        return other != null &&
               ID == other.ID &&
               posX == other.posX &&
               posY == other.posY &&
               mainPosX == other.mainPosX &&
               mainPosY == other.mainPosY &&
               Title == other.Title &&
               SpeakerTag == other.SpeakerTag &&
               Time == other.Time &&
               Type == other.Type &&
               EqualityComparer<DialogueNodeTextData>.Default.Equals(Text, other.Text) &&
               EqualityComparer<DialogueNodeActionData>.Default.Equals(OnNodeEnter, other.OnNodeEnter) &&
               EqualityComparer<DialogueBranching>.Default.Equals(Branching, other.Branching) &&
               EqualityComparer<List<DialogueNodeTextData>>.Default.Equals(Choices, other.Choices) &&
               EqualityComparer<List<DialogueNodeActionData>>.Default.Equals(OnChoice, other.OnChoice) &&
               EqualityComparer<List<string>>.Default.Equals(NextNodes, other.NextNodes) &&
               EqualityComparer<List<DialogueNodeData>>.Default.Equals(DialogueSubNodes, other.DialogueSubNodes);
    }

    public override int GetHashCode()
    {
        // Hashes the same fields in the same order as Equals, so equal nodes get equal hashes.
        // Each step multiplies by a constant and adds the next field's hash; overflow wraps in
        // C#'s default unchecked context. Every field is public and mutable, so a node changed
        // after being used as a dictionary key or set member is left under a stale hash.
        int hashCode = -632518252;
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ID);
        hashCode = hashCode * -1521134295 + posX.GetHashCode();
        hashCode = hashCode * -1521134295 + posY.GetHashCode();
        hashCode = hashCode * -1521134295 + mainPosX.GetHashCode();
        hashCode = hashCode * -1521134295 + mainPosY.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Title);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SpeakerTag);
        hashCode = hashCode * -1521134295 + Time.GetHashCode();
        hashCode = hashCode * -1521134295 + Type.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<DialogueNodeTextData>.Default.GetHashCode(Text);
        hashCode = hashCode * -1521134295 + EqualityComparer<DialogueNodeActionData>.Default.GetHashCode(OnNodeEnter);
        hashCode = hashCode * -1521134295 + EqualityComparer<DialogueBranching>.Default.GetHashCode(Branching);
        hashCode = hashCode * -1521134295 + EqualityComparer<List<DialogueNodeTextData>>.Default.GetHashCode(Choices);
        hashCode = hashCode * -1521134295 + EqualityComparer<List<DialogueNodeActionData>>.Default.GetHashCode(OnChoice);
        hashCode = hashCode * -1521134295 + EqualityComparer<List<string>>.Default.GetHashCode(NextNodes);
        hashCode = hashCode * -1521134295 + EqualityComparer<List<DialogueNodeData>>.Default.GetHashCode(DialogueSubNodes);
        return hashCode;
    }
}

[System.Serializable]
[CreateAssetMenu(fileName = "DialogueDatabase", menuName = "ScriptableObjects/DialogueDatabase", order = 1)]
public class DialogueSystemDB : ScriptableObject
{
    /// <summary>
    /// Holds top-level nodes only; sub-nodes live in each node's DialogueSubNodes list.
    /// </summary>
    public List<DialogueNodeData> Dialogues = new List<DialogueNodeData>();

    /// <summary>
    /// Shared static defaults, one instance per type for the whole program. Changing a field on one
    /// of them changes it for every user.
    /// </summary>
    public static DialogueNodeTextData EmptyDialogueNodeTextData = new DialogueNodeTextData();
    public static DialogueNodeActionData EmptyDialogueNodeActionData = new DialogueNodeActionData();
    public static HideChoiceCondition EmptyHideChoiceCondition = new HideChoiceCondition();
    public static DialogueBranching EmptyDialogueBranching = new DialogueBranching();

    /// <summary>
    /// Scans in list order. Each top-level node is checked first, then, when bSearchInSubnodes is
    /// true, its direct sub-nodes, before moving to the next top-level node. With duplicate IDs the
    /// first hit wins, so a matching sub-node of Dialogues[0] is returned ahead of a matching
    /// top-level Dialogues[1]. Sub-nodes of sub-nodes are never searched, and null means no match.
    /// </summary>
    public DialogueNodeData GetDialogueData(string ID, bool bSearchInSubnodes = true)
    {
        for (int a = 0; a < Dialogues.Count; a++)
        {
            if (Dialogues[a].ID == ID)
            {
                return Dialogues[a];
            }

            if (bSearchInSubnodes)
            {
                for (int b = 0; b < Dialogues[a].DialogueSubNodes.Count; b++)
                {
                    if (Dialogues[a].DialogueSubNodes[b].ID == ID)
                    {
                        return Dialogues[a].DialogueSubNodes[b];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same scan order and first-match rule as GetDialogueData, but matches on Title
    /// instead of ID.
    /// </summary>
    public DialogueNodeData GetDialogueDataByTitle(string Title, bool bSearchInSubnodes = true)
    {
        for (int a = 0; a < Dialogues.Count; a++)
        {
            if (Dialogues[a].Title == Title)
            {
                return Dialogues[a];
            }

            if (bSearchInSubnodes)
            {
                for (int b = 0; b < Dialogues[a].DialogueSubNodes.Count; b++)
                {
                    if (Dialogues[a].DialogueSubNodes[b].Title == Title)
                    {
                        return Dialogues[a].DialogueSubNodes[b];
                    }
                }
            }
        }

        return null;
    }
}
