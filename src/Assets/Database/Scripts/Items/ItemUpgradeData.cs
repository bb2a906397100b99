/*
 * Fixed upgrade-material requirements per gear type and rarity tier, each asking for one unit of
 * an item ID: 'ore' for weapons and armour, 'thread' for clothing and hats. The database component
 * keeps one instance built with these defaults.
 */
using UnityEngine;

public class ItemUpgradeData
{
    public ItemUpgradeMats weaponCommon = new ItemUpgradeMats("ore", ItemRarity.Common, 1);
    public ItemUpgradeMats weaponFine = new ItemUpgradeMats("ore", ItemRarity.Fine, 1);
    public ItemUpgradeMats weaponShroom = new ItemUpgradeMats("ore", ItemRarity.Shroomweave, 1);
    public ItemUpgradeMats weaponClockwork = new ItemUpgradeMats("ore", ItemRarity.Clockwork, 1);
    public ItemUpgradeMats weaponVoid = new ItemUpgradeMats("ore", ItemRarity.Void, 1);
    public ItemUpgradeMats armourCommon = new ItemUpgradeMats("ore", ItemRarity.Common, 1);
    public ItemUpgradeMats armourFine = new ItemUpgradeMats("ore", ItemRarity.Fine, 1);
    public ItemUpgradeMats clothingCommon = new ItemUpgradeMats("thread", ItemRarity.Common, 1);
    public ItemUpgradeMats hatsCommon = new ItemUpgradeMats("thread", ItemRarity.Common, 1);
}
