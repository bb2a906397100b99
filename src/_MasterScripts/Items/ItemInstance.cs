/*
 * Represents one stack of an item in play: a reference to the shared Item definition, plus rarity,
 * amount, equip state and a skill modifier. Most lookups (name, sprite, description, stat value)
 * index per-rarity arrays on the Item by the rarity's integer value and fall back to entry 0.
 * Equipping turns the rarity-scaled skill modifier and the item's stat value into StatModifiers
 * whose source is this instance, and unequipping removes everything from that source. The class
 * also decides which craft path and which upgrade materials apply, and hands the inventory check
 * to CraftingUpgrades.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class ItemInstance : IComparable<ItemInstance> {
    public enum BarterValue { Normal, Expensive, Cheap }
    public enum InstantUse { None, Coin, Delusion, Pick }
    /// <summary>
    /// Key used to resolve item from the database, and also the name of the save fact for stackable
    /// items.
    /// </summary>
    public string itemInstanceID;
    public Item item;
    public InstantUse instantUse = InstantUse.None;
    public ItemRarity rarity;
    public int amount;
    /// <summary>
    /// Bonus per rarity step, used by MultiplyModByRarity; 0.2 adds 20% of the base amount per
    /// step.
    /// </summary>
    public float rarityMultiplier = 0.2f;

    public bool isEquipped;
    public EquippedSlot equippedSlot;
    public SkillType skillModifier;
    public int skillModAmount;
    /// <summary>
    /// The equipment modifier that OnEquip builds for the skill stat; CloneItem hands the same
    /// reference to the copy.
    /// </summary>
    private StatModifier statModifier;

    public bool notEnoughUpgradeMats;

    public BarterValue barterValue = BarterValue.Normal;


    public ItemInstance(Item item, ItemRarity quality, int amount) {
        this.item = item;
        this.rarity = quality;
        this.amount = amount;

        // The instance ID comes from the Item. CalculateItemInstance then looks the item up again
        // by that ID and forces Poor rarity on items without rarity.
        itemInstanceID = item.itemID;

        CalculateItemInstance();
    }

    /// <summary>
    /// Leaves every field at its default; CloneItem then fills them in.
    /// </summary>
    public ItemInstance() {

    }

    public ItemInstance CloneItem() {

        ItemInstance returnedItemInstance = new ItemInstance();

        returnedItemInstance.itemInstanceID = this.itemInstanceID;
        returnedItemInstance.item = this.item;

        returnedItemInstance.instantUse = this.instantUse;
        returnedItemInstance.rarity = this.rarity;
        returnedItemInstance.amount = this.amount;

        // The copy is always unequipped, whatever the state of the source.
        returnedItemInstance.isEquipped = false;
        returnedItemInstance.equippedSlot = EquippedSlot.None;
        returnedItemInstance.skillModifier = this.skillModifier;
        returnedItemInstance.skillModAmount = this.skillModAmount;
        returnedItemInstance.statModifier = this.statModifier;

        returnedItemInstance.rarityMultiplier = this.rarityMultiplier;
        returnedItemInstance.notEnoughUpgradeMats = this.notEnoughUpgradeMats;

        returnedItemInstance.barterValue = this.barterValue;

        return returnedItemInstance;
    }

    public int CompareTo(ItemInstance other) {

        // This reverses the usual order, so a higher rarity value compares as smaller and an
        // ascending sort puts the rarest first. For example, a rarity value of 2 against 1 returns
        // -1.
        if (this.rarity == other.rarity) {
            return 0;
        }
        else if (this.rarity < other.rarity) {
            return 1;
        }
        else {
            return -1;
        }
    }

    public Sprite ReturnItemSprite() {

        // Uses this rarity's entry when the array is long enough and that entry is non-empty, and
        // otherwise uses entry 0. For example, a rarity value of 2 with a one-entry array gets
        // spriteIDs[0].
        if (item.spriteIDs.Length > (int)rarity) {
            if (!string.IsNullOrEmpty(item.spriteIDs[(int)rarity])) {
                return MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(item.spriteIDs[(int)rarity]);
            }
            else if (!string.IsNullOrEmpty(item.spriteIDs[0])) {
                return MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(item.spriteIDs[0]);
            }
        }
        else if (!string.IsNullOrEmpty(item.spriteIDs[0])) {
            return MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(item.spriteIDs[0]);
        }

        Debug.LogWarning(item.itemID + " has no Sprite ID!");
        return null;
    }

    public string ReturnItemName() {

        if (item.itemNames.Length > (int)rarity) {
            if (!string.IsNullOrEmpty(item.itemNames[(int)rarity])) {
                return item.itemNames[(int)rarity];
            }
            else if (!string.IsNullOrEmpty(item.itemNames[0])) {
                return item.itemNames[0];
            }
        }
        else if (!string.IsNullOrEmpty(item.itemNames[0])) {
            return item.itemNames[0];
        }

        Debug.LogWarning(item.itemID + " has no name!");
        return "Null Item Name";
    }

    public int ReturnItemBuyValue() {
        // buyValues is indexed directly by rarity, with no fallback to entry 0.
        return item.buyValues[(int)rarity];
    }

    public string ReturnItemDescription() {

        if (item.itemDescriptions.Length > (int)rarity) {
            if (!string.IsNullOrEmpty(item.itemDescriptions[(int)rarity])) {
                return item.itemDescriptions[(int)rarity];
            }
            else if (!string.IsNullOrEmpty(item.itemDescriptions[0])) {
                return item.itemDescriptions[0];
            }
        }
        else if (!string.IsNullOrEmpty(item.itemDescriptions[0])) {
            return item.itemDescriptions[0];
        }

        Debug.LogError(item.itemID + " has no itemDescriptions!");
        return "Null Item Description";
    }

    public int ReturnStatValue() {

        // Falls back to entry 0 when the array is shorter than the rarity index.
        if (item.statValues.Length > (int)rarity) {
            return item.statValues[(int)rarity];
        }


        return item.statValues[0];
    }

    public bool ReduceAmount_TrueIfDepleted(int amountToReduce) {
        if (item.isStackable) {


            int currentFact;
            // For stackable items, a save fact keyed by itemInstanceID, if present, is lowered by
            // the same amount and clamped at 0.
            if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(itemInstanceID, out currentFact)) {
                currentFact -= amountToReduce;
                if (currentFact < 0) {
                    currentFact = 0;
                }

                MonoSingleton<DelusionSave>.Instance.Facts.SetFact(itemInstanceID, currentFact);
            }

            Debug.Log("amountBeforeReduce: " + amount);
            amount = amount - amountToReduce;
            Debug.Log("amountAfterReduce: " + amount);

            // Returns true once the stack is used up: amount 3 reduced by 3 gives 0 and returns
            // true, while reducing it by 2 leaves 1 and returns false. Non-stackable items keep
            // their amount and return false.
            if (amount < 1) {
                return true;
            }
        }
        else {
            Debug.LogWarning(item.itemID + " is having its amount reduced, but it's not stackable.");
        }

        return false;
    }

    public int ReturnMajorStatMod() {
        int finalStatmod = skillModAmount;

        finalStatmod = MultiplyModByRarity(finalStatmod);



        return finalStatmod;
    }

    public void CalculateItemInstance() {

        // Replaces item with the database entry for itemInstanceID. If the lookup fails, item
        // stays as it was and an error is logged.
        if (!string.IsNullOrEmpty(itemInstanceID) && MonoSingleton<DelusionItemDatabase>.Instance.GetItem(itemInstanceID) != null) {
            item = MonoSingleton<DelusionItemDatabase>.Instance.GetItem(itemInstanceID);

            if (!item.hasRarity) {
                rarity = ItemRarity.Poor;
            }
        }
        else {
            Debug.LogError(itemInstanceID + ": itemInstance could not retrieve item from database.");
        }
    }
    private bool CheckIfArmourClothing(string nameToCheck) {
        if (nameToCheck == "clothesDef" || nameToCheck == "hatDef" || nameToCheck == "clothesMight" || nameToCheck == "hatMight") {
            return true;
        }

        return false;
    }
    public CraftType CalculateCraftType() {

        // Shroomweave, Clockwork and Void items have no further craft path.
        if (rarity == ItemRarity.Shroomweave || rarity == ItemRarity.Clockwork || rarity == ItemRarity.Void) {
            return CraftType.None;
        }

        if (item.subItemCategory == SubItemCategory.Weapon) {
            return CraftType.Craft;
        }

        // Head and body items can be upgraded only from Poor. The IDs listed in
        // CheckIfArmourClothing take the armour path, and all others are woven.
        if (item.subItemCategory == SubItemCategory.Body || item.subItemCategory == SubItemCategory.Head) {
            if (rarity == ItemRarity.Poor) {

                if (CheckIfArmourClothing(item.itemID)) {
                    return CraftType.CraftArmour;
                }
                else {
                    return CraftType.Weave;
                }
            }
            else {
                return CraftType.None;
            }
        }

        return CraftType.None;
    }

    public CraftingUpgrades CalculatePossibleUpgrades() {
        CraftingUpgrades craftingUpgrade = new CraftingUpgrades(rarity, CalculateCraftType());
        // isHat is set before the calculation because weaving picks hat or clothing materials by
        // it.
        craftingUpgrade.isHat = item.subItemCategory == SubItemCategory.Head;

        craftingUpgrade.CalculatePossibleUpgrades();

        return craftingUpgrade;
    }

    public ItemUpgradeMats ReturnUpgradeMatsNeeded() {
        if (item.subItemCategory == SubItemCategory.Weapon) {
            // The weapon table is chosen by the item's current rarity; Poor falls through to the
            // default and gets weaponCommon.
            switch (rarity) {
                case ItemRarity.Common:
                    return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponCommon;
                case ItemRarity.Fine:
                    return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponFine;
                case ItemRarity.Shroomweave:
                    return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponShroom;
                case ItemRarity.Clockwork:
                    return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponClockwork;
                case ItemRarity.Void:
                    return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponVoid;
                default:
                    return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponCommon;
            }
        }
        else if (item.subItemCategory == SubItemCategory.Head || item.subItemCategory == SubItemCategory.Body) {

            bool isClothes;
            if (CheckIfArmourClothing(item.itemID)) {
                isClothes = false;
            }
            else {
                isClothes = true;
            }

            Debug.Log("isClothes = " + (isClothes).ToString());

            // There is only a default case, so head and body materials depend on hat, clothing or
            // armour and never on rarity.
            switch (rarity) {
                default:
                    if (isClothes) {
                        if (item.subItemCategory == SubItemCategory.Head) {
                            return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.hatsCommon;
                        }
                        else {
                            return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.clothingCommon;
                        }
                    }
                    else {
                        return MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.armourCommon;
                    }
                    
            }

            
        }

        // An item that is not a weapon, head or body item has no upgrade materials and gets null.
        return null;
    }

    public void OnEquip() {
        isEquipped = true;

        int modifierAmt = MultiplyModByRarity(skillModAmount);

        // The source is this instance, which is what OnUnequip matches when it removes modifiers.
        statModifier = new StatModifier(modifierAmt, StatModifier.StatModType.Equipment, this);

        MonoSingleton<DelusionBuffs>.Instance.ItemEquippedOrRemoved(item.itemID, rarity, true);


        switch (skillModifier) {
            case SkillType.Health:
                MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.AddModifier(statModifier);
                break;
            case SkillType.Mana:
                MonoSingleton<DelusionStats>.Instance.characterStats.maxMana.AddModifier(statModifier);
                break;
            case SkillType.Stamina:
                MonoSingleton<DelusionStats>.Instance.characterStats.maxStamina.AddModifier(statModifier);
                break;
            case SkillType.Agility:
                MonoSingleton<DelusionStats>.Instance.characterStats.agility.AddModifier(statModifier);
                break;
            case SkillType.Regen:
                MonoSingleton<DelusionStats>.Instance.characterStats.regen.AddModifier(statModifier);
                break;
            case SkillType.Casting:
                MonoSingleton<DelusionStats>.Instance.characterStats.casting.AddModifier(statModifier);
                break;
            case SkillType.Damage:
                MonoSingleton<DelusionStats>.Instance.characterStats.damage.AddModifier(statModifier);
                break;
            case SkillType.Lockpick:
                MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.AddModifier(statModifier);
                break;
            case SkillType.Charm:
                MonoSingleton<DelusionStats>.Instance.characterStats.charm.AddModifier(statModifier);
                break;
            case SkillType.Lore:
                MonoSingleton<DelusionStats>.Instance.characterStats.lore.AddModifier(statModifier);
                break;
            case SkillType.Defence:
                MonoSingleton<DelusionStats>.Instance.characterStats.defence.AddModifier(statModifier);
                break;
            case SkillType.Barter:
                MonoSingleton<DelusionStats>.Instance.characterStats.barter.AddModifier(statModifier);
                break;
            case SkillType.None:
                break;
        }

        // Non-weapon equipment with a positive stat value also adds that value as an armour
        // modifier from the same source, without rarity scaling.
        if (ReturnStatValue() > 0) {
            if (item.itemCategory == ItemCategory.EQUIPMENT) {
                if (item.subItemCategory != SubItemCategory.Weapon) {
                    int armourValue = ReturnStatValue();
                    StatModifier statModifier = new StatModifier(armourValue, StatModifier.StatModType.Equipment, this);

                    MonoSingleton<DelusionStats>.Instance.characterStats.armour.AddModifier(statModifier);
                    Debug.Log(ReturnItemName() + " is adding armour value: " + armourValue);
                }
            }
        }
    }

    /// <summary>
    /// Adds floor(amount × rarityMultiplier × step), where step is 0 for Poor, 1 for Common, 2 for
    /// Fine and 3 for each of the top three rarities. With a multiplier of 0.2 and an amount of 10,
    /// Common gives 12 and Fine gives 14.
    /// </summary>
    private int MultiplyModByRarity(int modifierAmt) {
        float rarityBonus = 0f;

        switch (rarity) {
            case ItemRarity.Poor:
                return modifierAmt;
            case ItemRarity.Common:
                rarityBonus = rarityMultiplier * 1;
                break;
            case ItemRarity.Fine:
                rarityBonus = rarityMultiplier * 2;
                break;
            case ItemRarity.Shroomweave:
                rarityBonus = rarityMultiplier * 3;

                break;
            case ItemRarity.Clockwork:
                rarityBonus = rarityMultiplier * 3;
                break;
            case ItemRarity.Void:
                rarityBonus = rarityMultiplier * 3;
                break;
        }

        modifierAmt += Mathf.FloorToInt(modifierAmt * rarityBonus);

        return modifierAmt;
    }

    public void OnUnequip() {
        isEquipped = false;

        CharacterStats cs = MonoSingleton<DelusionStats>.Instance.characterStats;

        MonoSingleton<DelusionBuffs>.Instance.ItemEquippedOrRemoved(item.itemID, rarity, false);

        // Removing by source over every stat clears both the skill modifier and the armour
        // modifier. A clone is a different object, so its modifiers do not match here.
        foreach (Stat stat in cs.allStatsList) {
            stat.RemoveAllModifiersFromSource(this);
        }
    }
}
