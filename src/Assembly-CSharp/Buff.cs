// A buff or debuff on the player (potions, spells, curses, fatigue, drink...).
// Kept in CharacterStats.allBuffs and saved with it; DelusionBuffs counts it down and removes it.
[System.Serializable]
public class Buff
{
    public enum AbilityBuff { None, Regen, Fade, Poison, Fatigue, Curse, Luck, RevealTruth, Drunk }
    public enum BuffQuality { Standard }

    public string buffName;
    public string buffSpriteID;
    public int buffValue;
    public float buffCountdown;
    public float buffMaxCountdown;
    public bool infiniteTimer;
    public AbilityBuff abilityBuff;
    public BuffQuality buffQuality;
    public SkillType statType;
    public bool canBeDispelled;
    public bool canStack;

    // For the serializer: buffs loaded back with the character stats are re-added by DelusionBuffs itself.
    public Buff() { }

    // A new buff is applied to the player at once.
    public Buff(string buffName, string buffSpriteID, int buffValue, float timer, bool infiniteTimer, AbilityBuff abilityBuff, BuffQuality buffQuality, SkillType statType, bool canBeDispelled, bool canStack)
    {
        this.buffName = buffName;
        this.buffSpriteID = buffSpriteID;
        this.buffValue = buffValue;
        this.buffCountdown = timer;
        this.buffMaxCountdown = timer;
        this.infiniteTimer = infiniteTimer;
        this.abilityBuff = abilityBuff;
        this.buffQuality = buffQuality;
        this.statType = statType;
        this.canBeDispelled = canBeDispelled;
        this.canStack = canStack;

        MonoSingleton<DelusionBuffs>.Instance.AddBuff(this);
    }
}
