// Confirm screen: craft/weave the chosen upgrade (DelusionInventory.UpgradeSelect).
public class ConfirmPanel_Upgrade : ConfirmPanelStates
{
    public override void OnStart()
    {
        // Both itemToUpgrade and tempUpgradedItem must already be set on DelusionInventory; the
        // message names the current item first and the upgraded item second.
        ItemInstance itemToUpgrade = MonoSingleton<DelusionInventory>.Instance.itemToUpgrade;
        ItemInstance upgradedItem = MonoSingleton<DelusionInventory>.Instance.tempUpgradedItem;
        messageText = "Upgrade " + itemToUpgrade.ReturnItemName() + " to " + upgradedItem.ReturnItemName() + "?";
    }

    public override void OnAccept()
    {
        // Closes the screen, then hands over to FinishUpgradeSelection; cancelling does nothing
        // but close it.
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
        MonoSingleton<DelusionInventory>.Instance.FinishUpgradeSelection();
    }

    public override void OnCancel()
    {
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
    }
}
