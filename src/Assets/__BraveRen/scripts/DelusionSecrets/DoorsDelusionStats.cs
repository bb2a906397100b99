/*
 * Holds a door's lock setup: lock state, lockpick difficulty, and the item (optionally with a
 * specific rarity) that opens it. ToggleLock changes the state and records that it differs from
 * the inspector default, while assigning isLocked directly does not.
 */
using UnityEngine;

[System.Serializable]
public class DoorsDelusionStats : MonoBehaviour
{
    public enum IsLocked
    {
        Unlocked, Locked, Barred, Unbarred, needItem, bridgeUp
    }
    public IsLocked isLocked;
    public SkillDifficulty skillDifficulty;
    public string itemNeededID;
    public ItemRarity itemNeededRarity;
    public bool usesRarity;
    public bool destroyItemOnUse;
    bool isChangedFromDefault = false;
    public void ToggleLock(IsLocked newLock)
    {
        isLocked = newLock;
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
