// Confirm screen: buy the shop item at the price DelusionInventory.StartBuyItem worked out.
public class ConfirmPanel_Buy : ConfirmPanelStates
{
    /// <summary>
    /// Builds the question from DelusionInventory's itemToTrade and currentPrice, so both must be
    /// set before the screen starts; a price of 1 reads "for 1 coin" and 5 reads "for 5 coins".
    /// </summary>
    public override void OnStart()
    {
        ItemInstance itemToBuy = MonoSingleton<DelusionInventory>.Instance.itemToTrade;
        int price = MonoSingleton<DelusionInventory>.Instance.currentPrice;
        messageText = "Buy " + itemToBuy.ReturnItemName() + " for " + price + " " + CoinWord(price) + "?";
    }

    public override void OnAccept()
    {
        // Closes the screen first, then FinishBuyItem completes the purchase at the stored price.
        MonoSingleton<DelusionMenu>.Instance.DeactivateConfirmScreen();
        MonoSingleton<DelusionInventory>.Instance.FinishBuyItem();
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
