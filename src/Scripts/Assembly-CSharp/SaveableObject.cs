/*
 * Gathers save state from every ISaveable component on its game object into one dictionary keyed
 * by each component's type name. On restore it hands each entry back to the matching component. It
 * runs in edit mode too, because of ExecuteAlways.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteAlways]
public class SaveableObject : MonoBehaviour
{
    [SerializeField] private string uniqueIdentifier = "";
    static Dictionary<string, SaveableObject> globalLookup = new Dictionary<string, SaveableObject>();

    public string GetUniqueIdentifier()
    {
        return uniqueIdentifier;
    }

    public object CaptureState()
    {
        ISaveable[] saveables = GetComponents<ISaveable>();

        int count = saveables.Length;

        int nullSaveables = 0;

        foreach (ISaveable saveable in saveables)
        {
            // Each component's CaptureState runs here and again below, so it must give the same
            // answer on repeated calls.
            if (saveable.CaptureState() == null)
            {
                nullSaveables++;
            }
        }

        //If all ISavebles are null, don't save.
        if (nullSaveables >= count)
        {
            // When every component reports null state, the object returns null and adds nothing to
            // the save.
            return null;
        }

        Dictionary<string, object> state = new Dictionary<string, object>();
        foreach (ISaveable saveable in GetComponents<ISaveable>())
        {
            // Keys are full type names, so two components of one type on the same object share a
            // key, and the later one overwrites the earlier.
            state[saveable.GetType().ToString()] = saveable.CaptureState();
        }
        
        return state;
    }

    public void RestoreState(object state)
    {
        Dictionary<string, object> stateDict = (Dictionary<string, object>)state;
        foreach (ISaveable saveable in GetComponents<ISaveable>())
        {
            string typeString = saveable.GetType().ToString();
            if (stateDict.ContainsKey(typeString))
            {
                saveable.RestoreState(stateDict[typeString]);
            }
        }
    }

    public void RestoreIndividualState(string uniqueID)
    {
        
    }

    /// <summary>
    /// An ID counts as unique if unused, already owned by this object, owned by a destroyed object,
    /// or owned by one whose identifier has changed; stale entries are removed.
    /// </summary>
    private bool IsUnique(string stringID)
    {
        if (!globalLookup.ContainsKey(stringID)) return true;

        if (globalLookup[stringID] == this) return true;

        if (globalLookup[stringID] == null)
        {
            globalLookup.Remove(stringID);
            return true;
        }

        if (globalLookup[stringID].GetUniqueIdentifier() != stringID)
        {
            globalLookup.Remove(stringID);
            return true;
        }

        return false;
    }
}
