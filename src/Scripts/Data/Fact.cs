/*
 * Bool facts and int facts are kept in two separate dictionaries. They are filled either from the
 * save singleton's initial fact set or from a saved FactSaveData, and they are flattened back into
 * parallel key and value lists for saving. Each SetFact call upserts the value, raises
 * DelusionQuest's update events and calls DelusionSave.TriggerFactEvent. Int changes also report
 * item gains or losses. The static helpers read the live store through DelusionSave.Instance.Facts
 * rather than any particular instance, and they parse a condition string to decide whether to
 * compare ints or bools.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

// sends the key of the updated fact
[System.Serializable]
public class FactUpdatedEvent : UnityEvent<string> { }

// sends the key and the int value of the fact
[System.Serializable]
public class FactIntStateEvent : UnityEvent<string, int> { }

// sends the key and the bool value of the fact
[System.Serializable]
public class FactBoolStateEvent : UnityEvent<string, bool> { }

// sends the key and the float value of the fact
[System.Serializable]
public class FactFloatStateEvent : UnityEvent<string, float> { }

/// <summary>
/// Keys and values are parallel lists: entry i of a key list belongs with entry i of its value
/// list, and LoadFacts reads them that way.
/// </summary>
[System.Serializable]
public class FactSaveData
{
    public List<string> BoolFactKeys = new List<string>();
    public List<bool> BoolFactValues = new List<bool>();
    public List<string> IntFactKeys = new List<string>();
    public List<int> IntFactValues = new List<int>();
}

public class FactDB
{
    /// <summary>
    /// Bool and int facts live apart, so the same key can exist in both stores with unrelated
    /// values.
    /// </summary>
    private Dictionary<string, bool> m_boolFacts = new Dictionary<string, bool>();

    private Dictionary<string, int> m_intFacts = new Dictionary<string, int>();

    /// <summary>
    /// Discards all current facts and rebuilds both stores from DelusionSave's InitialFactsDB. If a
    /// key is listed twice there, Dictionary.Add throws partway through and the stores are left
    /// partly filled.
    /// </summary>
    public void ResetFacts()
    {
        // clear current data
        this.m_boolFacts.Clear();
        this.m_intFacts.Clear();

        // get reference to base dictionaries in save
        var SaveKnownFacts = DelusionSave.Instance.InitialFactsDB;

        // load bool facts into dictionary
        for (int i = 0; i < SaveKnownFacts.BoolFacts.Count; i++) { m_boolFacts.Add(SaveKnownFacts.BoolFacts[i].Key, SaveKnownFacts.BoolFacts[i].Value); }

        // load int facts into dictionary
        for (int i = 0; i < SaveKnownFacts.IntFacts.Count; i++) { m_intFacts.Add(SaveKnownFacts.IntFacts[i].Key, SaveKnownFacts.IntFacts[i].Value); }
    }

    /// <summary>
    /// Replaces all facts with the saved lists. A duplicate key throws on Add, and a value list
    /// shorter than its key list throws an index error. Unlike SetFact, loading raises no
    /// DelusionQuest events and no save trigger.
    /// </summary>
    public void LoadFacts(FactSaveData data)
    {
        // clear current data
        this.m_boolFacts.Clear();
        this.m_intFacts.Clear();

        Debug.Log($"LoadFacts, {data.BoolFactKeys.Count}");

        // load bool facts into dictionary
        for (int i = 0; i < data.BoolFactKeys.Count; i++) { m_boolFacts.Add(data.BoolFactKeys[i], data.BoolFactValues[i]); }

        // load int facts into dictionary
        for (int i = 0; i < data.IntFactKeys.Count; i++) { m_intFacts.Add(data.IntFactKeys[i], data.IntFactValues[i]); }
    }

    public FactSaveData GetFactsSaveData()
    {
        // create serializable data container
        var ReturnData = new FactSaveData();

        // add bool facts to data container
        ReturnData.BoolFactKeys.AddRange(m_boolFacts.Keys);
        // Dictionary enumerates Values in the same order as Keys, which keeps the two lists
        // aligned for LoadFacts.
        ReturnData.BoolFactValues.AddRange(m_boolFacts.Values);

        // add int facts to data container
        ReturnData.IntFactKeys.AddRange(m_intFacts.Keys);
        ReturnData.IntFactValues.AddRange(m_intFacts.Values);

        Debug.Log($"ReturnData.BoolFactKeys {ReturnData.BoolFactKeys.Count}");
        return ReturnData;
    }

    public void SetFact(string key, bool value)
    {
        // Update dictionary value if key already exists, otherwise add it to dictionary
        if (m_boolFacts.ContainsKey(key))
        {
            m_boolFacts[key] = value;
        }
        else
        {
            m_boolFacts.Add(key, value);
        }

        // The events fire after the store is updated, so a listener that calls GetFact already
        // sees the new value. They fire even when the value did not change.
        DelusionQuest.Instance.FactUpdated.Invoke(key);
        DelusionQuest.Instance.FactBoolState.Invoke(key, value);
        // Save facts for save states.
        DelusionSave.Instance.TriggerFactEvent();
    }

    public void SetFact(string key, int value)
    {
        bool increased = false;
        bool decreased = false;

        // Update dictionary value if key already exists, otherwise add it to dictionary
        if (m_intFacts.ContainsKey(key))
        {
            var oldValue = m_intFacts[key];
            m_intFacts[key] = value;
            // For an existing key, the old value decides: 5 changed to 2 sets decreased, and
            // setting the same value again sets neither flag.
            increased = value > oldValue;
            decreased = value < oldValue;
        }
        else
        {
            m_intFacts.Add(key, value);
            // A new key is compared against 0: a new key set to 3 counts as an increase and raises
            // FactItemAdded, while one set to 0 raises neither item event.
            increased = value > 0;
            decreased = value < 0;
        }

        DelusionQuest.Instance.FactUpdated.Invoke(key);
        DelusionQuest.Instance.FactIntState.Invoke(key, value);
        // Save facts for save states.
        DelusionSave.Instance.TriggerFactEvent();
        // The item events come after the save trigger, and at most one of them fires.
        if (increased)
        {
            DelusionQuest.Instance.FactItemAdded.Invoke(key);
        }
        else if (decreased)
        {
            DelusionQuest.Instance.FactItemRemoved.Invoke(key);
        }
    }

    /// <summary>
    /// Returns whether the key exists. On a miss, value is false, so callers must check the result
    /// to tell a missing fact from a stored false.
    /// </summary>
    public bool GetFact(string key, out bool value)
    {
        // set default value
        value = false;

        // get value from dictionary if key exists
        if (!m_boolFacts.ContainsKey(key)) { return false; }
        value = m_boolFacts[key];
        return true;
    }

    public bool GetFact(string key, out int value)
    {
        // A missing int fact reads as 0 with a false result, matching the bool overload.
        value = 0;

        // get value from dictionary if key exists
        if (!m_intFacts.ContainsKey(key)) { return false; }
        value = m_intFacts[key];
        return true;
    }

    public void CheckAllFactsInDebugLog()
    {
        // Logs the counts of both stores, then one line per fact.
        Debug.Log("m_boolFacts contains " + this.m_boolFacts.Count.ToString() + " and m_intFacts contains " + this.m_intFacts.Count.ToString());

        foreach (KeyValuePair<string, bool> boolKVP in this.m_boolFacts)
        {
            Debug.Log(boolKVP.Key + " (bool) is: " + boolKVP.Value.ToString());
        }

        foreach (KeyValuePair<string, int> intKVP in this.m_intFacts)
        {
            Debug.Log(intKVP.Key + " (int) is: " + intKVP.Value);
        }
    }

    /// <summary>
    /// Chooses an int or bool comparison from the form of FactVal and compares it with the stored
    /// fact of that kind. A missing fact or an unparsable value gives false.
    /// </summary>
    public static bool ValidateFactCondition(string FactKey, string FactVal, EFactValueCondition Condition)
    {
        // Leading minus signs are stripped before the digit test, so "-3" takes the int path. A
        // value such as "--3", or a number too large for int, passes the test but fails TryParse
        // and ends at the final false.
        if (FactVal.TrimStart('-').All(char.IsDigit))
        {
            if (int.TryParse(FactVal, out int IntVal))
            {
                if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(FactKey, out int ExistingVal))
                {
                    switch (Condition)
                    {
                        case EFactValueCondition.Equal:
                            return IntVal == ExistingVal;
                        case EFactValueCondition.Less:
                            // Less and More compare the stored value against FactVal: with FactVal
                            // "-3" and a stored 5, Less is false and More is true.
                            return ExistingVal < IntVal;
                        case EFactValueCondition.More:
                            return ExistingVal > IntVal;
                    }
                }
                return false;
            }
        }
        else
        {
            // Anything that is not numeric must parse as a bool. bool.TryParse ignores case, so
            // "True" and "false" both qualify.
            if (bool.TryParse(FactVal, out bool BoolVal))
            {
                if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(FactKey, out bool ExistingVal))
                {
                    switch (Condition)
                    {
                        case EFactValueCondition.Equal:
                            return BoolVal == ExistingVal;
                        // Bools have no ordering here, so Less and More never hold.
                        case EFactValueCondition.Less:
                            return false;
                        case EFactValueCondition.More:
                            return false;
                    }
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares the current charm skill from DelusionStats with the required value in CharmVal. For
    /// a skill of 4 and a CharmVal of "3", More is true and Less is false.
    /// </summary>
    public static bool ValidateCharmCondition(string CharmVal, EFactValueCondition Condition)
    {
        if (int.TryParse(CharmVal, out int IntVal))
        {
            int ExistingVal = MonoSingleton<DelusionStats>.Instance.GetCharmSkill();
            // The required value is passed to DelusionNote before the comparison, whatever the
            // outcome. A CharmVal that fails to parse skips this and returns false.
            MonoSingleton<DelusionNote>.Instance.SetCharmInt(IntVal);
            switch (Condition)
            {
                case EFactValueCondition.Equal:
                    return ExistingVal == IntVal;
                case EFactValueCondition.Less:
                    return ExistingVal < IntVal;
                case EFactValueCondition.More:
                    return ExistingVal > IntVal;
            }
        }

        return false;
    }

    /// <summary>
    /// FactVal only picks which store to search and is never compared: "7" checks the int store and
    /// "false" checks the bool store, whatever they hold.
    /// </summary>
    public static bool DoesFactExist(string FactKey, string FactVal)
    {
        // Int parsing is tried first, so a numeric string never checks the bool store. A string
        // that is neither an int nor a bool yields false.
        if (int.TryParse(FactVal, out int IntVal))
        {
            if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(FactKey, out int ExistingVal))
            {
                return true;
            }
        }
        else if (bool.TryParse(FactVal, out bool BoolVal))
        {
            if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(FactKey, out bool ExistingVal))
            {
                return true;
            }
        }
        return false;
    }
}
