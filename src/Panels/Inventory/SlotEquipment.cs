/*
 * Equipment slot that opens the matching inventory list on use and unequips on right-click.
 * CalculateCategories maps the slot's EquippedSlot value to a root inventory category and a sub
 * category, which OnUse passes to the equipment selection. An empty slot shows a background image.
 */
using UnityEngine.UI;
using UnityEngine;

public class SlotEquipment : SlotBase
{
    public EquippedSlot equipSlot;
    /// <summary>
    /// Scratch values written by CalculateCategories just before each use.
    /// </summary>
    DelusionInventory.ActiveInventoryCategory rootCategory;
    SubItemCategory subCategory;

    public GameObject backgroundImage;

    public override void OnItemChange()
    {
        base.OnItemChange();

        if (itemInst != null && backgroundImage != null)
        {
            backgroundImage.SetActive(false);
        }
        else if (backgroundImage != null)
        {
            backgroundImage.SetActive(true);
        }
    }

    public override void OnUse()
    {
        // Recomputed on every use, so changing equipSlot at runtime takes effect on the next
        // click.
        CalculateCategories();
        MonoSingleton<DelusionInventory>.Instance.StartEquipmentSelection(equipSlot, rootCategory, subCategory);        
    }

    public override void OnAlternate()
    {
        CalculateCategories();
        MonoSingleton<DelusionEquipment>.Instance.UnequipItem(equipSlot);
    }

    void CalculateCategories()
    {
        // Numbered slots share a mapping: both weapons give equipment/Weapon, all four useables
        // useables/Useable and all four spells spells/Spell. Accessories and rings share the
        // accessories root but differ in sub category, e.g. Ring2 gives accessories/Ring and
        // Accessory1 accessories/Accessory.
        switch (equipSlot)
        {
            case EquippedSlot.Weapon1:
                rootCategory = DelusionInventory.ActiveInventoryCategory.equipment;
                subCategory = SubItemCategory.Weapon;
                break;
            case EquippedSlot.Weapon2:
                rootCategory = DelusionInventory.ActiveInventoryCategory.equipment;
                subCategory = SubItemCategory.Weapon;
                break;
            case EquippedSlot.Head:
                rootCategory = DelusionInventory.ActiveInventoryCategory.equipment;
                subCategory = SubItemCategory.Head;
                break;
            case EquippedSlot.Body:
                rootCategory = DelusionInventory.ActiveInventoryCategory.equipment;
                subCategory = SubItemCategory.Body;
                break;

            case EquippedSlot.Useable1:
                rootCategory = DelusionInventory.ActiveInventoryCategory.useables;
                subCategory = SubItemCategory.Useable;
                break;
            case EquippedSlot.Useable2:
                rootCategory = DelusionInventory.ActiveInventoryCategory.useables;
                subCategory = SubItemCategory.Useable;
                break;
            case EquippedSlot.Useable3:
                rootCategory = DelusionInventory.ActiveInventoryCategory.useables;
                subCategory = SubItemCategory.Useable;
                break;
            case EquippedSlot.Useable4:
                rootCategory = DelusionInventory.ActiveInventoryCategory.useables;
                subCategory = SubItemCategory.Useable;
                break;

            case EquippedSlot.Spell1:
                rootCategory = DelusionInventory.ActiveInventoryCategory.spells;
                subCategory = SubItemCategory.Spell;
                break;
            case EquippedSlot.Spell2:
                rootCategory = DelusionInventory.ActiveInventoryCategory.spells;
                subCategory = SubItemCategory.Spell;
                break;
            case EquippedSlot.Spell3:
                rootCategory = DelusionInventory.ActiveInventoryCategory.spells;
                subCategory = SubItemCategory.Spell;
                break;
            case EquippedSlot.Spell4:
                rootCategory = DelusionInventory.ActiveInventoryCategory.spells;
                subCategory = SubItemCategory.Spell;
                break;

            case EquippedSlot.Accessory1:
                rootCategory = DelusionInventory.ActiveInventoryCategory.accessories;
                subCategory = SubItemCategory.Accessory;
                break;
            case EquippedSlot.Accessory2:
                rootCategory = DelusionInventory.ActiveInventoryCategory.accessories;
                subCategory = SubItemCategory.Accessory;
                break;
            case EquippedSlot.Ring1:
                rootCategory = DelusionInventory.ActiveInventoryCategory.accessories;
                subCategory = SubItemCategory.Ring;
                break;
            case EquippedSlot.Ring2:
                rootCategory = DelusionInventory.ActiveInventoryCategory.accessories;
                subCategory = SubItemCategory.Ring;
                break;
            // None is not mapped, so a use keeps the categories of the previous use or the field
            // defaults.
            case EquippedSlot.None:
                break;

        }
    }
}
