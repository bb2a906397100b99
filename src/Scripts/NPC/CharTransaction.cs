/*
 * Checks and carries out one non-shop trade an NPC offers: coins or an inventory item in exchange
 * for a bed, lockpicks, an item or an opened gatebridge. The requirement check first writes
 * dialogue facts about the reward's current state, then tests the cost and stores the result as
 * the TransactionReq fact. The item check caches the matched stack in itemCostInstance, which
 * DepleteCost later removes from. A purchase must therefore run the check before depleting;
 * Transaction does this and grants the reward last.
 */
using UnityEngine;

public class CharTransaction : MonoBehaviour
{
    public enum TransactionCost { coin, item }
    [Header("Transaction cost / reward")]
    public TransactionCost transactionCost;
    public TransactionReward transactionReward;
    public enum TransactionReward { bed, lockpicks, item, gatebridge}

    [Header("Transaction cost details")]
    public int coinCost = 1;
    public string itemCostID;
    public int itemCostAmount = 1;
    public bool usesRarity;
    public ItemRarity itemCostRarity;
    /// <summary>
    /// Reset to null and refilled by CheckItemCost on every check; DepleteCost removes from
    /// whatever stack this holds at that moment.
    /// </summary>
    ItemInstance itemCostInstance;

    [Header("Transaction reward details")]
    public int buyAmount = 1;
    public string itemRewardID;
    public ItemRarity itemRewardRarity;

    [Header("Restable Bed:")]
    public RestableBed restableBedScript;

    [Header("Gatebridge:")]
    public Gatebridge gatebridgeScript;

    /// <summary>
    /// Publishes the outcome as the TransactionReq fact on every call, true or false, so dialogue
    /// conditions can read it.
    /// </summary>
    public bool CheckTransactionReqsMet()
    {
        if(CheckTransactionReqsLogic())
        {
            DelusionSave.Instance.Facts.SetFact("TransactionReq", true);
            return true;
        }
        else
        {
            DelusionSave.Instance.Facts.SetFact("TransactionReq", false);
            return false;
        }
    }

    /// <summary>
    /// The reward facts written here (InnBedBought, GatebridgeOpen, or the lockpick check) do not
    /// change the returned value, which depends only on whether the cost can be paid.
    /// </summary>
    bool CheckTransactionReqsLogic()
    {
        // Set the state of whether the bed has been bought. 
        if (transactionReward == TransactionReward.bed)
        {
            Debug.Log("Checking whether bed is restable...");
            if (BedAlreadyRestable()) { DelusionSave.Instance.Facts.SetFact("InnBedBought", true); }
            else { DelusionSave.Instance.Facts.SetFact("InnBedBought", false); }
        }
        // Set the state of whether we have max amount of lockpicks
        if (transactionReward == TransactionReward.lockpicks)
        {
            DelusionStats.Instance.CheckIfPicksAreFull(false);
        }
        // Set the state of whether the gatebridge is already open
        if (transactionReward == TransactionReward.gatebridge)
        {
            // Without a gatebridge reference the GatebridgeOpen fact is left as it was.
            if(gatebridgeScript != null)
            {
                if(gatebridgeScript.saveData.IsActive()) { DelusionSave.Instance.Facts.SetFact("GatebridgeOpen", true); }
                else { DelusionSave.Instance.Facts.SetFact("GatebridgeOpen", false); }
            }
        }
        switch (transactionCost)
        {
            case TransactionCost.coin:
                return CheckCoinCost();

            case TransactionCost.item:
                return CheckItemCost();

            default:
                return false;
        }
    }

    bool CheckCoinCost()
    {
        if (DelusionStats.Instance.CheckEnoughCoin(coinCost)) { return true; }
        else { return false; }
    }

    /// <summary>
    /// Example: itemCostAmount 3 with a matching stack of 2 returns false, and a stack of 3 or more
    /// returns true. With itemCostAmount 1 or less, any stack found passes whatever its amount.
    /// </summary>
    bool CheckItemCost()
    {
        itemCostInstance = null;
        // With usesRarity the match must have itemCostRarity; otherwise any rarity of itemCostID
        // counts.
        if (usesRarity) // use rarity
        {
            if (DelusionInventory.Instance.GetItemFromInventory(itemCostID, itemCostRarity) != null)
            {
                itemCostInstance = DelusionInventory.Instance.GetItemFromInventory(itemCostID, itemCostRarity);
            }
        }
        else // just see if we have it
        {
            Debug.Log("looking for itemID: " + itemCostID);
            if (DelusionInventory.Instance.GetItemFromInvAnyRarity(itemCostID) != null)
            {
                itemCostInstance = DelusionInventory.Instance.GetItemFromInvAnyRarity(itemCostID);
            }
        }

        if (itemCostInstance == null)
        {
            Debug.Log("itemCostInstance is false. returning from func.");
            return false;
        }
        // if only buys 1. Then only 1 needed.
        else if (itemCostAmount < 2) { return true; }
        // Buys 2 because of stack. so only returns true if we have enough
        else if (itemCostInstance.amount >= itemCostAmount) { return true; }
        Debug.Log("itemCostInstance: NOT ENOUGH");
        return false;
    }

    /// <summary>
    /// Uses the stack cached by the last check; if itemCostInstance is null, an item cost takes
    /// nothing.
    /// </summary>
    void DepleteCost()
    {
        Debug.Log("DEPLETING COST");
        switch (transactionCost)
        {
            case TransactionCost.coin:
                DelusionStats.Instance.ReduceCoin(coinCost, true);
                break;

            case TransactionCost.item:
                if (itemCostInstance != null) { DelusionInventory.Instance.RemoveItem(itemCostInstance, itemCostAmount, true); }
                break;
        }
    }

    /// <summary>
    /// Returns false with nothing spent when the requirements fail. Otherwise the cost is taken
    /// before the reward, and true is returned even when the reward step has no bed or bridge
    /// reference to act on.
    /// </summary>
    public bool Transaction()
    {
        if (!CheckTransactionReqsMet()) { return false; }
        DepleteCost();
        switch (transactionReward)
        {
            case TransactionReward.bed:
                BuyBed();
                break;

            case TransactionReward.lockpicks:
                BuyPicks();
                break;

            case TransactionReward.item:
                BuyItem();
                break;

            case TransactionReward.gatebridge:
                BuyBridge();
                break;
        }
        return true;
    }

    // State if bed is purchasable
    bool BedAlreadyRestable()
    {
        // if the bed script is null, there is no innbed in this building. 
        if (restableBedScript == null) { return false; }
        // The reset type is none, so the bed is always restable
        if (restableBedScript.bedResetType == RestableBed.BedResetType.freeToUse) { return true; }
        // The reset type doesn't matter. ALREADY RESTABLE?
        return restableBedScript.saveData.IsActive();
    }

    void BuyBed()
    {
        if (restableBedScript == null) { return; }
        restableBedScript.EnableResting();
    }

    void BuyPicks()
    {
        // buyAmount is the number of picks added.
        DelusionStats.Instance.ChangePicks(buyAmount);
    }

    void BuyItem()
    {
        // Creates buyAmount of the reward item at itemRewardRarity and stores it with a forced
        // note popup.
        ItemInstance tempItem = DelusionInventory.Instance.CreateItem(itemRewardID, itemRewardRarity, buyAmount);
        DelusionInventory.Instance.StoreItem(tempItem, ItemPopupMode.ForceNote, buyAmount);
    }

    void BuyBridge()
    {
        if (gatebridgeScript != null)
        {
            gatebridgeScript.UnlockBridge();
        }
    }
}
