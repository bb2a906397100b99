// ============================================================
// ENUMS
// ============================================================

// ------------------------------------------------------------
// Combat / Stats
// ------------------------------------------------------------

[System.Serializable]
public enum ItemRarity            { Poor, Common, Fine, Shroomweave, Clockwork, Void }
/// <summary>
/// Values count from zero in declaration order, so veryEasy is 4 and sorts after brutal; a
/// comparison on the underlying number does not follow difficulty.
/// </summary>
public enum SkillDifficulty       { easy, medium, hard, brutal, veryEasy }
/// <summary>
/// None is 0, the value a SkillType field holds until it is set.
/// </summary>
[System.Serializable]
public enum SkillType             { None, Health, Agility, Regen, Casting, Damage, Lockpick, Charm, Lore, Defence, Barter, Mana, Stamina }
/// <summary>
/// This is a separate enum from SkillType, so casting between them by number does not match names:
/// lockpick is 0 here but Lockpick is 6 in SkillType.
/// </summary>
public enum SkillRollType         { lockpick, lore, charm }
/// <summary>
/// Two weapon slots, numbered 0 and 1.
/// </summary>
public enum WeaponSlot            { slot0, slot1 }
public enum WeaponType            { Sword, Dagger, Greatsword, Bow }

// ------------------------------------------------------------
// Items
// ------------------------------------------------------------

public enum EquippedSlot          { None, Weapon1, Weapon2, Head, Body, Useable1, Useable2, Useable3, Useable4, Spell1, Spell2, Spell3, Spell4, Accessory1, Accessory2, Ring1, Ring2 }
/// <summary>
/// Each item animation kind maps to 0 through 3 in declaration order.
/// </summary>
public enum ItemAnimationType     { item, spell, weapon, equipmentOut }
/// <summary>
/// The category names are all upper case, unlike the other enums in this file.
/// </summary>
[System.Serializable]
public enum ItemCategory          { EQUIPMENT, ACCESSORY, USEABLE, SPELL, KEY }
/// <summary>
/// ForceNote is 0 and is therefore the default popup mode.
/// </summary>
[System.Serializable]
public enum ItemPopupMode         { ForceNote, PopupIfNew, ForcePopup }
/// <summary>
/// Four quick slots, slot0 through slot3, with underlying values 0 to 3.
/// </summary>
public enum QuickSlot             { slot0, slot1, slot2, slot3 }
/// <summary>
/// None is 0, so a SellCategory field that is never set reads as None.
/// </summary>
[System.Serializable]
public enum SellCategory          { None, Combat, Clothing, Alchemy, Potions, Drink, Loot, Accessory, Ring, Crafting }
/// <summary>
/// These names repeat the slot groups of EquippedSlot without their numbering.
/// </summary>
[System.Serializable]
public enum SubItemCategory       { None, Weapon, Head, Body, Useable, Spell, Accessory, Ring }

// ------------------------------------------------------------
// Factions & World
// ------------------------------------------------------------

[System.Serializable]
public enum Factions              { None, Player, Union, Outlaw, Wikkan, DarkStar, EndlessRoyal, EndlessCadaver, ClockworkLoyal, ClockworkRebel, Emberian, DeathGod, Goblin, Undead, Machine, Minion }
/// <summary>
/// Neutral is 0 and the default, yet it sits below Hated in number; Hated through Loved then rise
/// from 1 to 6.
/// </summary>
[System.Serializable]
public enum FactionReputations    { Neutral, Hated, Enemy, Disliked, Accepted, Friendly, Loved }
/// <summary>
/// None is 0 and is the default sub-region.
/// </summary>
[System.Serializable]
public enum DreadSubRegions       { None, HallowTown, EndlessTown, ClockworkTown, HallowCastle, PaeguthRuins }
/// <summary>
/// Four times of day in the order Dawn, Noon, Dusk, Night.
/// </summary>
[System.Serializable]
public enum TypeOfDay             { Dawn, Noon, Dusk, Night }

// ------------------------------------------------------------
// Quests
// ------------------------------------------------------------

public enum EQuestType            { Kill, Approach, Use, Talk }

// ============================================================
// INTERFACES
// ============================================================

public interface ISaveable
{
    /// <summary>
    /// Returns the state as an untyped object, so each implementation chooses its shape.
    /// </summary>
    object CaptureState();
    /// <summary>
    /// The parameter is object, so an implementation must cast it back to the type it captured.
    /// </summary>
    void RestoreState(object state);
}

// ============================================================
// OTHER
// ============================================================

[System.Serializable]
public enum SaveSlot              { None, Save1, Save2, Save3 }
