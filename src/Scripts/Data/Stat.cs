/*
 * Computes a derived stat as its base value plus a scaled core stat read from DelusionStats, plus
 * modifiers and buffs kept in two lists that callers add to and remove from. GetValue gives the
 * full figure. GetValueNoBuffs reads the core stat without its buff adjustments and counts only
 * character-creation modifiers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class Stat
{

    public enum ParentCoreStat
    {
        Strength,
        Guile,
        Wisdom,
        Persona
    }

    public ParentCoreStat parentCoreStat;

    [SerializeField] private int baseValue = 1;

    [SerializeField] private List<StatModifier> statModifiers = new List<StatModifier>();
    [SerializeField] private List<Buff> statBuffs = new List<Buff>();

    /// <summary>
    /// Each point of the parent core stat adds this many points. With base 2, Wisdom 3, multiplier
    /// 2, one +1 modifier and a buff of 2, GetValue returns 2 + 6 + 1 + 2 = 11.
    /// </summary>
    [SerializeField] private int coreStatMultiplier = 1;

    public Stat(int startingValue, ParentCoreStat coreStat, int coreStatMult)
    {
        this.baseValue = startingValue;
        this.parentCoreStat = coreStat;
        this.coreStatMultiplier = coreStatMult;
    }

    public int GetValueNoBuffs() // get base core stat value for exterior calculation purposes
    {
        int finalValue = baseValue;
        // Equipment and Drunk modifiers, and all buffs, are left out of this figure.
        finalValue += GetCoreStat(false) * coreStatMultiplier;

        foreach (StatModifier mod in statModifiers)
        {
            if (mod.modType == StatModifier.StatModType.CharacterCreation)
            {
                finalValue += mod.modValue;
            }
        }

        return finalValue;
    }

    public int GetValue()
    {
        int finalValue = baseValue;
        finalValue += GetCoreStat(true) * coreStatMultiplier;

        // This is only a shortcut: with empty lists, the loops below would add nothing anyway.
        if (statModifiers.Count <= 0 && statBuffs.Count <= 0)
        {
            return finalValue;
        }

        foreach (StatModifier mod in statModifiers)
        {
            finalValue += mod.modValue;
        }

        foreach (Buff buff in statBuffs)
        {
            finalValue += buff.buffValue;
        }

        return finalValue;
    }

    private int GetCoreStat(bool useBuffs)
    {
        int coreStatValue = 1;
        // Without the characterStats object, the core stat counts as 1, so the stat still gets one
        // multiplier's worth rather than zero.
        if (MonoSingleton<DelusionStats>.Instance.characterStats == null)
        {
            Debug.LogError("Character Stats Scriptable Object is NULL");
            return 1;
        }

        // Strength maps to the might field. An enum value with no matching case keeps the default
        // of 1.
        switch (parentCoreStat)
        {
            case ParentCoreStat.Strength:
                coreStatValue = MonoSingleton<DelusionStats>.Instance.characterStats.might.GetValue(useBuffs);
                break;
            case ParentCoreStat.Guile:
                coreStatValue = MonoSingleton<DelusionStats>.Instance.characterStats.guile.GetValue(useBuffs);
                break;
            case ParentCoreStat.Wisdom:
                coreStatValue = MonoSingleton<DelusionStats>.Instance.characterStats.wisdom.GetValue(useBuffs);
                break;
            case ParentCoreStat.Persona:
                coreStatValue = MonoSingleton<DelusionStats>.Instance.characterStats.persona.GetValue(useBuffs);
                break;
        }

        return coreStatValue;
    }

    public void AddModifier(StatModifier modifier)
    {
        if (modifier == null)
        {
            Debug.LogWarning("Modifier is null!");
            return;
        }

        // Duplicates are allowed, and each copy adds its value again.
        statModifiers.Add(modifier);
    }

    public void AddBuff(Buff buff)
    {
        statBuffs.Add(buff);
    }

    public void RemoveBuff(Buff buff)
    {
        // List.Remove drops only the first matching entry.
        statBuffs.Remove(buff);
    }

    public void RemoveAllBuffs()
    {
        statBuffs.Clear();
    }

    public void RemoveModifier(StatModifier modifier)
    {
        if (modifier == null)
        {
            Debug.LogWarning("Modifier is null!");
            return;
        }
        statModifiers.Remove(modifier);
    }

    public bool RemoveAllModifiersFromSource(object thisSource)
    {
        bool didRemove = false;

        // Walking backwards keeps the remaining indices valid after RemoveAt. Sources are matched
        // by reference, since == on object compares references.
        for (int i = statModifiers.Count - 1; i >= 0; i--)
        {
            if (statModifiers[i].source == thisSource)
            {
                didRemove = true;
                statModifiers.RemoveAt(i);
            }
        }

        return didRemove;
    }

    public void RemoveAllModsOfType(StatModifier.StatModType type)
    {
        for (int i = statModifiers.Count - 1; i >= 0; i--)
        {
            if (statModifiers[i].modType == type)
            {
                statModifiers.RemoveAt(i);
                // TrimExcess only shrinks the list's spare capacity and does not change any
                // values.
                statModifiers.TrimExcess();
            }
        }
    }
}
