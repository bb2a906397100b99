/*
 * Each named buff or debuff is wrapped in a method that builds a Buff with a fixed name, icon key,
 * ability kind and skill type, so callers only supply the value, timer and infinite flag. Removal
 * goes through DelusionBuffs, using the same name string. The created Buff objects are not kept
 * here, so anything an Apply call achieves must happen inside the Buff constructor.
 */
using UnityEngine;

public class BuffsDatabase
{
    public void ApplyFatigue()
    {
        // Fatigue is always infinite, with a zero timer and a value of 1. The stamina threshold
        // call runs only after the Buff is constructed.
        new Buff("Fatigue", "debuffFatigue", 1, 0, true, Buff.AbilityBuff.Fatigue, Buff.BuffQuality.Standard, SkillType.None, false, false);
        MonoSingleton<DelusionStats>.Instance.SetThresholdToHalfStam();
    }

    public void RemoveFatigue()
    {
        // Removal matches the exact name passed to the constructor, so the "Fatigue" string here
        // and in ApplyFatigue must stay identical.
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName("Fatigue");
    }

    public void ApplyCurse(float timer, bool isInfinite)
    {
        // The ninth argument is the inverse of isInfinite, so a timed curse passes true and an
        // infinite one passes false. The other methods that take isInfinite follow the same
        // pairing.
        new Buff("Curse", "debuffCurse", 1, timer, isInfinite, Buff.AbilityBuff.Curse, Buff.BuffQuality.Standard, SkillType.None, !isInfinite, false);
    }

    public void RemoveCurse()
    {
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName("Curse");
    }

    public void ApplyPoison(int damage, float timer, bool isInfinite)
    {
        new Buff("Poison", "debuffPoison", damage, timer, isInfinite, Buff.AbilityBuff.Poison, Buff.BuffQuality.Standard, SkillType.None, !isInfinite, false);
    }

    public void RemovePoison()
    {
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName("Poison");
    }

    //Core Stat Effects
    public void ApplyLuck(float timer, bool isInfinite)
    {
        new Buff("Luck", "buffLuck", 1, timer, isInfinite, Buff.AbilityBuff.Luck, Buff.BuffQuality.Standard, SkillType.None, !isInfinite, false);
    }

    public void ApplyRegenBuff(int buffValue, float timer, bool isInfinite)
    {
        // The three stat buffs differ from each other only in name, icon key and SkillType, and
        // they leave AbilityBuff at None.
        new Buff("RegenBuff", "buffRegen", buffValue, timer, isInfinite, Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.Regen, !isInfinite, false);
    }

    public void ApplyCastBuff(int buffValue, float timer, bool isInfinite)
    {
        new Buff("CastBuff", "buffCast", buffValue, timer, isInfinite, Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.Casting, !isInfinite, false);
    }

    public void ApplyDefenceBuff(int buffValue, float timer, bool isInfinite)
    {
        new Buff("DefenceBuff", "buffDefence", buffValue, timer, isInfinite, Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.Defence, !isInfinite, false);
    }

    public void RemoveLuck()
    {
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName("Luck");
    }

    public void ApplyRegenHeal(int healing, float timer)
    {
        // Buffs that can only be timed, such as this one, pass false for isInfinite and true for
        // the ninth argument.
        new Buff("RegenHeal", "smallHeal", healing, timer, false, Buff.AbilityBuff.Regen, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    public void ApplyAllyBuff(int value, float timer)
    {
        new Buff("AllyBuff", "smallHeal", value, timer, false, Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    public void ApplyPoisonedWeapons(int enemyDebuffDuration, float playerBuffDuration)
    {
        // Unlike the other effects, the int slot here carries the enemy debuff duration and the
        // float slot carries the player's own buff duration. Both trailing flags are false.
        new Buff("Poisoned Weapons", "buffPoison", enemyDebuffDuration, playerBuffDuration, false, Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.None, false, false);
    }

    public void ApplyAgility(int amount, float timer)
    {
        new Buff("Speed Spell", "smallSpeed", amount, timer, false, Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.Agility, true, false);
    }

    public void ApplyTruth(float timer, bool isInfinite)
    {
        new Buff("Reveal Truth", "buffTruth", 1, timer, isInfinite, Buff.AbilityBuff.RevealTruth, Buff.BuffQuality.Standard, SkillType.Agility, !isInfinite, false);
    }

    public void ApplyFade(float timer)
    {
        new Buff("Fade Spell", "smallFade", 1, timer, false, Buff.AbilityBuff.None, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    public void ApplyDrunk(int amount, float timer)
    {
        new Buff("Drunk", "buffDrunk", amount, timer, false, Buff.AbilityBuff.Drunk, Buff.BuffQuality.Standard, SkillType.None, true, false);
    }

    public void RemoveTruth()
    {
        // Only Fatigue, Curse, Poison, Luck and Reveal Truth have removal methods in this class.
        MonoSingleton<DelusionBuffs>.Instance.RemoveBuffByName("Reveal Truth");
    }
}
