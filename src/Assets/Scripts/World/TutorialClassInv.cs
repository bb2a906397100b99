/*
 * On use, replaces the player's loadout with this object's class items and builds the character
 * from one backstory stat. After the base use and ActivateObject, it holsters weapons at once,
 * clears simple buffs and the inventory list, fills the list from classInventory, refreshes items
 * and equipment, and finally calls SetBackstory.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets class, inventory, equipment depending on what class player picked.
/// </summary>
public class TutorialClassInv : UsableBase
{
    public ItemInstance[] classInventory;
    public CharBackstoryStat classStat;

    public override void PlayerUse() {
        base.PlayerUse();
        ActivateObject();

        AddInventory(classInventory);
    }

    private void AddInventory(ItemInstance[] inventoryToAdd) {
        MonoSingleton<DelusionPlayerWeapons>.Instance.InstantHolster();
        MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Clear();
        // Clearing before AddRange leaves the list holding only the class items; an empty
        // classInventory leaves the inventory empty.
        MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList.Clear();
        MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList.AddRange(inventoryToAdd);
        // The refresh from the database runs before RefreshInventory and ReEquipAllItems, so both
        // work on the refreshed list.
        MonoSingleton<DelusionInventory>.Instance.RefreshAllItemsFromDatabase();
        MonoSingleton<DelusionInventory>.Instance.RefreshInventory();
        MonoSingleton<DelusionEquipment>.Instance.ReEquipAllItems();

        SetBackstory();
    }

    private void SetBackstory() {
        switch (classStat) {
            // Any stat outside the four listed cases creates no character.
            default: {
                return;
            }
            case CharBackstoryStat.Might: {
                // The chosen stat is passed for all three backstory slots.
                MonoSingleton<DelusionBooks>.Instance.QuickCreateCharacter(CharBackstoryStat.Might, CharBackstoryStat.Might, CharBackstoryStat.Might);
                return;
            }
            case CharBackstoryStat.Guile: {
                MonoSingleton<DelusionBooks>.Instance.QuickCreateCharacter(CharBackstoryStat.Guile, CharBackstoryStat.Guile, CharBackstoryStat.Guile);
                return;
            }
            case CharBackstoryStat.Wisdom: {
                MonoSingleton<DelusionBooks>.Instance.QuickCreateCharacter(CharBackstoryStat.Wisdom, CharBackstoryStat.Wisdom, CharBackstoryStat.Wisdom);
                return;
            }
            case CharBackstoryStat.Persona: {
                MonoSingleton<DelusionBooks>.Instance.QuickCreateCharacter(CharBackstoryStat.Persona, CharBackstoryStat.Persona, CharBackstoryStat.Persona);
                return;
            }
        }
    }

    public override void ActivateObject() {
        base.ActivateObject();
    }
}
