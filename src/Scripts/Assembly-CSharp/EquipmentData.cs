/*
 * A ScriptableObject holding the player's equipped items: four single slots plus fixed-size arrays
 * of two accessories, two rings, four useables and four spells. ClearEquipment empties every slot,
 * and CombineEquipmentIntoList flattens the filled slots into equipmentAsList. FindSpecificItem
 * reports which slot holds a given item instance. It writes into and returns the one shared
 * specificItemToReturn object, so a caller keeping an earlier result sees it overwritten on the
 * next call.
 */
using System.Collections.Generic;
using UnityEngine;
using static ItmPotion;

[System.Serializable]
public class SpecificItemData
{
    /// <summary>
    /// Pairs a slot with the instance found there; slot None with a null instance is the not-found
    /// result.
    /// </summary>
    public EquippedSlot slotToReturn;
    public ItemInstance itemInstToReturn;
}

[System.Serializable]
[CreateAssetMenu(fileName = "EquipmentData", menuName = "CharacterDataObjs/New EquipmentData", order = 2)]
public class EquipmentData : ScriptableObject
{
    [Header("Equipment Slots")]
    public ItemInstance eqpWeapon1;
    public ItemInstance eqpWeapon2;
    public ItemInstance eqpHead;
    public ItemInstance eqpBody;
    public ItemInstance[] eqpAccessories = new ItemInstance[2];
    public ItemInstance[] eqpRings = new ItemInstance[2];
    public ItemInstance[] eqpUseables = new ItemInstance[4];
    public ItemInstance[] eqpSpells = new ItemInstance[4];

    //Deserialized list for testing
    public List<ItemInstance> equipmentAsList = new List<ItemInstance>();

    //Specific Item class
    public SpecificItemData specificItemToReturn;

    //Clear
    public void ClearEquipment()
    {
        Debug.LogWarning("Clearing Equipment");

        eqpWeapon1 = null;
        eqpWeapon2 = null;
        eqpHead = null;
        eqpBody = null;
        // Arrays are replaced by new ones of the same sizes, keeping the lengths
        // FindSpecificItem's index-to-slot mapping expects.
        eqpAccessories = new ItemInstance[2];
        eqpRings = new ItemInstance[2];
        eqpUseables = new ItemInstance[4];
        eqpSpells = new ItemInstance[4];
    }

    //Combine Into List
    public void CombineEquipmentIntoList()
    {
        // Order in the list: weapon 1, weapon 2, head, body, then useables, spells, accessories
        // and rings, each array from index 0.
        equipmentAsList.Clear();

        //Singular Slots
        AddIfItemNotNull(eqpWeapon1);
        AddIfItemNotNull(eqpWeapon2);
        AddIfItemNotNull(eqpHead);
        AddIfItemNotNull(eqpBody);

        //Quickslots
        foreach (ItemInstance use in eqpUseables)
        {
            AddIfItemNotNull(use);
        }
        foreach (ItemInstance spell in eqpSpells)
        {
            AddIfItemNotNull(spell);
        }
        foreach (ItemInstance acc in eqpAccessories)
        {
            AddIfItemNotNull(acc);
        }
        foreach (ItemInstance ring in eqpRings)
        {
            AddIfItemNotNull(ring);
        }
    }

    //NullCheck Supporter
    void AddIfItemNotNull(ItemInstance itemInst)
    {
        // A null instance and an instance whose item is null are both skipped, so an empty slot
        // object never reaches the list.
        if (itemInst == null)
        {
            return;
        }
        if (itemInst.item != null)
        {
            equipmentAsList.Add(itemInst);
        }
    }

    //Find Specific Item in Equipment slots
    public SpecificItemData FindSpecificItem(ItemInstance itemToFind)
    {
        // Reset first so a result from the previous call is not returned when nothing matches.
        specificItemToReturn.itemInstToReturn = null;
        specificItemToReturn.slotToReturn = EquippedSlot.None;

        //Single Slots   
        if (eqpWeapon1 == itemToFind)
        {
            specificItemToReturn.itemInstToReturn = eqpWeapon1;
            specificItemToReturn.slotToReturn = EquippedSlot.Weapon1;
            return specificItemToReturn;
        }
        if (eqpWeapon2 == itemToFind)
        {
            specificItemToReturn.itemInstToReturn = eqpWeapon2;
            specificItemToReturn.slotToReturn = EquippedSlot.Weapon2;
            return specificItemToReturn;
        }
        if (eqpHead == itemToFind)
        {
            specificItemToReturn.itemInstToReturn = eqpHead;
            specificItemToReturn.slotToReturn = EquippedSlot.Head;
            return specificItemToReturn;
        }
        if (eqpBody == itemToFind)
        {
            specificItemToReturn.itemInstToReturn = eqpBody;
            specificItemToReturn.slotToReturn = EquippedSlot.Body;
            return specificItemToReturn;
        }
        //Quick Slots
        for (int i = eqpUseables.Length - 1; i >= 0; i--)
        {
            if (eqpUseables[i] == itemToFind)
            {
                specificItemToReturn.itemInstToReturn = eqpUseables[i];
                // Index i maps to Useable(i+1); an index of four or more leaves the slot as None
                // while still returning the instance.
                if (i == 0)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Useable1;
                }
                else if (i == 1)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Useable2;
                }
                else if (i == 2)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Useable3;
                }
                else if (i == 3)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Useable4;
                }
                return specificItemToReturn;
            }
        }
        for (int i = eqpSpells.Length - 1; i >= 0; i--)
        {
            if (eqpSpells[i] == itemToFind)
            {
                specificItemToReturn.itemInstToReturn = eqpSpells[i];

                if (i == 0)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Spell1;
                }
                else if (i == 1)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Spell2;
                }
                else if (i == 2)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Spell3;
                }
                else if (i == 3)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Spell4;
                }
                return specificItemToReturn;
            }
        }
        for (int i = eqpAccessories.Length - 1; i >= 0; i--)
        {
            if (eqpAccessories[i] == itemToFind)
            {
                specificItemToReturn.itemInstToReturn = eqpAccessories[i];

                if (i == 0)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Accessory1;
                }
                else if (i == 1)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Accessory2;
                }
                return specificItemToReturn;
            }
        }
        for (int i = eqpRings.Length - 1; i >= 0; i--)
        {
            if (eqpRings[i] == itemToFind)
            {
                specificItemToReturn.itemInstToReturn = eqpRings[i];

                if (i == 0)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Ring1;
                }
                else if (i == 1)
                {
                    specificItemToReturn.slotToReturn = EquippedSlot.Ring2;
                }
                return specificItemToReturn;
            }
        }

        // Reached only when no slot matches. itemToFind must be non-null here, since its name is
        // read for the log, and the reset result with slot None is returned.
        Debug.LogError(itemToFind.ReturnItemName() + " does not exist in inventory");
        return specificItemToReturn;
    }
}
