using UnityEngine;

public class LoreStats : MonoBehaviour
{
    public SkillDifficulty skillDifficulty;
    public bool noLoreNeeded;
    /// <summary>
    /// Starts sealed. LoreMaster counts triggers whose stats are unsealed.
    /// </summary>
    public bool isSealed = true;

    /// <summary>
    /// noLoreNeeded skips the skill check, and CheckMana then returns a cost of 0.
    /// </summary>
    public bool CheckLore() // Checks if the skillDifficulty is the same as our loreSkill.(If not it fails);
    {
        if (noLoreNeeded)
        {
            Debug.Log("No lore needed!");
            return true;
        }
        return MonoSingleton<DelusionStats>.Instance.CheckLoreSkill(skillDifficulty);
    }

    public int CheckMana() // Returns the mana needed to unseal a Sealed one.
    {
        if (noLoreNeeded) // We don't need to check for mana since this has no lore anyway
        {
            return 0;
        }
        return MonoSingleton<DelusionStats>.Instance.CheckLoreManaNeeded(skillDifficulty);
    }
}
