/*
 * Runs a two-slot alchemy screen in which inventory items fill slots A and B. After each change,
 * RefreshAlchemy empties slots whose stacks ran out, looks the pair up in the master recipe list,
 * and prepares the matching result or a fail item. The real result is shown only once the pair is
 * in the character's list of brewed combos. CreateAlchemy spends one of each ingredient, stores
 * the prepared result, records the pair and refreshes again. SetAlchemySlot keeps the slot
 * components and the private item fields in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelusionAlchemy : MonoSingleton<DelusionAlchemy>
{
    [Header("Game Objects")]
    public SlotAlchemy slotItemA;

    public SlotAlchemy slotItemB;

    public SlotAlchemy slotItemEnd;

    [Header("Items")]
    [HideInInspector]
    private ItemInstance itemA;

    [HideInInspector]
    private ItemInstance itemB;

    [HideInInspector]
    private ItemInstance itemEnd;

    [Header("Alchemy Combos")]
    private AlchemyCombo ingredientCombo;

    private AlchemyCombo endItemCombo;

    /// <summary>
    /// This is true only while both slots held items at the last refresh, and CalculateFailItem and
    /// CreateAlchemy both depend on it.
    /// </summary>
    private bool ingredientsReady;

    public override void Init()
    {
        base.Init();
    }

    internal void StartAlchemy()
    {
        MonoSingleton<DelusionInventory>.Instance.activeSelectionMode = DelusionInventory.SelectionMode.AlchemyRoot;
        RefreshAlchemy();
    }

    public void SelectAlchemyItem(ItemInstance itemInst, AlchemySlot slotToFill)
    {
        switch (slotToFill)
        {
            case AlchemySlot.ItemA:
                SetAlchemySlot(itemInst, AlchemySlot.ItemA);
                break;
            case AlchemySlot.ItemB:
                SetAlchemySlot(itemInst, AlchemySlot.ItemB);
                break;
        }
        RefreshAlchemy();
    }

    /// <summary>
    /// Writes both the slot component and the matching private field, so the item shown and the
    /// item used for brewing stay the same.
    /// </summary>
    private void SetAlchemySlot(ItemInstance newItem, AlchemySlot slotToChange)
    {
        switch (slotToChange)
        {
            case AlchemySlot.ItemA:
                slotItemA.itemInst = newItem;
                itemA = newItem;
                break;
            case AlchemySlot.ItemB:
                slotItemB.itemInst = newItem;
                itemB = newItem;
                break;
            case AlchemySlot.EndItem:
                slotItemEnd.itemInst = newItem;
                itemEnd = newItem;
                break;
        }
    }

    private void RefreshAlchemy()
    {
        MonoSingleton<DelusionInventory>.Instance.CalculateExitButton();
        // The previous result is always discarded first and is rebuilt below only when both
        // ingredients are present.
        itemEnd = null;
        slotItemEnd.itemInst = null;
        if (itemA != null)
        {
            slotItemA.itemInst = itemA;
            // A stack at amount 0 or less, such as one used up by the last brew, is removed from
            // its slot.
            if (itemA.amount <= 0)
            {
                SetAlchemySlot(null, AlchemySlot.ItemA);
            }
        }
        if (itemB != null)
        {
            slotItemB.itemInst = itemB;
            if (itemB.amount <= 0)
            {
                SetAlchemySlot(null, AlchemySlot.ItemB);
            }
            if (itemA != null && itemB != null)
            {
                // If B is the same item and rarity as A and has exactly one unit, B is emptied, so
                // a single unit cannot fill both slots.
                if (itemB.item.itemID == itemA.item.itemID && itemB.rarity == itemA.rarity && itemB.amount == 1)
                {
                    SetAlchemySlot(null, AlchemySlot.ItemB);
                }
            }
        }
        if (itemA != null && itemB != null)
        {
            ingredientsReady = true;
            // The pair is built with the four-argument constructor, so it carries no result and no
            // any-rarity flags.
            ingredientCombo = new AlchemyCombo(itemA.item.itemID, itemA.rarity, itemB.item.itemID, itemB.rarity);
            endItemCombo = CheckAlchemyComboMatch(ingredientCombo, MonoSingleton<DelusionItemDatabase>.Instance.database.alchemyMasterComboList);
            if (endItemCombo != null)
            {
                itemEnd = MonoSingleton<DelusionInventory>.Instance.CreateItem(endItemCombo.itemID_End, endItemCombo.itemRarity_End, 1);
            }
            else
            {
                // ingredientsReady was set just above, and CalculateFailItem returns null without
                // it.
                itemEnd = CalculateFailItem();
            }
            // The real result is shown only if this pair was brewed before. Otherwise an unknown
            // Poor item is displayed, while itemEnd still holds the real result that CreateAlchemy
            // stores.
            if (CheckAlchemyComboMatch(ingredientCombo, MonoSingleton<DelusionStats>.Instance.characterStats.alchemyIngredientComboList) != null)
            {
                slotItemEnd.itemInst = itemEnd;
                return;
            }
            slotItemEnd.itemInst = MonoSingleton<DelusionInventory>.Instance.CreateItem("unknown", ItemRarity.Poor, 1);
            return;
        }
        ingredientsReady = false;
    }

    public void CreateAlchemy()
    {
        if (ingredientsReady)
        {
            // One unit of each ingredient is spent and the prepared result is stored. The refresh
            // below then clears any slot whose stack reached zero.
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(itemA, 1, false);
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(itemB, 1, false);
            MonoSingleton<DelusionInventory>.Instance.StoreItem(itemEnd, ItemPopupMode.PopupIfNew, 1);
            // This lookup keeps the known-combo list free of duplicates. Pairs added here later
            // match only at the same rarities.
            if (CheckAlchemyComboMatch(ingredientCombo, MonoSingleton<DelusionStats>.Instance.characterStats.alchemyIngredientComboList) == null)
            {
                MonoSingleton<DelusionStats>.Instance.characterStats.alchemyIngredientComboList.Add(ingredientCombo);
            }
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
            RefreshAlchemy();
            return;
        }
        // Without two ingredients, a note is shown instead of brewing.
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconAlchemy", "NOTE_ALCHEMY", false);
    }

    public ItemInstance CalculateFailItem()
    {
        if (!ingredientsReady)
        {
            return null;
        }
        // The fail item takes the higher rarity by enum value. If B's value exceeds A's, B's
        // rarity is used, and a tie keeps A's.
        ItemRarity rarity = itemA.rarity;
        if (itemB.rarity > itemA.rarity)
        {
            rarity = itemB.rarity;
        }
        return MonoSingleton<DelusionInventory>.Instance.CreateItem("aqua", rarity, 1);
    }

    public void ClearSlot(AlchemySlot slotToClear)
    {
        // Clearing EndItem here has no lasting effect, because the refresh discards and rebuilds
        // the result anyway.
        SetAlchemySlot(null, slotToClear);
        RefreshAlchemy();
    }

    public void ClearAllSlots()
    {
        SetAlchemySlot(null, AlchemySlot.ItemA);
        SetAlchemySlot(null, AlchemySlot.ItemB);
        RefreshAlchemy();
    }

    private bool CrossReferenceCombo(string comboID, ItemRarity comboRarity, string listID, ItemRarity listRarity, bool acceptsAnyRarity)
    {
        bool matches = false;
        // The IDs must be equal, and the rarities must be equal unless the list entry accepts any
        // rarity in that position.
        if (comboID == listID && (comboRarity == listRarity || acceptsAnyRarity))
        {
            matches = true;
        }
        return matches;
    }

    /// <summary>
    /// Returns the first list entry that both ingredients match, in either order, or null when none
    /// matches or the list is empty. The entry's flags decide how rarity is matched.
    /// </summary>
    public AlchemyCombo CheckAlchemyComboMatch(AlchemyCombo comboToCheck, List<AlchemyCombo> listToCheck)
    {
        bool foundA = false;
        bool foundB = false;
        bool slotAUsed = false;
        bool slotBUsed = false;
        AlchemyCombo matchedCombo = null;
        for (int i = 0; i < listToCheck.Count; i++)
        {
            // Ingredient A is tried against the entry's A position first and then its B position,
            // and the position it takes is recorded.
            if (CrossReferenceCombo(comboToCheck.itemID_A, comboToCheck.itemRarity_A, listToCheck[i].itemID_A, listToCheck[i].itemRarity_A, listToCheck[i].itemA_AcceptsAnyRarity))
            {
                foundA = true;
                slotAUsed = true;
            }
            else if (CrossReferenceCombo(comboToCheck.itemID_A, comboToCheck.itemRarity_A, listToCheck[i].itemID_B, listToCheck[i].itemRarity_B, listToCheck[i].itemB_AcceptsAnyRarity))
            {
                foundA = true;
                slotBUsed = true;
            }

            // Ingredient B may use only the position A left free. For example, with entry (Y any
            // rarity, X) and pair (X, Y), A takes the entry's B position and B then matches Y in
            // position A.
            if (!slotAUsed && CrossReferenceCombo(comboToCheck.itemID_B, comboToCheck.itemRarity_B, listToCheck[i].itemID_A, listToCheck[i].itemRarity_A, listToCheck[i].itemA_AcceptsAnyRarity))
            {
                foundB = true;
            }
            else if (!slotBUsed && CrossReferenceCombo(comboToCheck.itemID_B, comboToCheck.itemRarity_B, listToCheck[i].itemID_B, listToCheck[i].itemRarity_B, listToCheck[i].itemB_AcceptsAnyRarity))
            {
                foundB = true;
            }
            if (foundA && foundB)
            {
                matchedCombo = listToCheck[i];
                break;
            }
            // The flags are reset so each entry is judged on its own.
            foundA = false; foundB = false;
            slotAUsed = false; slotBUsed = false;
        }
        return matchedCombo;
    }
}
