/*
 * Inventory list slot whose use depends on the inventory singleton's selection mode: it uses,
 * equips, buys, sells, or picks an item for upgrade or alchemy.
 */
using UnityEngine.UI; // Required when Using UI elements.
using UnityEngine;

public class SlotInventory : SlotBase 
{
    public override void OnUse()
    {
        // A slot made non-interactable by ItemSlotInteractible only shows the no-materials note.
        if (!canClick)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_NO_MATS", false);
            return;
        }

        // Modes without a case here, such as Quests, make a click do nothing.
        switch (MonoSingleton<DelusionInventory>.Instance.activeSelectionMode)
        {
            case DelusionInventory.SelectionMode.defaultInventory:
                MonoSingleton<DelusionInventory>.Instance.UseItemFromJournal(_itemInst);
                break;
            case DelusionInventory.SelectionMode.EquipmentSelect:
                MonoSingleton<DelusionInventory>.Instance.FinishEquipmentSelection(_itemInst);
                break;
            case DelusionInventory.SelectionMode.Buy:
                MonoSingleton<DelusionInventory>.Instance.StartBuyItem(_itemInst);
                break;
            case DelusionInventory.SelectionMode.Sell:
                MonoSingleton<DelusionInventory>.Instance.StartSellItem(_itemInst);
                break;
            // From the crafting root a pick starts the upgrade selection; in UpgradeSelect the
            // next pick goes to UpgradeSelect.
            case DelusionInventory.SelectionMode.CraftingRoot:
                MonoSingleton<DelusionInventory>.Instance.StartUpgradeSelection(_itemInst);
                break;
            case DelusionInventory.SelectionMode.UpgradeSelect:
                MonoSingleton<DelusionInventory>.Instance.UpgradeSelect(_itemInst);
                break;
            case DelusionInventory.SelectionMode.AlchemySelect:
                MonoSingleton<DelusionInventory>.Instance.FinishAlchemySelection(_itemInst);
                break;
        }
    }
}
