/*
 * When PlayerUse is called, applies the configured amount to health, mana or stamina through the
 * DelusionStats singleton, choosing the stat by statType.
 */
using UnityEngine;

public class StatTestCubes : MonoBehaviour
{
    public DebugStatType statType;
    /// <summary>
    /// Passed as is to whichever DelusionStats change method statType selects.
    /// </summary>
    public int amount;

    public enum DebugStatType
    {
        health,
        mana,
        stamina
    }

    public void PlayerUse()
    {
        switch (statType)
        {
            case DebugStatType.health:
                MonoSingleton<DelusionStats>.Instance.ChangeHealth(amount, true);
                break;
            case DebugStatType.mana:
                MonoSingleton<DelusionStats>.Instance.ChangeMana(amount);
                break;
            case DebugStatType.stamina:
                MonoSingleton<DelusionStats>.Instance.ChangeStamina(amount, false);
                break;
            default:
                break;
        }
    }
}
