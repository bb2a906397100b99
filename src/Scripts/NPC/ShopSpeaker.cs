/*
 * Holds an NPC shop's stock, opens the shop screen on it, refills it each in-game day and saves
 * it. While enabled, the shop listens for the day-night DayPassed event and runs RestockShop,
 * which tops each restock entry back up in shopInventory. Save and load go through ISaveable,
 * which passes the inventory list itself as the state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopSpeaker : MonoBehaviour, ISaveable
{
    #region ISAVEABLE

    [Header("REMEMBER: Needs Saveable Object Script")]
    public List<ItemInstance> shopRestock;

    public List<ItemInstance> shopInventory;

    [Header("Sell Categories")]
    public SellCategory[] sellCategories;

    [Header("Unique Sell / Buy Prices.")]
    public List<ItemInstance> expensiveGoods;
    public List<ItemInstance> cheapGoods;

    public void Awake()
    {
    }

    /// <summary>
    /// Price overrides go to the inventory first, then the canvas opens on the live shopInventory
    /// list.
    /// </summary>
    public void Activate()
    {
        // delusion gui
        DelusionInventory.Instance.SetBarterValues(expensiveGoods, cheapGoods);
        DelusionGUI.Instance.ActivateShopCanvas(shopInventory, sellCategories);
    }

    private void OnEnable()
    {
        DelusionDayNight.Instance.DayPassed += RestockShop;
    }

    private void OnDisable()
    {
        // Ensure the delegate is removed when the shop is disabled
        if (DelusionDayNight.Instance != null)
        {
            DelusionDayNight.Instance.DayPassed -= RestockShop;
        }
    }

    /// <summary>
    /// Stackable items with rarity, and all non-stackable items, match on ID and rarity, with the
    /// last match winning; stackable items without rarity take the first ID match. A missing entry
    /// is added as a clone. A found stack is only raised: shop 2 with restock 5 becomes 5, while
    /// shop 7 stays 7. Found non-stackable items are left as they are.
    /// </summary>
    void RestockShop()
    {
        // go thru list of items and compare to itemdata.. add and or subtrack amount if neccesary 
        foreach (ItemInstance item in shopInventory) { item.CalculateItemInstance(); }
        for (int i = 0; i < shopRestock.Count; i++)
        {
            shopRestock[i].CalculateItemInstance();
            ItemInstance restockItem = shopRestock[i];
            ItemInstance myItem = null;
            if (restockItem.item.isStackable)
            {
                if (restockItem.item.hasRarity)
                {
                    for (int r = 0; r < shopInventory.Count; r++)
                    {
                        if (shopInventory[r].item.itemID == restockItem.item.itemID && shopInventory[r].rarity == restockItem.rarity)
                        {
                            myItem = shopInventory[r];
                        }
                    }
                }
                else
                {
                    myItem = shopInventory.Find(myItemInst => myItemInst.item.itemID == restockItem.item.itemID);
                }
            }
            else
            {
                for (int r = 0; r < shopInventory.Count; r++)
                {
                    if (shopInventory[r].item.itemID == restockItem.item.itemID && shopInventory[r].rarity == restockItem.rarity)
                    {
                        myItem = shopInventory[r];
                    }
                }
            }
            if (myItem == null) { Debug.Log("shopItem is NULL, so adding a new one: " + restockItem.ReturnItemName()); shopInventory.Add(restockItem.CloneItem()); }
            else
            {
                if (restockItem.item.isStackable)
                {
                    if (myItem.amount < restockItem.amount) { myItem.amount = restockItem.amount; }
                }
            }
        }
    }

    object ISaveable.CaptureState()
    {
        // Returns the field's list object directly.
        return shopInventory;
    }

    /// <summary>
    /// The incoming list replaces the field after the old list is emptied.
    /// </summary>
    void ISaveable.RestoreState(object state)
    {
        shopInventory.Clear();
        shopInventory = (List<ItemInstance>)state;
    }
    #endregion
}
