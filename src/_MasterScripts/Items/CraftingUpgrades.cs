/*
 * Works out which rarity upgrades an item can be crafted into with the materials the player holds.
 * The constructor records the item's rarity and craft type. CalculatePossibleUpgrades then takes
 * the inventory's USEABLE items and, by craft type and rarity, sets the CraftPossible fields for
 * the next tiers. Any field the chosen case does not reach keeps its current value. isHat must be
 * set before the calculation, because weaving reads it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class CraftingUpgrades {
    public CraftPossible commonPossible;
    public CraftPossible finePossible;
    public CraftPossible shroomPossible;
    public CraftPossible clockPossible;
    public CraftPossible voidPossible;
    public CraftType craftType;
    public ItemRarity thisRarity;
    public bool isHat;


    /// <summary>
    /// Filled by CalculatePossibleUpgrades and read by CheckEnoughMaterials, so the filter has to
    /// run before any check.
    /// </summary>
    private List<ItemInstance> inventoryUseables = new List<ItemInstance>();

    public CraftingUpgrades(ItemRarity itemRarity, CraftType upgradeType) {

        thisRarity = itemRarity;
        craftType = upgradeType;
    }

    public void CalculatePossibleUpgrades() {

        inventoryUseables = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.USEABLE);

        //check if the player has enough materials for any possible upgrades

        switch (craftType) {
            case CraftType.Weave:
                CalculateWeave();
                break;
            case CraftType.CraftArmour:
                CalculateCraftArmour();
                break;

            default:
                CalculateCraft();
                break;
        }
    }

    private void CalculateCraftArmour() {
        // The armour path has an upgrade only from Poor to common; any other rarity leaves every
        // field unchanged. The same is true of weaving below.
        switch (thisRarity) {
            case ItemRarity.Poor:

                commonPossible = CheckEnoughMaterials(MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.armourCommon);
                break;
        }
    }

    private void CalculateWeave() {
        switch (thisRarity) {
            case ItemRarity.Poor:

                commonPossible = CheckEnoughMaterials(isHat ? MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.hatsCommon : MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.clothingCommon);
                break;
        }
    }

    private void CalculateCraft() {
        // Poor and Common each lead to one next tier, while Fine branches into three tiers, all
        // checked at once.
        switch (thisRarity) {
            case ItemRarity.Poor:

                commonPossible = CheckEnoughMaterials(MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponCommon);
                break;
            case ItemRarity.Common:
                finePossible = CheckEnoughMaterials(MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponFine);
                break;
            case ItemRarity.Fine:
                shroomPossible = CheckEnoughMaterials(MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponShroom);
                clockPossible = CheckEnoughMaterials(MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponClockwork);
                voidPossible = CheckEnoughMaterials(MonoSingleton<DelusionItemDatabase>.Instance.itemUpgradeData.weaponVoid);
                break;
        }
    }

    private CraftPossible CheckEnoughMaterials(ItemUpgradeMats matsNeeded) {
        CraftPossible isPossible = CraftPossible.NotEnoughMats;

        // A single stack must match the ID and rarity and hold enough; stacks are not added
        // together, so two stacks of 2 against a need of 3 give NotEnoughMats.
        for (int i = 0; i < inventoryUseables.Count; i++) {
            if (inventoryUseables[i].item.itemID == matsNeeded.itemID &&
            inventoryUseables[i].rarity == matsNeeded.rarity &&
            inventoryUseables[i].amount >= matsNeeded.amount) {
                isPossible = CraftPossible.Possible;
                break;
            }
        }

        return isPossible;
    }
}
