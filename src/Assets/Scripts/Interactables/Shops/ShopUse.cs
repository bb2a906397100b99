/*
 * A usable shop: using it opens the shop canvas through DelusionGUI with the current inventory and
 * the categories it accepts for selling. While enabled, it listens for the DayPassed event on
 * DelusionDayNight and restocks by topping up or adding items from shopRestock. The inventory list
 * is what the save system captures and restores.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopUse : UsableBase, ISaveable
{
    public List<ItemInstance> shopRestock;
    public List<ItemInstance> shopInventory;

    public SellCategory[] sellCategories; // the categories this shop allows sales for

    public override void PlayerUse()
    {
        base.PlayerUse();

        ActivateObject();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        MonoSingleton<DelusionGUI>.Instance.ActivateShopCanvas(shopInventory, sellCategories);
    }

    private void OnEnable()
    {
        MonoSingleton<DelusionDayNight>.Instance.DayPassed += RestockShop;
    }

    private void OnDisable()
    {
        if(MonoSingleton<DelusionDayNight>.Instance != null)
            MonoSingleton<DelusionDayNight>.Instance.DayPassed -= RestockShop;
    }

    private void RestockShop()
    {
        // Recalculates every item already for sale before the restock entries are merged in.
        foreach (ItemInstance item in shopInventory) { item.CalculateItemInstance(); }
        for (int i = 0; i < shopRestock.Count; i++)
        {
            shopRestock[i].CalculateItemInstance();

            ItemInstance restockItem = shopRestock[i];
            ItemInstance itemInShop = null;

            // Matching rule: stackable items with rarity, and all non-stackable items, match on
            // both itemID and rarity, while stackable items without rarity match on itemID alone.
            // In the loops the last match wins, whereas Find returns the first.
            if (restockItem.item.isStackable)
            {
                if (restockItem.item.hasRarity)
                {
                    for (int shopIndex = 0; shopIndex < shopInventory.Count; shopIndex++)
                    {
                        if (shopInventory[shopIndex].item.itemID == restockItem.item.itemID &&
                            shopInventory[shopIndex].rarity == restockItem.rarity)
                        {
                            itemInShop = shopInventory[shopIndex];
                        }
                    }
                }
                else
                {
                    itemInShop = shopInventory.Find(myItemInst => myItemInst.item.itemID == restockItem.item.itemID);
                }
            }
            else
            {
                for (int shopIndex = 0; shopIndex < shopInventory.Count; shopIndex++)
                {
                    if (shopInventory[shopIndex].item.itemID == restockItem.item.itemID &&
                        shopInventory[shopIndex].rarity == restockItem.rarity)
                    {
                        itemInShop = shopInventory[shopIndex];
                    }
                }
            }
        
            // Without a match a clone is added, so the restock template itself is never put in the
            // shop. A stackable match is raised to the restock amount but never lowered: a shop
            // count of 2 with a restock of 5 becomes 5, while 7 stays 7. A non-stackable match is
            // left unchanged.
            if (itemInShop == null)
            {
                Debug.Log("shopItem is NULL, so adding a new one: " + restockItem.ReturnItemName());
                shopInventory.Add(restockItem.CloneItem());
            }
            else
            {
                if (restockItem.item.isStackable && itemInShop.amount < restockItem.amount)
                {
                    itemInShop.amount = restockItem.amount;
                }
            }
        }
    }

    #region ISaveable Members

    object ISaveable.CaptureState()
    {
        // Hands back the inventory list itself.
        return shopInventory;
    }

    void ISaveable.RestoreState(object state)
    {
        // The restored object must be a List<ItemInstance>, or the cast throws.
        shopInventory.Clear();
        shopInventory = (List<ItemInstance>)state;
    }

    #endregion ISaveable Members
}
