/*
 * Holds one core stat's base value. When buffs are requested, GetValue adjusts it by the curse,
 * fatigue and luck flags in DelusionStats and clamps it to 1..100; otherwise the raw base is
 * returned.
 */
using System;
using UnityEngine;

[Serializable]
public class StatCore
{

    [SerializeField] private int baseValue = 1;

    public StatCore(int startingValue)
    {
        this.baseValue = startingValue;
    }

    public void ResetStat()
    {
        this.baseValue = 1;
    }

    public int GetValue(bool useBuffs)
    {
        int finalValue = baseValue;
        if (useBuffs)
        {
            if (MonoSingleton<DelusionStats>.Instance.playerIsCursed)
            {
                // A stat that is cursed and fatigued with base 1 gives -1, which the clamp raises
                // back to 1.
                finalValue--;
            }

            if (MonoSingleton<DelusionStats>.Instance.playerIsFatigued)
            {
                finalValue--;
            }

            if (MonoSingleton<DelusionStats>.Instance.playerIsLucky)
            {
                finalValue++;
            }

            finalValue = Mathf.Clamp(finalValue, 1, 100);
        }

        return finalValue;
    }

    public void IncreaseCoreStat()
    {
        baseValue += 1;
        // Level-ups stop at 10, below the clamp ceiling that GetValue uses.
        baseValue = Mathf.Clamp(baseValue, 1, 10);
        Debug.Log(this + "increased to " + baseValue);
    }
}
