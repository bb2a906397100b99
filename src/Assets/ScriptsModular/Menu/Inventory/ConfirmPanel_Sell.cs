// Confirm screen: sell one of the item at the price DelusionInventory.StartSellItem worked out.
public class ConfirmPanel_Sell : ConfirmPanelStates
{
    /// <summary>
    /// Reads the same shared fields as the buy screen, itemToTrade and currentPrice. CoinWord picks
    /// the singular only for exactly 1, so a price of 0 also reads "coins".
    /// </summary>
    public override void OnStart()
    {
        ItemInstance itemToSell = MonoSingleton<DelusionInventory>.Instance.itemToTrade;
        int price = MonoSingleton<DelusionInventory>.Instance.currentPrice;
        messageText = "Sell " + itemToSell.ReturnItemName() + " for " + price + " " + CoinWord(price) + "?";
    }

    public override void OnAccept()
    {
        // Closes the screen, then FinishSellItem completes the sale; cancelling only closes the
        // screen.
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
        MonoSingleton<DelusionInventory>.Instance.FinishSellItem();
    }

    public override void OnCancel()
    {
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
    }

    string CoinWord(int amount)
    {
        if (amount == 1)
        {
            return "coin";
        }
        return "coins";
    }
}
