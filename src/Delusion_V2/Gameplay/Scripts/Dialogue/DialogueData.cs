/*
 * Serializable data types that make up a dialogue node: text with fact-dependent variants and
 * extra pages, actions run on entry or on a choice, fact or charm branching, and a condition that
 * hides a choice. Each type has a copy constructor that copies field by field, giving the copy its
 * own lists and nested objects, plus value equality and a hash built from the same fields. Only
 * IsHidden evaluates anything here, by querying FactDB; the dialogue controller evaluates the
 * other conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One alternative text, used when the fact FactKey compared with FactValue by Condition holds; the
/// controller takes the first matching entry in list order.
/// </summary>
[Serializable]
public class FactBasedConditionText: IEquatable<FactBasedConditionText>
{
    public string Text = "";
    public List<string> ExtendedText = new List<string>();
    public string FactKey = "";
    public string FactValue = "";
    [NodeEnum]
    public EFactValueCondition Condition;

    public FactBasedConditionText() { }
    public FactBasedConditionText(FactBasedConditionText copyFrom)
    {
        Text = copyFrom.Text;
        ExtendedText.Clear();
        // Copies the strings into this object's own list, so later edits to either list do not
        // affect the other.
        for (int i = 0; i < copyFrom.ExtendedText.Count; i++)
            ExtendedText.Add(copyFrom.ExtendedText[i]);
        FactKey = copyFrom.FactKey;
        FactValue = copyFrom.FactValue;
        Condition = copyFrom.Condition;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as FactBasedConditionText);
    }

    public bool Equals(FactBasedConditionText other)
    {
        if (other == null)
            return false;

        // ExtendedText is compared element by element in order, so the same strings in a different
        // order are not equal.
        bool equal = ExtendedText.Count == other.ExtendedText.Count;
        if (equal)
        {
            for (int i = 0; i < ExtendedText.Count; i++)
            {
                if (!ExtendedText[i].Equals(other.ExtendedText[i]))
                {
                    equal = false;
                    break;
                }
            }
        }

        return other != null &&
               Text == other.Text &&
               equal &&
               FactKey == other.FactKey &&
               FactValue == other.FactValue &&
               Condition == other.Condition;
    }

    public override int GetHashCode()
    {
        int hashCode = -1802637419;
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Text);
        // Only the count of ExtendedText enters the hash, which keeps equal objects on equal
        // hashes because Equals also requires equal counts.
        hashCode = hashCode * -1521134295 + ExtendedText.Count.GetHashCode();
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(FactKey);
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(FactValue);
        hashCode = hashCode * -1521134295 + Condition.GetHashCode();
        return hashCode;
    }
}

/// <summary>
/// Text of a node or of a choice: Default, extra pages in ExtendedDefault shown one after another,
/// fact-based replacements, and the condition the controller checks to hide a choice.
/// </summary>
[Serializable]
public class DialogueNodeTextData : IEquatable<DialogueNodeTextData>
{
    public string Default = "";
    public List<string> ExtendedDefault = new List<string>();
    public List<FactBasedConditionText> FactBasedConditions = new List<FactBasedConditionText>();
    /// <summary>
    /// Starts with the HideChoiceCondition defaults, Condition Equal and IfFactIsNull Hides; the
    /// copy constructor writes into this instance rather than replacing it.
    /// </summary>
    public HideChoiceCondition HideCondition = new HideChoiceCondition();

    public DialogueNodeTextData() { }
    public DialogueNodeTextData(DialogueNodeTextData copyFrom) 
    {
        Default = copyFrom.Default;
        ExtendedDefault.Clear();
        for (int i = 0; i < copyFrom.ExtendedDefault.Count; i++)
            ExtendedDefault.Add(copyFrom.ExtendedDefault[i]);
        FactBasedConditions.Clear();
        for (int i = 0; i < copyFrom.FactBasedConditions.Count; i++)
            FactBasedConditions.Add(new FactBasedConditionText(copyFrom.FactBasedConditions[i]));
        HideCondition.FactKey = copyFrom.HideCondition.FactKey;
        HideCondition.FactValue = copyFrom.HideCondition.FactValue;
        HideCondition.Condition = copyFrom.HideCondition.Condition;
        HideCondition.IfFactIsNull = copyFrom.HideCondition.IfFactIsNull;
    }
    /// <summary>
    /// Evaluated against FactDB on every read. No FactKey means visible, and without a FactValue
    /// the IfFactIsNull setting decides. Otherwise a missing fact again defers to IfFactIsNull, and
    /// an existing fact hides the entry when its condition validates. Example: FactKey and
    /// FactValue set, IfFactIsNull Hides, and no such fact in FactDB gives true.
    /// </summary>
    public bool IsHidden
    {
        get
        {
            if (HideCondition == null)
                return false;

            if (string.IsNullOrEmpty(HideCondition.FactKey))
                return false;

            // If IfFactIsNull is neither Hides nor Reveals, an empty FactValue falls through to
            // the FactDB checks below.
            if (string.IsNullOrEmpty(HideCondition.FactValue))
            {
                if (HideCondition.IfFactIsNull == EIfFactIsNull.Hides)
                    return true;
                if (HideCondition.IfFactIsNull == EIfFactIsNull.Reveals)
                    return false;
            }

            // A false result hands the decision to IfFactIsNull before the condition comparison
            // runs.
            bool factExists = FactDB.DoesFactExist(HideCondition.FactKey, HideCondition.FactValue);
            if (!factExists && HideCondition.IfFactIsNull == EIfFactIsNull.Hides)
                return true;
            if (!factExists && HideCondition.IfFactIsNull == EIfFactIsNull.Reveals)
                return false;

            return FactDB.ValidateFactCondition(HideCondition.FactKey, HideCondition.FactValue, HideCondition.Condition);
        }
    }

    /// <summary>
    /// Both lists are compared element by element and in order; the conditions list uses
    /// FactBasedConditionText.Equals.
    /// </summary>
    public bool Equals(DialogueNodeTextData other)
    {
        if (other == null)
            return false;

        bool equal = ExtendedDefault.Count == other.ExtendedDefault.Count;
        if (equal)
        {
            for (int i = 0; i < ExtendedDefault.Count; i++)
            {
                if (!ExtendedDefault[i].Equals(other.ExtendedDefault[i]))
                {
                    equal = false;
                    break;
                }
            }
        }
        bool factsEqual = FactBasedConditions.Count == other.FactBasedConditions.Count;
        if (factsEqual)
        {
            for (int i = 0; i < FactBasedConditions.Count; i++)
            {
                if (!FactBasedConditions[i].Equals(other.FactBasedConditions[i]))
                {
                    factsEqual = false;
                    break;
                }
            }
        }

        return other != null &&
               Default == other.Default &&
               equal &&
               factsEqual &&
               HideCondition.Equals(other.HideCondition) &&
               IsHidden == other.IsHidden;
    }

    public override int GetHashCode()
    {
        int hashCode = 1035057838;
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Default);
        // Only the list counts enter the hash, which matches Equals requiring equal counts.
        hashCode = hashCode * -1521134295 + ExtendedDefault.Count.GetHashCode();
        hashCode = hashCode * -1521134295 + FactBasedConditions.Count.GetHashCode();
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<HideChoiceCondition>.Default.GetHashCode(HideCondition);
        hashCode = hashCode * -1521134295 + IsHidden.GetHashCode();
        return hashCode;
    }
}

/// <summary>
/// An action a node runs on entry or on a choice: Type selects what happens, Name is a fact key or
/// a message name, and Param is its value or argument.
/// </summary>
[Serializable]
public class DialogueNodeActionData : IEquatable<DialogueNodeActionData>
{
    [NodeEnum]
    public EDialogueActionType Type;
    public string Name = "";
    public string Param = "";

    public DialogueNodeActionData() { }
    public DialogueNodeActionData(DialogueNodeActionData copyFrom) 
    {
        Type = copyFrom.Type;
        Name = copyFrom.Name;
        Param = copyFrom.Param;
    }

    public bool Equals(DialogueNodeActionData other)
    {
        return other != null &&
               Type == other.Type &&
               Name == other.Name &&
               Param == other.Param;
    }

    public override int GetHashCode()
    {
        int hashCode = -1412376187;
        hashCode = hashCode * -1521134295 + Type.GetHashCode();
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Name);
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Param);
        return hashCode;
    }
}

/// <summary>
/// Picks the next node after a node's text. With CheckCharm false it tests the fact FactKey against
/// FactValue; with CheckCharm true it tests CharmValue through FactDB's charm check. NodeIfTrue and
/// NodeIfFalse are node IDs looked up in the database.
/// </summary>
[Serializable]
public class DialogueBranching : IEquatable<DialogueBranching>
{
    public bool CheckCharm = false;
    public string FactKey = "";
    public string FactValue = "";
    public string CharmValue = "";
    [NodeEnum]
    public EFactValueCondition Condition;
    /// <summary>
    /// Fact-based branching runs only when both node IDs are set; charm branching does not check
    /// them.
    /// </summary>
    public string NodeIfTrue = "";
    public string NodeIfFalse = "";

    public DialogueBranching() { }
    public DialogueBranching(DialogueBranching copyFrom) 
    {
        FactKey = copyFrom.FactKey;
        FactValue = copyFrom.FactValue;
        CheckCharm = copyFrom.CheckCharm;
        CharmValue = copyFrom.CharmValue;
        Condition = copyFrom.Condition;
        NodeIfTrue = copyFrom.NodeIfTrue;
        NodeIfFalse = copyFrom.NodeIfFalse;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as DialogueBranching);
    }

    public bool Equals(DialogueBranching other)
    {
        return other != null &&
               CheckCharm == other.CheckCharm &&
               FactKey == other.FactKey &&
               FactValue == other.FactValue &&
               CharmValue == other.CharmValue &&
               Condition == other.Condition &&
               NodeIfTrue == other.NodeIfTrue &&
               NodeIfFalse == other.NodeIfFalse;
    }

    public override int GetHashCode()
    {
        int hashCode = -1643763970;
        hashCode = hashCode * -1521134295 + CheckCharm.GetHashCode();
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(FactKey);
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(FactValue);
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(CharmValue);
        hashCode = hashCode * -1521134295 + Condition.GetHashCode();
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(NodeIfTrue);
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(NodeIfFalse);
        return hashCode;
    }
}

/// <summary>
/// Rule read by DialogueNodeTextData.IsHidden; IfFactIsNull decides the result when FactValue is
/// empty or the fact does not exist.
/// </summary>
[Serializable]
public class HideChoiceCondition : IEquatable<HideChoiceCondition>
{
    public string FactKey = "";
    public string FactValue = "";
    [NodeEnum]
    public EFactValueCondition Condition;
    [NodeEnum]
    public EIfFactIsNull IfFactIsNull;

    public HideChoiceCondition() 
    {
        // With these defaults, a condition compares for equality and hides the choice when a set
        // FactKey has no matching fact.
        Condition = EFactValueCondition.Equal;
        IfFactIsNull = EIfFactIsNull.Hides;
    }

    public bool IsNullCondition()
    {
        return string.IsNullOrEmpty(FactKey) || string.IsNullOrEmpty(FactValue);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as HideChoiceCondition);
    }

    public bool Equals(HideChoiceCondition other)
    {
        return other != null &&
               FactKey == other.FactKey &&
               FactValue == other.FactValue &&
               Condition == other.Condition &&
               IfFactIsNull == other.IfFactIsNull;
    }

    /// <summary>
    /// Hashes the same four fields that Equals compares.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = 281844649;
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(FactKey);
        hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(FactValue);
        hashCode = hashCode * -1521134295 + Condition.GetHashCode();
        hashCode = hashCode * -1521134295 + IfFactIsNull.GetHashCode();
        return hashCode;
    }
}
