/*
 * Serializable progress record for a lore master: whether all its triggers are unsealed and
 * whether its challenge is complete. Both setters mark the record as changed, which
 * CheckDefaultChanged reports so that an untouched record is not saved.
 */
using UnityEngine;

[System.Serializable]
public class LoreCompletion
{
    public bool allTriggersComplete;
    public bool loreChallengeComplete;
    bool isChangedFromDefault = false;
    public void ToggleTriggersComplete(bool newValue)
    {
        allTriggersComplete = newValue;
        isChangedFromDefault = true;
    }
    public void ToggleChallengeComplete(bool newValue)
    {
        loreChallengeComplete = newValue;
        isChangedFromDefault = true;
    }
    public bool CheckDefaultChanged()
    {
        if (isChangedFromDefault)
        {
            return true;
        }
        return false;
    }
}
