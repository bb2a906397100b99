/*
 * Manages the player's item list stored in the InventoryData asset and drives one paged slot grid
 * that shows it for browsing, picking equipment and alchemy slots, crafting, upgrades, shop buying
 * and selling, and quests. Storing and removing items keeps a save fact per item instance ID in
 * step with the list, merging stackables and capping them at inventoryItemCap. Each screen builds
 * a filtered list into currentlyUsedList (or currentTaskList for quests), then a refresh cuts the
 * page starting at currentTopRow, fills the active 12-slot or 3-slot grid and sets the scroll
 * buttons. Trades, upgrades and journal use share state through itemToTrade, currentPrice,
 * itemToUpgrade, tempUpgradedItem and itemToUseFromJournal, so each Start or Use call must run
 * before its matching Finish or Confirm call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Rendering.PostProcessing;

public class DelusionInventory : MonoSingleton<DelusionInventory>
{
    #region Variables

    #region GUI GameObjects and Data
    [Header("GUI GameObjects and Data")]
    public GameObject[] inventoryDisplaySlots = new GameObject[12];
    /// <summary>
    /// Slots of the one-column grid used by shop, upgrade and quest screens; three slots match the
    /// 1 x 3 layout that SmallGridCalculate sets.
    /// </summary>
    public GameObject[] smallGridDisplaySlots = new GameObject[3];
    /// <summary>
    /// Columns and rows are not fixed: SmallGridCalculate and LargeGridCalculate overwrite them
    /// each time a page is calculated, and CalculateRows divides by whatever column count is
    /// current.
    /// </summary>
    private int inventoryColumns = 4;
    private int inventoryRows = 3;
    /// <summary>
    /// Upper bound for a stackable entry's amount in both inventory and shop; a stack already at
    /// the cap refuses further additions in StoreItem.
    /// </summary>
    public int inventoryItemCap = 999;
    /// <summary>
    /// The shop's own stock; StartShop assigns the caller's list object itself, so buying and
    /// selling edit that list directly.
    /// </summary>
    List<ItemInstance> actualShopList = new List<ItemInstance>();
    /// <summary>
    /// Copy of the shop stock references used for the buy page, rebuilt from actualShopList after
    /// each trade so the page reflects new amounts.
    /// </summary>
    List<ItemInstance> duplicateShopList = new List<ItemInstance>();
    /// <summary>
    /// Filtered list for the current screen; several methods replace it with a new list from
    /// FindAll, and currentlyUsedList often points at the same object.
    /// </summary>
    List<ItemInstance> categoryItemList = new List<ItemInstance>();
    /// <summary>
    /// Narrower list built by ChangeItemCategorySpecific for equipment and alchemy selection.
    /// </summary>
    List<ItemInstance> subCategoryItemList = new List<ItemInstance>();
    /// <summary>
    /// The list that paging and scroll checks read; it is an alias, so clearing it in
    /// SwitchCategoryEssentials empties whichever list it last pointed to.
    /// </summary>
    List<ItemInstance> currentlyUsedList = new List<ItemInstance>();
    /// <summary>
    /// Slice of currentlyUsedList on the current page, rebuilt by CalculateCurrentRange.
    /// </summary>
    public List<ItemInstance> currentlyShownItemsList = new List<ItemInstance>();
    /// <summary>
    /// Quests filtered by completion state; paged and scrolled like currentlyUsedList but with the
    /// one-column layout.
    /// </summary>
    List<Task> currentTaskList = new List<Task>();
    List<Task> currentlyShownQuestsList = new List<Task>();
    #endregion

    #region Confirm Panel Data
    [Header("Used by confirm panel")]
    [HideInInspector]
    public int currentPrice;
    [HideInInspector]
    public ItemInstance itemToTrade;
    [HideInInspector]
    public ItemInstance itemToUpgrade;
    [HideInInspector]
    public ItemInstance tempUpgradedItem;
    /// <summary>
    /// Which grid is active; EnableGrid sets it, and CalculateCurrentRange and FillInventoryDisplay
    /// choose layout and slot array from it.
    /// </summary>
    private GridType gridType;
    #endregion

    #region References
    [Header("Inventory Data SO")]
    public InventoryData inventoryData;
    #endregion

    #region BUTTONS & OBJECTS
    public Button scrollUp;
    public Button scrollDown;
    public Sprite blankSprite;
    public GameObject firstSelected;
    public GameObject firstSelectedSmallGrid;
    public GameObject inventoryGridOfTwelve;
    public GameObject inventoryGridOfThree;
    public GameObject coinsPanel;
    public GameObject noItemCancelBtn;
    #endregion

    #region Standalone Item Box
    [Header("Standalone Item Box")]
    [SerializeField] protected InfoContextual infoContextual;
    #endregion

    #region Variables
    [Header("Variables")]
    public SelectionMode activeSelectionMode;
    /// <summary>
    /// Last result of CalculateRows, stored as a side effect of every row count.
    /// </summary>
    private int numberOfRows;
    /// <summary>
    /// True when the visible page has no entries; FillInventoryDisplay sets it just before
    /// CalculateExitButton reads it.
    /// </summary>
    bool listIsEmpty;
    public ActiveInventoryCategory activeInvCat;
    public SellCategory[] activeSellCategories;
    public ActiveQuestCategory activeQuestCat;
    /// <summary>
    /// Set by the scrollbar calculations; ScrollUpList and ScrollDownList ignore input while the
    /// matching flag is false.
    /// </summary>
    public bool scrollUpPossible, scrollDownPossible;
    /// <summary>
    /// True for 0.3 seconds of real time after a scroll step, so held input moves at most one row
    /// per interval.
    /// </summary>
    bool scrollDelay;
    #endregion

    #region Scrollbar
    public GameObject scrollBarObject;
    Scrollbar scrollbar;
    public GameObject scrollBarFakeObject;
    Scrollbar scrollbarFake;
    #endregion

    #region InventorySubTypes
    [Header("InventorySubTypes")]
    public GameObject invCategoryTabsParent;
    public GameObject[] invCategoryObjs = new GameObject[5];
    #endregion

    #region Page ScrollingVariables
    [Header("Page ScrollingVariables")]
    public int currentTopRow = 1;
    #endregion

    #region Shop Barter Values
    [Header("Shop Barter Values")]
    List<ItemInstance> expensiveGoods = new List<ItemInstance>();
    List<ItemInstance> cheapGoods = new List<ItemInstance>();
    #endregion

    #region Instance Variables
    /// <summary>
    /// Slot chosen by StartEquipmentSelection and used by FinishEquipmentSelection;
    /// ReturnToEquipmentScreen resets it to None.
    /// </summary>
    private EquippedSlot equipmentSlotToFill;
    /// <summary>
    /// Slot chosen by StartAlchemySelection and passed on in FinishAlchemySelection;
    /// ReturnToAlchemyScreen resets it to ItemA.
    /// </summary>
    private AlchemySlot alchemySlotToFill;
    /// <summary>
    /// Remembered so ReturnToCraftingScreen reopens crafting or weaving, whichever was opened last.
    /// </summary>
    private CraftType lastUsedCraftMode;
    #endregion

    #region Item Usage From Journal Variables
    /// <summary>
    /// Entry chosen in UseItemFromJournal and acted on by ConfirmJournalItem once the confirm panel
    /// is accepted.
    /// </summary>
    private ItemInstance itemToUseFromJournal;
    /// <summary>
    /// Text key for the confirm panel, set to "CONFIRM_EQUIP_ITEM" or "CONFIRM_USE_ITEM" just
    /// before the panel opens.
    /// </summary>
    public string itemToUseFromJournalNote;
    #endregion

    /// <summary>
    /// Inventory tabs; each value selects one ItemCategory in SwitchInventoryCategory. Values start
    /// at 1, not 0.
    /// </summary>
    public enum ActiveInventoryCategory
    {
        equipment = 1,
        accessories = 2,
        useables = 3,
        spells = 4,
        key = 5
    }
    public enum ActiveQuestCategory
    {
        active = 1,
        completed = 2
    }

    public enum GridType
    {
        largeGrid = 0,
        smallGrid = 1
    }

    public enum SelectionMode
    {
        defaultInventory = 0,
        EquipmentSelect = 1,
        Buy = 2,
        Sell = 3,
        CraftingRoot = 4,
        UpgradeSelect = 5,
        AlchemySelect = 6,
        Quests = 7,
        AlchemyRoot = 8
    }
    #endregion

    [Header("Reset")]
    [SerializeField]
    private bool resetOnAwake;

    /// <summary>
    /// Checks grid size against the slot array, caches the two scrollbars, optionally clears the
    /// inventory and hooks scroll input. The size check only logs an error on mismatch and does not
    /// stop setup.
    /// </summary>
    public override void Init()
    {
        base.Init();

        if (inventoryColumns * inventoryRows != inventoryDisplaySlots.Length)
        {
            Debug.LogError
                (
                "Inventory columns and rows (ints) do not match the number of slots (GameObjects)!"
                );
        }

        if (scrollBarObject.GetComponent<Scrollbar>() != null)
        {
            scrollbar = scrollBarObject.GetComponent<Scrollbar>();
        }

        if (scrollBarFakeObject.GetComponent<Scrollbar>() != null)
        {
            scrollbarFake = scrollBarFakeObject.GetComponent<Scrollbar>();
        }

        if (resetOnAwake)
        {
            inventoryData.inventoryDataList.Clear();
        }

        // Subscribed here and removed in OnDestroy, so the input singleton does not keep a
        // reference to this object after it is destroyed.
        MonoSingleton<DelusionInput>.Instance.ScrollDown += ScrollDownList;
        MonoSingleton<DelusionInput>.Instance.ScrollUp += ScrollUpList;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // The null check avoids touching a missing input singleton during teardown.
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.ScrollDown -= ScrollDownList;
            MonoSingleton<DelusionInput>.Instance.ScrollUp -= ScrollUpList;
        }
    }

    #region ADD AND REMOVE ACTUAL INVENTORY ITEMS
    /// <summary>
    /// This method changes the Fact in the Progression Save Data.
    /// </summary>
    /// <param name="itemInstance"></param>
    /// <param name="isAdding"></param>
    /// <param name="isStackable"></param>
    private void ChangeItemFact(ItemInstance itemInstance, bool isAdding, bool isStackable)
    {
        // Stackables store their current amount as the fact value; non-stackables store a count of
        // copies held under the instance ID.
        if (isStackable)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(itemInstance.itemInstanceID, itemInstance.amount);
        }
        else
        {
            int newValue;
            // Adding raises an existing count by one or starts it at 1. Example: a fact of 2
            // becomes 3.
            if (isAdding)
            {
                if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(itemInstance.itemInstanceID, out newValue))
                {
                    newValue += 1;
                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact(itemInstance.itemInstanceID, newValue);
                }
                else
                {
                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact(itemInstance.itemInstanceID, 1);
                }
            }
            else
            {
                // Removing lowers the count and clamps it at 0, so a count of 0 stays 0; a missing
                // fact is created as 0.
                if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(itemInstance.itemInstanceID, out newValue))
                {
                    newValue -= 1;
                    newValue = Mathf.Clamp(newValue, 0, 999999);
                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact(itemInstance.itemInstanceID, newValue);
                }
                else
                {
                    MonoSingleton<DelusionSave>.Instance.Facts.SetFact(itemInstance.itemInstanceID, 0);
                }
            }
        }
    }

    /// <summary>
    /// Lockpicks go to the player's pick counter instead of the item list: the purchase is refused
    /// when picks are full, otherwise the override amount is added, or 1 when the override is 0 or
    /// less. Other items are cloned so the shop entry and the inventory entry are separate objects,
    /// and the clone's amount is set to the override before StoreItem.
    /// </summary>
    public bool StoreItemFromShop(ItemInstance itemInstance, ItemPopupMode itemPopupMode, int itemAmountOverride)
    {
        if(itemInstance.item.itemID == "lockpick")
        {
            if (MonoSingleton<DelusionStats>.Instance.CheckIfPicksAreFull(true))
            {
                return false;
            }
            if(itemAmountOverride > 0)
            {
                MonoSingleton<DelusionStats>.Instance.IncreaseLockpicks(itemAmountOverride, true);
            }
            else
            {
                MonoSingleton<DelusionStats>.Instance.IncreaseLockpicks(1, true);
            }
            return true;
        }
        else
        {
            ItemInstance cloneItem = itemInstance.CloneItem();
            cloneItem.amount = itemAmountOverride;
            return StoreItem(cloneItem, itemPopupMode, itemAmountOverride);
        }
    }

    /// <summary>
    /// Adds an item and returns false only when a matching stack is already at the cap. A positive
    /// override is used as is; otherwise the item's own amount is clamped into 1..inventoryItemCap,
    /// so 0 becomes 1 and 1500 becomes 999.
    /// </summary>
    public bool StoreItem(ItemInstance itemInstance, ItemPopupMode itemPopupMode = ItemPopupMode.PopupIfNew, int itemAmountOverride = 0)
    {
        itemInstance.CalculateItemInstance();
        int intendedAmount;

        if (itemAmountOverride > 0)
        {
            intendedAmount = itemAmountOverride;
        }
        else
        {
            itemInstance.amount = Mathf.Clamp(itemInstance.amount, 1, inventoryItemCap);
            intendedAmount = itemInstance.amount;
        }

        // Picking up the journal item also sets a flag on the player's stats.
        if (itemInstance.item.itemID == "journal")
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.playerHasInvJournal = true;
        }
        //When we have a stackable item; when we find a new one of that item, we instead add it to the existing amount.
        //Otherwise, each trade creates a new entry that must be kept track of.
        if (itemInstance.item.isStackable)
        {
            // Only the first stack matching by ID and rarity is merged into.
            for (int i = 0; i < inventoryData.inventoryDataList.Count; i++)
            {
                if (CheckItemMatchesIDAndRarity(inventoryData.inventoryDataList[i], itemInstance))
                {
                    if(inventoryData.inventoryDataList[i].amount >= inventoryItemCap)
                    {
                        Debug.Log("inventoryData.inventoryDataList[i].amount: " + inventoryData.inventoryDataList[i].amount +
                            " is more than inventoryItemCap : " + inventoryItemCap);
                        MonoSingleton<DelusionNote>.Instance.StartNewNote
                            (null, MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_CANT_STORE"), false);
                        return false;
                    }
                    // Overflow is trimmed rather than refused. Example: cap 999, stack 995, adding
                    // 10 logs a warning and the clamp below leaves 999.
                    if (intendedAmount + inventoryData.inventoryDataList[i].amount > inventoryItemCap)
                    {
                        Debug.LogWarning(itemInstance.ReturnItemName() + " was over the item cap limit; some of its amount was trimmed.");
                    }
                    // Merging into an existing stack shows the full tooltip only for ForcePopup;
                    // other modes show a short gained note with the item sprite.
                    if (itemPopupMode == ItemPopupMode.ForcePopup)
                    {
                        ShowItemTooltip(itemInstance);
                    }
                    else
                    {
                        string note;
                        note = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_GAINED") + " " + itemInstance.ReturnItemName();
                        MonoSingleton<DelusionNote>.Instance.StartNewNote(itemInstance.ReturnItemSprite(), note, true);
                    }
                    inventoryData.inventoryDataList[i].amount += intendedAmount;
                    inventoryData.inventoryDataList[i].amount = Mathf.Clamp(inventoryData.inventoryDataList[i].amount, 0, inventoryItemCap);
                    // The stack's new amount is written as its fact; this merge path returns
                    // without calling Save, unlike the new-entry path below.
                    ChangeItemFact(inventoryData.inventoryDataList[i], true, true);
                    MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();
                    return true;
                }
            }
        }

        // Non-stackables and stackables with no match become their own entry. AddItem runs before
        // ChangeItemFact so its check for an existing fact sees the state from before this pickup.
        AddItem(itemInstance, itemPopupMode);
        ChangeItemFact(itemInstance, true, itemInstance.item.isStackable);
        MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();
        // Saving is skipped while debug mode is on.
        if (!MonoSingleton<DelusionManager>.Instance.debugMode)
        {
            MonoSingleton<DelusionSave>.Instance.Save();
        }
        return true;
    }

    /// <summary>
    /// Rarity is only checked if the item from the inventory list actually has rarity -
    /// if the item does not have rarity, as long as the ItemID is the same, the rarity never matters.
    /// </summary>
    /// <param name="itemFromList"></param>
    /// <param name="newItemToStore"></param>
    /// <returns></returns>
    public bool CheckItemMatchesIDAndRarity(ItemInstance itemFromList, ItemInstance newItemToStore)
    {
        bool matches = false;
        bool itemIDMatch = false;
        bool rarityMatches = false;

        if (itemFromList.item.itemID == newItemToStore.item.itemID)
        {
            itemIDMatch = true;
        }
        if (!itemFromList.item.hasRarity)
        {
            rarityMatches = true;
        }
        else
        {
            if (itemFromList.rarity == newItemToStore.rarity)
            {
                rarityMatches = true;
            }
        }

        if (itemIDMatch && rarityMatches)
        {
            matches = true;
        }
        return matches;
    }

    public ItemInstance GetItemFromInventory(string itemID, ItemRarity rarity)
    {
        return GetItemFromInv(itemID, rarity, true);
    }

    public ItemInstance GetItemFromInvAnyRarity(string itemID)
    {
        // With rarityMatters false, GetItemFromInv returns the first entry with this ID whatever
        // its rarity; the rarity passed is not compared.
        return GetItemFromInv(itemID, ItemRarity.Poor, false);
    }

    /// <summary>
    /// Rarity should be omitted if the item does not use it, as item-specific rarities are irrelevant.
    /// </summary>
    /// <param name="itemID"></param>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public bool RemoveItemByID(string itemID, ItemRarity rarity, bool rarityMatters, int amtToRemove, bool hasNote)
    {
        ItemInstance itemInstance = GetItemFromInv(itemID, rarity, rarityMatters);
        if (itemInstance == null)
        {
            return false;
        }
        else
        {
            return RemoveItem(itemInstance, amtToRemove, hasNote);
        }
    }

    /// <summary>
    /// Scans in list order and returns the first entry matching one of three rules: any entry with
    /// the ID when rarity does not matter, an entry with the ID whose item has no rarity, or an
    /// entry with both ID and rarity equal. Example: asking for ID X at Fine with rarity mattering
    /// skips a Common X whose item has rarity and returns the Fine X. Returns null when nothing
    /// matches.
    /// </summary>
    private ItemInstance GetItemFromInv(string itemID, ItemRarity rarity, bool rarityMatters)
    {
        for (int i = 0; i < inventoryData.inventoryDataList.Count; i++)
        {
            if (!rarityMatters)
            {
                if (inventoryData.inventoryDataList[i].item.itemID == itemID)
                {
                    return inventoryData.inventoryDataList[i];
                }
            }
            if (inventoryData.inventoryDataList[i].item.itemID == itemID)
            {
                if (!inventoryData.inventoryDataList[i].item.hasRarity)
                {
                    return inventoryData.inventoryDataList[i];
                }
            }
            if (rarityMatters)
            {
                if (inventoryData.inventoryDataList[i].item.itemID == itemID
                && inventoryData.inventoryDataList[i].rarity == rarity)
                {
                    Debug.Log("item found - rarity MATTERS and rarity MATCHES.");
                    return inventoryData.inventoryDataList[i];
                }
            }
        }
        Debug.Log("[GetItemFromInv] Item not found.");
        return null;
    }

    public void RefreshAllItemsFromDatabase()
    {
        foreach(ItemInstance it in inventoryData.inventoryDataList)
        {
            it.CalculateItemInstance();
        }
    }

    /// <summary>
    /// Looks the item up in the database by ID and wraps it in a new instance with the given rarity
    /// and amount; nothing is added to the inventory here.
    /// </summary>
    public ItemInstance CreateItem(string itemID, ItemRarity quality, int amount)
    {
        Item item = MonoSingleton<DelusionItemDatabase>.Instance.GetItem(itemID);
        Debug.Log("newItem = " + item.itemID);

        ItemInstance newItem = new ItemInstance(item, quality, amount);

        return newItem;
    }

    /// <summary>
    /// An existing fact for the instance ID means this item was held before, so a short note is
    /// shown; with no fact yet, and unless ForceNote is given, the full tooltip opens instead.
    /// </summary>
    private void AddItem(ItemInstance itemInstance, ItemPopupMode itemPopupMode)
    {
        inventoryData.inventoryDataList.Add(itemInstance);
        int placeHolderFact;
        bool isInSave = MonoSingleton<DelusionSave>.Instance.Facts.GetFact(itemInstance.itemInstanceID, out placeHolderFact);

        if (itemPopupMode == ItemPopupMode.ForceNote || isInSave)
        {
            string note;
            note = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_ITEM_GAINED") + " " + itemInstance.ReturnItemName();
            MonoSingleton<DelusionNote>.Instance.StartNewNote(itemInstance.ReturnItemSprite(), note, true);
        }
        else
        {
            ShowItemTooltip(itemInstance);
        }

        Debug.Log("Adding to inventory " + itemInstance);
    }

    /// <summary>
    /// Walks the list backwards so removing an entry does not skip the next one, comparing entries
    /// with == against the given instance. Stackables lose amountToRemove and drop out when
    /// depleted; non-stackables are removed whole and their count fact goes down by one. Returns
    /// true if any entry matched, and the note appears only when hasNote is also true.
    /// </summary>
    public bool RemoveItem(ItemInstance itemInstance, int amountToRemove = 1, bool hasNote = true)
    {
        bool wasItemRemoved = false;
        for (int i = inventoryData.inventoryDataList.Count - 1; i >= 0; i--)
        {
            if (inventoryData.inventoryDataList[i] == itemInstance)
            {
                Debug.Log("inventoryDataList[i]: ID:" + inventoryData.inventoryDataList[i].item.itemID
                    + " name: " + inventoryData.inventoryDataList[i].ReturnItemName()
                    + " rarity: " + inventoryData.inventoryDataList[i].rarity);

                Debug.Log("inventoryDataList[i]: ID:" + itemInstance.item.itemID
                    + " name: " + itemInstance.ReturnItemName()
                    + " rarity: " + itemInstance.rarity);
                if (itemInstance.item.isStackable)
                {
                    // DepleteStackableItem returns true when some amount is left and false when
                    // the entry was taken out of the list.
                    if (DepleteStackableItem(inventoryData.inventoryDataList[i], amountToRemove))
                    {
                        //not depleted, therefore amount was subtracted and should now be saved in fact
                        ChangeItemFact(inventoryData.inventoryDataList[i], false, true);
                    }
                    else
                    {
                        //depleted items removed already
                        ChangeItemFact(itemInstance, false, true);
                    }
                }
                else
                {
                    // Unequipped first so the equipped state ends before the entry leaves the
                    // list.
                    if (itemInstance.isEquipped) { itemInstance.OnUnequip(); }
                    inventoryData.inventoryDataList.Remove(inventoryData.inventoryDataList[i]);
                    ChangeItemFact(itemInstance, false, false);
                }
                wasItemRemoved = true;
            }
            MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();
        }
        if (wasItemRemoved & hasNote)
        {
            string note;
            note = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_ITEM_REMOVED") + " " + itemInstance.ReturnItemName();
            MonoSingleton<DelusionNote>.Instance.StartNewNote(itemInstance.ReturnItemSprite(), note, true);
            Debug.Log("Removing from inventory " + itemInstance);
        }
        return wasItemRemoved;
    }

    /// <summary>
    /// Returns true when the stack still holds items, or when the item is not stackable, and false
    /// after a depleted stack is removed from the list. Example: a stack of 3 reduced by 1 returns
    /// true; a stack that ReduceAmount_TrueIfDepleted reports as depleted is removed and returns
    /// false.
    /// </summary>
    public bool DepleteStackableItem(ItemInstance stackable, int amount)
    {
        //find me a stackable whose ID matches the stackable given
        //reduce its amounts
        //if amount = 0, remove from inventory list
        if (stackable.item.isStackable)
        {
            ItemInstance item = inventoryData.inventoryDataList.Find(myItemInst => myItemInst == stackable);
            if (item.ReduceAmount_TrueIfDepleted(amount))
            {
                inventoryData.inventoryDataList.Remove(item);
                MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList.TrimExcess();
                return false;
            }
            else
            {
                //item not depleted
                return true;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Merges a stackable into the first shop entry with the same ID and rarity, clamped at
    /// inventoryItemCap; otherwise appends a clone holding amountToAdd, so the shop never keeps the
    /// seller's own object.
    /// </summary>
    public void StoreItemInShop(ItemInstance itemInstance, int amountToAdd)
    {
        itemInstance.CalculateItemInstance();
        ItemInstance shopItem;
        if (itemInstance.item.isStackable)
        {
            for (int i = 0; i < actualShopList.Count; i++)
            {
                if (CheckItemMatchesIDAndRarity(actualShopList[i], itemInstance))
                {
                    actualShopList[i].amount += amountToAdd;
                    actualShopList[i].amount = Mathf.Clamp(actualShopList[i].amount, 0, inventoryItemCap);
                    return;
                }
            }
        }

        shopItem = itemInstance.CloneItem();
        shopItem.amount = amountToAdd;
        actualShopList.Add(shopItem);
    }

    /// <summary>
    /// Matches shop entries with == while walking backwards; stackables are reduced through
    /// DepleteShopStackable and others are removed whole.
    /// </summary>
    public bool RemoveItemFromShop(ItemInstance itemInstance, int amountToRemove)
    {
        bool wasItemRemoved = false;
        for (int i = actualShopList.Count - 1; i >= 0; i--)
        {
            if (actualShopList[i] == itemInstance)
            {
                if (itemInstance.item.isStackable)
                {
                    DepleteShopStackable(itemInstance, amountToRemove);
                }
                else
                {
                    actualShopList.Remove(actualShopList[i]);
                }
                wasItemRemoved = true;
            }
        }
        return wasItemRemoved;
    }

    /// <summary>
    /// Subtracts the amount and removes the entry once fewer than 1 remain. Example: 2 minus 1
    /// leaves 1 and stays; 1 minus 1 leaves 0 and is removed.
    /// </summary>
    public void DepleteShopStackable(ItemInstance stackable, int amount)
    {
        if (stackable.item.isStackable)
        {
            stackable.amount -= amount;
            if (stackable.amount < 1)
            {
                actualShopList.Remove(stackable);
                actualShopList.TrimExcess();
            }
        }
    }
    #endregion

    #region Show Item Tooltip
    /// <summary>
    /// Refreshes the current inventory tab, opens the item GUI and shows the tooltip, then shows it
    /// again one frame later through DelayedItemRefresh, after that frame's updates have run.
    /// </summary>
    private void ShowItemTooltip(ItemInstance itemInstance)
    {

        SwitchInventoryCategory(activeInvCat, false);
        MonoSingleton<DelusionGUI>.Instance.ActivateItem();
        infoContextual.ShowTooltip(itemInstance);
        StartCoroutine(DelayedItemRefresh(itemInstance));
    }

    IEnumerator DelayedItemRefresh(ItemInstance itemInst)
    {
        // Yielding 0 waits a single frame before the tooltip is shown again.
        yield return 0;
        infoContextual.ShowTooltip(itemInst);
    }
    #endregion

    #region Scrolling Page and Method Version
    /// <summary>
    /// Scrolls the displayed list down by one row.
    /// </summary>
    public void ScrollDownList()
    {
        if (!scrollDownPossible || scrollDelay)
        {
            return;
        }

        // Last row on screen, one-based. Example: top row 2 with 3 rows visible shows rows 2 to 4.
        int lastVisibleRow = (currentTopRow + inventoryRows - 1);

        // Quests page through currentTaskList with one quest per row. Example: 5 quests give 5
        // rows, so from top row 2 (rows 2 to 4 visible) one more step down is allowed.
        if (activeSelectionMode == SelectionMode.Quests && CalculateTotalQuestRows(currentTaskList) > lastVisibleRow)
        {
            currentTopRow++;
            CalculateQuestRange(currentTaskList);
            RefreshQuests();
            StartCoroutine(ScrollDelay());
            return;
        }
        else
        {
            if (CalculateTotalRows(currentlyUsedList) > lastVisibleRow)
            {
                currentTopRow++;
                RefreshInventory();
            }

            // The delay starts even when no row was added.
            StartCoroutine(ScrollDelay());
        }
    }
    /// <summary>
    /// Scrolls the displayed list up by one row.
    /// </summary>
    public void ScrollUpList()
    {
        if (!scrollUpPossible || scrollDelay)
        {
            return;
        }

        // Row 1 is already the top, so nothing changes there.
        if (currentTopRow - 1 < 1)
        {
            return;
        }

        currentTopRow--;


        if (activeSelectionMode == SelectionMode.Quests)
        {
            CalculateQuestRange(currentTaskList);
            RefreshQuests();
            StartCoroutine(ScrollDelay());
            return;
        }
        else
        {
            RefreshInventory();
            StartCoroutine(ScrollDelay());
        }
    }
    #endregion

    #region Upgrade Methods

    /// <summary>
    /// Opens the small grid with one clone per reachable rarity. PopulateCraftingList runs first
    /// and PopulateInventoryListGeneric replaces its list, so the page ends up showing the upgrade
    /// options; the tabs stay hidden until FinishUpgradeSelection shows them again.
    /// </summary>
    public void StartUpgradeSelection(ItemInstance itemInst)
    {
        itemToUpgrade = itemInst;
        activeSelectionMode = SelectionMode.UpgradeSelect;
        invCategoryTabsParent.SetActive(false);
        EnableGrid(GridType.smallGrid);
        PopulateCraftingList(CraftType.Craft);
        PopulateInventoryListGeneric(PossibleUpgradeList(itemToUpgrade));
        EventSystem.current.SetSelectedGameObject(firstSelectedSmallGrid);
    }

    /// <summary>
    /// Stores the chosen clone for FinishUpgradeSelection and opens the upgrade confirm panel.
    /// </summary>
    internal void UpgradeSelect(ItemInstance itemInst)
    {
        Debug.Log("UPGRADE SELECT");
        tempUpgradedItem = itemInst;
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirmScreen(new ConfirmPanel_Upgrade());
    }

    /// <summary>
    /// Holsters the weapon, removes the needed materials, then copies the target rarity onto the
    /// real item and shows its tooltip.
    /// </summary>
    public void FinishUpgradeSelection()
    {
        MonoSingleton<DelusionPlayerWeapons>.Instance.InstantHolster();
        ItemUpgradeMats matsToRemove = tempUpgradedItem.ReturnUpgradeMatsNeeded();

        // Walks backwards so removals do not skip entries. Only an entry with the same ID and
        // rarity holding at least the needed amount loses materials. Example: needing 3 Fine X, a
        // Fine X stack of 5 drops to 2, while a stack of 2 is left alone.
        int i = inventoryData.inventoryDataList.Count;
        while (i-- > 0)
        {
            if (inventoryData.inventoryDataList[i].item.itemID == matsToRemove.itemID && inventoryData.inventoryDataList[i].rarity == matsToRemove.rarity && inventoryData.inventoryDataList[i].amount >= matsToRemove.amount)
            {
                RemoveItem(inventoryData.inventoryDataList[i], matsToRemove.amount, false);
            }
        }
        itemToUpgrade.rarity = tempUpgradedItem.rarity;
        // Unequipping and equipping again makes the equip handlers run once more with the new
        // rarity.
        if (itemToUpgrade.isEquipped)
        {
            itemToUpgrade.OnUnequip();
            itemToUpgrade.OnEquip();
        }
        invCategoryTabsParent.SetActive(true);
        ShowItemTooltip(itemToUpgrade);
        MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();
    }

    /// <summary>
    /// Builds one clone per rarity in the order Common, Fine, Shroomweave, Clockwork, Void.
    /// Possible gives a plain clone, NotEnoughMats gives a clone flagged so its slot cannot be
    /// chosen, and any other result leaves that rarity out.
    /// </summary>
    public List<ItemInstance> PossibleUpgradeList(ItemInstance upgradeItem)
    {
        List<ItemInstance> possibleList = new List<ItemInstance>();
        CraftingUpgrades possibleUpgrades = upgradeItem.CalculatePossibleUpgrades();
        if (possibleUpgrades.commonPossible == CraftPossible.Possible)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Common));
        }
        else if (possibleUpgrades.commonPossible == CraftPossible.NotEnoughMats)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Common, true));
        }
        if (possibleUpgrades.finePossible == CraftPossible.Possible)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Fine));
        }
        else if (possibleUpgrades.finePossible == CraftPossible.NotEnoughMats)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Fine, true));
        }
        if (possibleUpgrades.shroomPossible == CraftPossible.Possible)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Shroomweave));
        }
        else if (possibleUpgrades.shroomPossible == CraftPossible.NotEnoughMats)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Shroomweave, true));
        }
        if (possibleUpgrades.clockPossible == CraftPossible.Possible)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Clockwork));
        }
        else if (possibleUpgrades.clockPossible == CraftPossible.NotEnoughMats)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Clockwork, true));
        }
        if (possibleUpgrades.voidPossible == CraftPossible.Possible)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Void));
        }
        else if (possibleUpgrades.voidPossible == CraftPossible.NotEnoughMats)
        {
            possibleList.Add(CloneAndUpgradeDummy(upgradeItem, ItemRarity.Void, true));
        }
        return possibleList;
    }

    private ItemInstance CloneAndUpgradeDummy(ItemInstance oldItem, ItemRarity newRarity)
    {
        ItemInstance newItem = oldItem.CloneItem();
        newItem.rarity = newRarity;
        return newItem;
    }

    /// <summary>
    /// The flag makes FillInventoryDisplay show this clone in a non-interactable slot.
    /// </summary>
    private ItemInstance CloneAndUpgradeDummy(ItemInstance oldItem, ItemRarity newRarity, bool notEnoughMats)
    {
        ItemInstance newItem = oldItem.CloneItem();
        Debug.Log("Item upgrade possible, but not enough mats.");
        newItem.rarity = newRarity;
        newItem.notEnoughUpgradeMats = notEnoughMats;
        return newItem;
    }
    #endregion

    #region Alchemy Equipment Select
    /// <summary>
    /// The mode is set before ChangeItemCategorySpecific because that filter reads it: in
    /// AlchemySelect only alchemy ingredients of the Useable subcategory stay.
    /// </summary>
    internal void StartAlchemySelection(AlchemySlot alchemySlot)
    {
        activeSelectionMode = SelectionMode.AlchemySelect;
        alchemySlotToFill = alchemySlot;
        invCategoryTabsParent.SetActive(false);
        currentTopRow = 1;
        EnableGrid(GridType.largeGrid);
        ChangeItemCategorySpecific(ActiveInventoryCategory.useables, SubItemCategory.Useable);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateEquipmentSelect();
        RefreshInventory();
        EventSystem.current.SetSelectedGameObject(firstSelected);
    }

    /// <summary>
    /// Hands the pick and the remembered slot to alchemy, then returns to the alchemy screen, which
    /// resets the slot to ItemA.
    /// </summary>
    internal void FinishAlchemySelection(ItemInstance itemInst)
    {
        MonoSingleton<DelusionAlchemy>.Instance.SelectAlchemyItem(itemInst, alchemySlotToFill);
        ReturnToAlchemyScreen();
        MonoSingleton<DelusionCharPanels>.Instance.subcatBotParent.SetActive(true);
        MonoSingleton<DelusionEquipment>.Instance.RefreshEquipment();
    }
    #endregion

    #region Equipment Screen Select
    /// <summary>
    /// Same flow as alchemy selection but for an equip slot; in EquipmentSelect a useable item
    /// stays listed only when usableEquip is set.
    /// </summary>
    public void StartEquipmentSelection(EquippedSlot equipSlot, ActiveInventoryCategory newCategory, SubItemCategory subItemCategory)
    {
        activeSelectionMode = SelectionMode.EquipmentSelect;
        equipmentSlotToFill = equipSlot;
        invCategoryTabsParent.SetActive(false);
        currentTopRow = 1;
        EnableGrid(GridType.largeGrid);
        ChangeItemCategorySpecific(newCategory, subItemCategory);
        MonoSingleton<DelusionCharPanels>.Instance.ActivateEquipmentSelect();
        RefreshInventory();
        EventSystem.current.SetSelectedGameObject(firstSelected);
    }

    /// <summary>
    /// A weapon currently drawn from the slot being replaced is holstered before the new item is
    /// equipped.
    /// </summary>
    public void FinishEquipmentSelection(ItemInstance itemInst)
    {
        if(MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeapon != null
            && MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeapon.equippedSlot == equipmentSlotToFill)
        {
            MonoSingleton<DelusionPlayerWeapons>.Instance.InstantHolster();
        }
        Debug.Log("Equipping " + itemInst.ReturnItemName() + " in slot " + equipmentSlotToFill);
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(itemInst, equipmentSlotToFill);
        ReturnToEquipmentScreen();
        MonoSingleton<DelusionCharPanels>.Instance.subcatBotParent.SetActive(true);
    }

    public void ReturnToEquipmentScreen()
    {
        activeSelectionMode = SelectionMode.defaultInventory;
        equipmentSlotToFill = EquippedSlot.None;
        MonoSingleton<DelusionCharPanels>.Instance.ActivateEquipment();
    }

    public void ReturnToAlchemyScreen()
    {
        activeSelectionMode = SelectionMode.AlchemyRoot;
        alchemySlotToFill = AlchemySlot.ItemA;
        MonoSingleton<DelusionCharPanels>.Instance.ActivateAlchemy(false);
    }

    /// <summary>
    /// Reopens whichever of crafting or weaving was used last, based on lastUsedCraftMode.
    /// </summary>
    public void ReturnToCraftingScreen()
    {
        activeSelectionMode = SelectionMode.CraftingRoot;
        if (lastUsedCraftMode == CraftType.Craft)
        {
            StartCraft();
        }
        else
        {
            StartWeave();
        }
    }
    #endregion

    #region Inventory Methods
    private void DisplayEssentials()
    {
        invCategoryTabsParent.SetActive(true);
        MonoSingleton<DelusionCharPanels>.Instance.itemPanel.SetActive(true);
    }

    /// <summary>
    /// Shows the large grid on the last used tab from its first row, with the coins panel visible.
    /// </summary>
    public void StartInventoryDisplay()
    {
        activeSelectionMode = SelectionMode.defaultInventory;
        EnableGrid(GridType.largeGrid);
        DisplayEssentials();
        SwitchInventoryCategory(activeInvCat, false);
        EventSystem.current.SetSelectedGameObject(firstSelected);
        coinsPanel.SetActive(true);
    }
    #endregion

    #region Craft Methods
    /// <summary>
    /// Crafting and weaving share the CraftingRoot mode and differ only in which craft type
    /// PopulateCraftingList keeps; both hide the coins panel.
    /// </summary>
    internal void StartCraft()
    {
        lastUsedCraftMode = CraftType.Craft;
        EnableGrid(GridType.largeGrid);
        DisplayEssentials();
        activeSelectionMode = SelectionMode.CraftingRoot;
        PopulateCraftingList(CraftType.Craft);
        EventSystem.current.SetSelectedGameObject(firstSelected);
        coinsPanel.SetActive(false);
    }

    internal void StartWeave()
    {
        lastUsedCraftMode = CraftType.Weave;
        EnableGrid(GridType.largeGrid);
        DisplayEssentials();
        activeSelectionMode = SelectionMode.CraftingRoot;
        PopulateCraftingList(CraftType.Weave);
        EventSystem.current.SetSelectedGameObject(firstSelected);
        coinsPanel.SetActive(false);
    }
    #endregion

    #region Shop Methods
    /// <summary>
    /// Starts shop by passing shop item list variable to inventory.
    /// </summary>
    /// <param name="itemList"></param>
    public void StartShop(List<ItemInstance> itemList, SellCategory[] sellCategories)
    {
        // Each stock entry is recalculated, barter marks are set on the stock itself, and the list
        // object becomes actualShopList while duplicateShopList gets its own copy of the
        // references.
        foreach (ItemInstance item in itemList)
        {
            item.CalculateItemInstance();
        }
        activeSellCategories = sellCategories;
        actualShopList = itemList;
        duplicateShopList.Clear();
        CalculateBarterPrices(itemList);
        duplicateShopList.AddRange(itemList);
        BuyDisplay();
    }

    /// <summary>
    /// Used for button getting back to sell screen after purchasing an item.
    /// </summary>
    private void SellDisplay()
    {
        // Entering the sell page starts at the top row; RefreshSell keeps the current row.
        currentTopRow = 1;
        SellDisplayEssentials();
    }

    private void RefreshSell()
    {
        // The buy copy is rebuilt here too, so switching to Buy afterwards shows the item just
        // sold.
        duplicateShopList.Clear();
        duplicateShopList.AddRange(actualShopList);
        SellDisplayEssentials();
    }

    /// <summary>
    /// SwitchInventoryCategory with isSelling ignores activeInvCat and lists every sellable
    /// inventory entry whose sell category the shop accepts.
    /// </summary>
    private void SellDisplayEssentials()
    {
        EnableGrid(GridType.smallGrid);
        DisplayEssentials();
        activeSelectionMode = SelectionMode.Sell;
        SwitchInventoryCategory(activeInvCat, true);
        EventSystem.current.SetSelectedGameObject(firstSelectedSmallGrid);
        coinsPanel.SetActive(true);
    }

    private void BuyDisplay()
    {
        currentTopRow = 1;
        BuyDisplayEssentials();
    }

    private void RefreshBuy()
    {
        // Keeps currentTopRow, so after a purchase the page stays on the same row.
        duplicateShopList.Clear();
        duplicateShopList.AddRange(actualShopList);
        BuyDisplayEssentials();
    }

    private void BuyDisplayEssentials()
    {
        EnableGrid(GridType.smallGrid);
        DisplayEssentials();
        activeSelectionMode = SelectionMode.Buy;
        PopulateBuyList(duplicateShopList);
        EventSystem.current.SetSelectedGameObject(firstSelectedSmallGrid);
        coinsPanel.SetActive(true);
    }
    #endregion

    #region Inventory Processing

    /// <summary>
    /// Both grids are turned off first so exactly one is active afterwards.
    /// </summary>
    private void EnableGrid(GridType newGridType)
    {
        inventoryGridOfTwelve.SetActive(false);
        inventoryGridOfThree.SetActive(false);
        if (newGridType == GridType.smallGrid)
        {
            inventoryGridOfThree.SetActive(true);
            gridType = GridType.smallGrid;
        }
        else
        {
            inventoryGridOfTwelve.SetActive(true);
            gridType = GridType.largeGrid;
        }

    }

    /// <summary>
    /// Clears currentlyUsedList and categoryItemList and purges entries with no item data before a
    /// new filter is built.
    /// </summary>
    private void SwitchCategoryEssentials()
    {
        currentlyUsedList.Clear();
        categoryItemList.Clear();
        RemoveNullItemsFromLists();
    }

    /// <summary>
    /// Fills the display with the shop's buy list. It has no subCategory difference.
    /// </summary>
    /// <param name="buyList"></param>
    private void PopulateBuyList(List<ItemInstance> buyList)
    {
        SwitchCategoryEssentials();
        categoryItemList.AddRange(buyList);
        // Sorting uses ItemInstance's default comparison.
        categoryItemList.Sort();

        // The buy page uses the same paging as the inventory from here on.
        currentlyUsedList = categoryItemList;
        RefreshInventory();
    }

    /// <summary>
    /// Keeps equipment whose craft type is Craft or CraftArmour when crafting, or Weave when
    /// weaving, walking backwards while removing. FindAll returns a new list, so the stored
    /// inventory is not changed.
    /// </summary>
    public void PopulateCraftingList(CraftType craftType)
    {
        currentTopRow = 1;
        SwitchCategoryEssentials();
        //ONLY Equipment can be crafted in game
        categoryItemList = inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.EQUIPMENT);
        if (craftType == CraftType.Craft)
        {
            int i = categoryItemList.Count;
            while (i-- > 0)
            {
                if (categoryItemList[i].CalculateCraftType() != CraftType.Craft && categoryItemList[i].CalculateCraftType() != CraftType.CraftArmour)
                {
                    categoryItemList.Remove(categoryItemList[i]);
                }
            }
        }
        else
        {
            int i = categoryItemList.Count;
            while (i-- > 0)
            {
                if (categoryItemList[i].CalculateCraftType() != CraftType.Weave)
                {
                    categoryItemList.Remove(categoryItemList[i]);
                }
            }
        }
        categoryItemList.TrimExcess();
        categoryItemList.Sort();

        currentlyUsedList = categoryItemList;
        RefreshInventory();
    }

    /// <summary>
    /// The given list becomes categoryItemList itself, so sorting here reorders the caller's list.
    /// </summary>
    private void PopulateInventoryListGeneric(List<ItemInstance> listToUse)
    {
        currentTopRow = 1;
        SwitchCategoryEssentials();
        categoryItemList = listToUse;
        categoryItemList.TrimExcess();
        categoryItemList.Sort();
        currentlyUsedList = categoryItemList;
        RefreshInventory();
    }

    /// <summary>
    /// Rebuilds categoryItemList: normally the entries of the chosen tab's category, or, when
    /// selling, every sellable entry whose sell category the shop accepts, with barter marks
    /// recalculated on those entries. Stackables with an amount below 1 are then left out, the list
    /// is sorted and the first page is shown.
    /// </summary>
    public void SwitchInventoryCategory(ActiveInventoryCategory newCategory, bool isSelling)
    {
        currentTopRow = 1;
        SwitchCategoryEssentials();
        if (!isSelling)
        {
            switch (newCategory)
            {
                case ActiveInventoryCategory.equipment:
                    categoryItemList = inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.EQUIPMENT);
                    break;
                case ActiveInventoryCategory.accessories:
                    categoryItemList = inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.ACCESSORY);
                    break;
                case ActiveInventoryCategory.useables:
                    categoryItemList = inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.USEABLE);
                    break;
                case ActiveInventoryCategory.spells:
                    categoryItemList = inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.SPELL);
                    break;
                case ActiveInventoryCategory.key:
                    categoryItemList = inventoryData.inventoryDataList.FindAll(myItemInst => myItemInst.item.itemCategory == ItemCategory.KEY);
                    break;
            }
        }

        //This is for selling only
        if (isSelling)
        {
            // With activeSellCategories null the cleared list stays empty, so the sell page shows
            // nothing.
            if (activeSellCategories != null)
            {
                categoryItemList.Clear();
                // Starts from the whole inventory rather than one tab, then removes what cannot be
                // sold here.
                categoryItemList.AddRange(inventoryData.inventoryDataList);
                Debug.Log("[SELL]: categoryItemList.Count: " + categoryItemList.Count);

                for (int i = categoryItemList.Count - 1; i >= 0; i--)
                {
                    if (!categoryItemList[i].item.isSellable)
                    {
                        categoryItemList.Remove(categoryItemList[i]);
                        continue;
                    }
                    if (!ItemInSellList(categoryItemList[i].item.sellCategory, activeSellCategories))
                    {
                        categoryItemList.Remove(categoryItemList[i]);
                        continue;
                    }
                }
                CalculateBarterPrices(categoryItemList);
            }
        }

        // Stacks with an amount below 1 are left out of the displayed list.
        for (int i = categoryItemList.Count - 1; i >= 0; i--)
        {
            if (categoryItemList[i].item.isStackable)
            {
                if (categoryItemList[i].amount < 1)
                {
                    categoryItemList.Remove(categoryItemList[i]);
                }
            }
        }

        categoryItemList.Sort();
        currentlyUsedList = categoryItemList;
        RefreshInventory();
    }

    /// <summary>
    /// Returns false for a null or empty array, otherwise true as soon as any entry equals sellCat.
    /// </summary>
    private bool ItemInSellList(SellCategory sellCat, SellCategory[] sellCatsToCheck)
    {
        if (sellCatsToCheck == null)
        {
            return false;
        }
        if (sellCatsToCheck.Length < 1)
        {
            return false;
        }

        for (int i = 0; i < sellCatsToCheck.Length; i++)
        {
            if (sellCatsToCheck[i] == sellCat)
            {
                Debug.Log("[SELL] Sell Category Match: " + sellCat + " and " + sellCatsToCheck[i]);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Must run after currentlyUsedList changes; it cuts the page and then sets scroll availability
    /// from the same list.
    /// </summary>
    public void RefreshInventory()
    {
        CalculateCurrentRange(currentlyUsedList);
        CalculatePageScrollbar(currentlyUsedList);
    }

    private void SmallGridCalculate()
    {
        inventoryColumns = 1;
        inventoryRows = 3;
    }

    private void LargeGridCalculate()
    {
        inventoryColumns = 4;
        inventoryRows = 3;
    }

    /// <summary>
    /// Sets the layout for the active grid, then takes a page starting at index (currentTopRow - 1)
    /// * columns. Example: large grid, top row 2, 13 items: start 4, 12 slots wanted, 9 remain, so
    /// indexes 4 to 12 are shown.
    /// </summary>
    private void CalculateCurrentRange(List<ItemInstance> itemList)
    {
        switch (gridType)
        {
            case GridType.smallGrid:
                SmallGridCalculate();
                break;
            default:
                LargeGridCalculate();
                break;
        }

        if (currentTopRow < 1)
        {
            currentTopRow = 1;
        }

        int shownCount = (inventoryRows * inventoryColumns);

        int idStart = (currentTopRow - 1) * inventoryColumns;

        int remainingItemsAvailable = (itemList.Count - idStart);

        if (remainingItemsAvailable < shownCount)
        {
            shownCount = remainingItemsAvailable;
        }
        currentlyShownItemsList = itemList.GetRange(idStart, shownCount);
        FillInventoryDisplay(currentlyShownItemsList);
    }

    /// <summary>
    /// Puts each visible entry into the next slot of the active grid and enables it, stopping when
    /// slots run out; remaining slots get the blank sprite and empty text and are disabled. A slot
    /// without SlotInventory stops the filling with an error.
    /// </summary>
    private void FillInventoryDisplay(List<ItemInstance> invList)
    {
        //Btw - all button interactable calculation is handled in the "SlotInventory" script.
        GameObject[] slotGrid;
        if (gridType == GridType.smallGrid)
        {
            slotGrid = smallGridDisplaySlots;
        }
        else
        {
            slotGrid = inventoryDisplaySlots;
        }
        int i = 0;
        //amount of visible slots
        int invLength = slotGrid.Length;

        if (invList.Count == 0)
        {
            listIsEmpty = true;
        }
        else
        {
            listIsEmpty = false;
        }

        CalculateExitButton();

        GameObject itemSlot;
        SlotInventory slotInventory;

        for (int j = 0; j < invList.Count; j++)
        {
            itemSlot = slotGrid[i];

            if (itemSlot.GetComponent<SlotInventory>() != null)
            {
                slotInventory = itemSlot.GetComponent<SlotInventory>();
            }
            else
            {
                Debug.LogError(slotGrid[i].name + " cannot find 'SlotInventory' or 'SlotShop' script.");
                break;
            }

            slotInventory.itemInst = invList[j];

            // Upgrade clones flagged for missing materials stay visible but cannot be chosen.
            if (invList[j].notEnoughUpgradeMats)
            {
                slotInventory.ItemSlotInteractible(false);
            }
            else
            {
                slotInventory.ItemSlotInteractible(true);
            }

            itemSlot.SetActive(true);
            itemSlot.GetComponent<Button>().interactable = true;
            i++;
            if (i >= invLength)
            {
                break;
            }
        }
        if (i < invLength)
        {
            for (int j = i; j < invLength; j++)
            {
                itemSlot = slotGrid[j];
                itemSlot.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = blankSprite;
                itemSlot.GetComponentInChildren<Text>(true).text = null;
                itemSlot.GetComponent<Button>().interactable = false;
                itemSlot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Switches to a category and keeps only the items of the given sub category.
    /// </summary>
    /// <param name="newCategory"></param>
    /// <param name="subItemCategory"></param>
    private void ChangeItemCategorySpecific(ActiveInventoryCategory newCategory, SubItemCategory subItemCategory)
    {
        SwitchInventoryCategory(newCategory, false);

        foreach (ItemInstance inst in categoryItemList)
        {
            bool itemCanBeUsed = true;
            if (activeSelectionMode == SelectionMode.EquipmentSelect
                && inst.item.itemCategory == ItemCategory.USEABLE
                && !inst.item.usableEquip)
            {
                itemCanBeUsed = false;
            }
            if (activeSelectionMode == SelectionMode.AlchemySelect
                && !inst.item.isAlchemyIngredient)
            {
                itemCanBeUsed = false;
            }
            if (inst.item.subItemCategory == subItemCategory && itemCanBeUsed)
            {
                subCategoryItemList.Add(inst);
            }
        }
        // currentlyUsedList now aliases subCategoryItemList, so the next SwitchCategoryEssentials
        // clears this list.
        currentlyUsedList = subCategoryItemList;
    }
    #endregion

    #region Making Sure Inventory Doesn't Break
    /// <summary>
    /// Drops stored entries whose item reference is null, walking backwards so removals do not skip
    /// entries.
    /// </summary>
    private void RemoveNullItemsFromLists()
    {
        bool removedItems = false;

        for (int i = inventoryData.inventoryDataList.Count - 1; i >= 0; i--)
        {
            if (inventoryData.inventoryDataList[i].item == null)
            {
                inventoryData.inventoryDataList.Remove(inventoryData.inventoryDataList[i]);
            }
            removedItems = true;
        }
        if (removedItems)
        {
            inventoryData.inventoryDataList.TrimExcess();
            //Trim excess always slows down the process as new arrays are generated;
            //hence the "if(removedItems)" bool.
        }
    }
    #endregion

    #region Button Bits
    public void SwitchToEquipment()
    {
        SwitchInventoryCategory(ActiveInventoryCategory.equipment, false);
    }

    public void SwitchToAccessories()
    {
        SwitchInventoryCategory(ActiveInventoryCategory.accessories, false);
    }

    public void SwitchToUseables()
    {
        SwitchInventoryCategory(ActiveInventoryCategory.useables, false);
    }

    public void SwitchToSpells()
    {
        SwitchInventoryCategory(ActiveInventoryCategory.spells, false);
    }

    public void SwitchToKeys()
    {
        SwitchInventoryCategory(ActiveInventoryCategory.key, false);
    }

    internal void SwitchToSell()
    {
        SellDisplay();
    }

    internal void SwitchToBuy()
    {
        BuyDisplay();
    }

    #endregion

    #region Page Scrolling and Calculation Methods
    private int CalculateTotalRows(List<ItemInstance> itemList)
    {
        return CalculateRows(itemList.Count);
    }

    private int CalculateTotalQuestRows(List<Task> questList)
    {
        return CalculateRows(questList.Count);
    }

    /// <summary>
    /// Rows are the ceiling of entries divided by the current column count. Example: 13 items in 4
    /// columns give 4 rows; 3 quests in 1 column give 3; 0 entries give 0.
    /// </summary>
    private int CalculateRows(int listCount)
    {
        float numberFloat = 0;

        numberFloat = (float)listCount / inventoryColumns;
        numberOfRows = Mathf.CeilToInt(numberFloat);

        return numberOfRows;
    }

    /// <summary>
    /// Waits in real-time seconds, so Time.timeScale does not change the delay.
    /// </summary>
    public IEnumerator ScrollDelay()
    {
        scrollDelay = true;
        yield return new WaitForSecondsRealtime(0.3f);
        scrollDelay = false;
    }

    /// <summary>
    /// Both directions start off when fewer rows exist than fit; then up is turned off on row 1 and
    /// down once the last visible row reaches the last row. Example: 4 rows, 3 visible: at top row
    /// 1 only down is possible, at top row 2 only up.
    /// </summary>
    private void CalculatePageScrollbar(List<ItemInstance> itemList)
    {
        if(CalculateTotalRows(itemList) < inventoryRows)
        {
            scrollUpPossible = false;
            scrollDownPossible = false;
        }
        else
        {
            scrollUpPossible = true;
            scrollDownPossible = true;
        }
        if (currentTopRow <= 1)
        {
            scrollUpPossible = false;
        }
        if ((currentTopRow + inventoryRows - 1) >= CalculateTotalRows(itemList))
        {
            scrollDownPossible = false;
        }
        RefreshScrollButtons();
    }

    public void RefreshScrollButtons()
    {
        scrollDown.interactable = scrollDownPossible;
        scrollUp.interactable = scrollUpPossible;
    }

    /// <summary>
    /// This is to show the exit button if the inventory is empty.
    /// </summary>
    public void CalculateExitButton()
    {
        // Reads the visible page: the button shows for an empty page in every mode except
        // defaultInventory and AlchemyRoot.
        if (listIsEmpty
            && (activeSelectionMode != SelectionMode.defaultInventory)
            && (activeSelectionMode != SelectionMode.AlchemyRoot))
        {
            noItemCancelBtn.SetActive(true);
        }
        else
        {
            noItemCancelBtn.SetActive(false);
        }
    }
    #endregion

    #region QuestMethods
    public void StartActiveQuests()
    {
        activeQuestCat = ActiveQuestCategory.active;
        QuestScreen();
    }

    public void StartCompletedQuests()
    {
        activeQuestCat = ActiveQuestCategory.completed;
        QuestScreen();
    }

    /// <summary>
    /// Quests reuse the one-column grid, currentTopRow and the shared scroll flags.
    /// </summary>
    private void QuestScreen()
    {
        activeSelectionMode = SelectionMode.Quests;
        invCategoryTabsParent.SetActive(true);
        coinsPanel.SetActive(false);
        currentTopRow = 1;
        EnableGrid(GridType.smallGrid);
        // Tasks come from the task singleton's player task data.
        PopulateQuestList(activeQuestCat, MonoSingleton<DelusionTasks>.Instance.playerTasks.taskDataList);
        EventSystem.current.SetSelectedGameObject(firstSelected);
    }

    public void SwitchQuestsToActive()
    {
        currentTopRow = 1;
        PopulateQuestList(ActiveQuestCategory.active, MonoSingleton<DelusionTasks>.Instance.playerTasks.taskDataList);
    }

    public void SwitchQuestsToComplete()
    {
        currentTopRow = 1;
        PopulateQuestList(ActiveQuestCategory.completed, MonoSingleton<DelusionTasks>.Instance.playerTasks.taskDataList);
    }

    /// <summary>
    /// Splits the task list by isComplete; FindAll gives a new list for currentTaskList, so the
    /// task data itself is untouched.
    /// </summary>
    private void PopulateQuestList(ActiveQuestCategory questCat, List<Task> questList)
    {
        currentTaskList.Clear();
        switch (questCat)
        {
            case ActiveQuestCategory.active:
                currentTaskList = questList.FindAll(myQuestTask => myQuestTask.isComplete == false);
                break;
            case ActiveQuestCategory.completed:
                currentTaskList = questList.FindAll(myQuestTask => myQuestTask.isComplete == true);
                break;
        }
        RefreshQuests();
    }

    private void RefreshQuests()
    {
        CalculateQuestRange(currentTaskList);
        CalculateQuestScrollbar(currentTaskList);
    }

    /// <summary>
    /// Always uses the 1 x 3 layout, so each row is one quest. Example: top row 3 with 4 quests
    /// starts at index 2 and shows 2 quests.
    /// </summary>
    private void CalculateQuestRange(List<Task> questList)
    {
        SmallGridCalculate();

        if (currentTopRow < 1)
        {
            currentTopRow = 1;
        }

        int shownCount = (inventoryRows * inventoryColumns);

        int idStart = (currentTopRow - 1) * inventoryColumns;

        int remainingQuestsAvailable = (questList.Count - idStart);

        if (remainingQuestsAvailable < shownCount)
        {
            shownCount = remainingQuestsAvailable;
        }
        currentlyShownQuestsList = questList.GetRange(idStart, shownCount);
        FillQuestDisplay(currentlyShownQuestsList);
    }

    /// <summary>
    /// Same filling rules as FillInventoryDisplay, but slots receive tasks through SetQuest and no
    /// entry is made non-interactable.
    /// </summary>
    private void FillQuestDisplay(List<Task> questList)
    {
        GameObject[] slotGrid;

        slotGrid = smallGridDisplaySlots;

        int i = 0;
        //amount of visible slots
        int invLength = slotGrid.Length;

        GameObject itemSlot;
        SlotInventory slotInventory;

        for (int j = 0; j < questList.Count; j++)
        {
            itemSlot = slotGrid[i];

            if (itemSlot.GetComponent<SlotInventory>() != null)
            {
                slotInventory = itemSlot.GetComponent<SlotInventory>();

            }
            else
            {
                Debug.LogError(slotGrid[i].name + " cannot find 'SlotInventory' or 'SlotShop' script.");
                break;
            }
            slotInventory.SetQuest(questList[j]);
            itemSlot.SetActive(true);
            itemSlot.GetComponent<Button>().interactable = true;
            i++;
            if (i >= invLength)
            {
                break;
            }
        }
        if (i < invLength)
        {
            for (int j = i; j < invLength; j++)
            {
                itemSlot = slotGrid[j];
                itemSlot.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = blankSprite;
                itemSlot.GetComponentInChildren<Text>(true).text = null;
                itemSlot.GetComponent<Button>().interactable = false;
                itemSlot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same rules as CalculatePageScrollbar, counted over quests with one quest per row.
    /// </summary>
    private void CalculateQuestScrollbar(List<Task> questList)
    {
        if(CalculateTotalQuestRows(questList) < inventoryRows)
        {
            scrollUpPossible = false;
            scrollDownPossible = false;
        }
        else
        {
            scrollUpPossible = true;
            scrollDownPossible = true;
        }
        if (currentTopRow <= 1)
        {
            scrollUpPossible = false;
        }
        if ((currentTopRow + inventoryRows - 1) >= CalculateTotalQuestRows(questList))
        {
            scrollDownPossible = false;
        }
        RefreshScrollButtons();
    }
    #endregion

    #region Trading Methods

    #region BUYING
    /// <summary>
    /// Used in the "ConfirmBuyScreen"
    /// </summary>
    /// <param name="itemToBuy"></param>
    public void StartBuyItem(ItemInstance itemToBuy)
    {
        // Price comes from the item's buy value and barter mark; without enough coin only a note
        // appears and no confirm panel opens.
        itemToTrade = itemToBuy;
        currentPrice = MonoSingleton<DelusionStats>.Instance.CalculateBuyPrice(itemToBuy.ReturnItemBuyValue(), itemToBuy.barterValue);
        if (!MonoSingleton<DelusionStats>.Instance.CheckEnoughCoin(currentPrice))
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote
                (MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemCoins"), MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_NO_COIN") , false);
        }
        else
        {
            MonoSingleton<DelusionMenu>.Instance.ActivateConfirmScreen(new ConfirmPanel_Buy());
        }
    }

    /// <summary>
    /// Used in the "ConfirmBuyScreen"
    /// </summary>
    public void FinishBuyItem()
    {
        if (itemToTrade == null)
        {
            Debug.LogError("Item to buy is NULL");
        }
        else
        {
            // Charges only when StoreItemFromShop succeeds, which fails for full lockpicks or a
            // stack already at the cap. The buy page is rebuilt either way.
            if (StoreItemFromShop(itemToTrade, ItemPopupMode.ForceNote, 1))
            {
                // ChangeCoin receives a negative amount for a purchase, after the bargain may have
                // lowered the price; FinishSellItem passes a positive one.
                int finalPrice = -ReturnBargain(currentPrice);
                MonoSingleton<DelusionStats>.Instance.ChangeCoin(finalPrice, false, true);
                RemoveItemFromShop(itemToTrade, 1);
            }
            RefreshBuy();
        }
    }

    /// <summary>
    /// With the guildMask buff and a price of at least 2, a Random.value roll below 0.33 takes 30
    /// percent off, truncated and at least 1 coin, with a final price of at least 1. Example: 10
    /// gives 3 off and pays 7; 2 gives 0.6, raised to 1 off, and pays 1; a price of 1 is never
    /// discounted.
    /// </summary>
    private int ReturnBargain(int basePrice)
    {
        if(MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("guildMask"))
        {
            if(basePrice < 2)
            {
                Debug.Log("Can't get bargain; item only costs 1 coin.");
                return basePrice;
            }
            else
            {
                //have a 33% chance of getting discount
                if(Random.value < 0.33f)
                {
                    float discountRemoved = basePrice * 0.30f;
                    Debug.Log("discountRemoved = basePrice * 0.3f:" + discountRemoved);
                    int discountInt = ((int)discountRemoved);
                    discountInt = Mathf.Clamp(discountInt, 1, 999);
                    Debug.Log("discountInt = " + discountInt);
                    int discountedPrice = Mathf.Clamp(basePrice - discountInt, 1, 999);
                    string discountNote = discountInt.ToString() + " " + MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_BARGAIN");
                    Sprite coinSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconCoins");
                    MonoSingleton<DelusionNote>.Instance.StartNewNote(coinSprite, discountNote, true);
                    return discountedPrice;
                }
                else
                {
                    return basePrice;
                }
            }
        }
        else
        {
            return basePrice;
        }

    }
    #endregion
    #region SELLING
    /// <summary>
    /// Used in the "ConfirmSellScreen"
    /// </summary>
    /// <param name="itemToSell"></param>
    public void StartSellItem(ItemInstance itemToSell)
    {
        itemToTrade = itemToSell;
        Debug.Log("Selling item: ID:" + itemToTrade.item.itemID
                    + " name: " + itemToTrade.ReturnItemName()
                    + " rarity: " + itemToTrade.rarity);
        // Sell price uses the same buy value and barter mark through CalculateSellPrice; the
        // confirm panel opens without a coin check.
        currentPrice = MonoSingleton<DelusionStats>.Instance.CalculateSellPrice(itemToSell.ReturnItemBuyValue(), itemToSell.barterValue);
        Debug.Log("currentPrice: " + currentPrice);
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirmScreen(new ConfirmPanel_Sell());
    }

    /// <summary>
    /// Used in the "ConfirmSellScreen"
    /// </summary>
    public void FinishSellItem()
    {
        if (itemToTrade == null)
        {
            Debug.LogError("Item to sell is NULL");
        }
        else
        {
            Debug.Log("Finish Selling item: ID:" + itemToTrade.item.itemID
                        + " name: " + itemToTrade.ReturnItemName()
                        + " rarity: " + itemToTrade.rarity);
            // One unit is cloned into the shop before the inventory entry is reduced, so the shop
            // copy exists even if the entry is then removed; coin is paid and the sell page
            // rebuilt at the same row.
            StoreItemInShop(itemToTrade, 1);
            MonoSingleton<DelusionStats>.Instance.ChangeCoin(currentPrice, false, true);
            RemoveItem(itemToTrade, 1, false);
            MonoSingleton<DelusionPlayerWeapons>.Instance.InstantHolster();

            RefreshSell();
        }
    }
    #endregion
    #region BARTER VALUES
    /// <summary>
    /// Called via DelusionLoadOnStart - set's the Barter values for the shop
    /// based on the current route. Wish I'd done all of this much earlier, haha.
    /// </summary>
    /// <param name="expensiveItems"></param>
    /// <param name="cheapItems"></param>
    public void SetBarterValues(List<ItemInstance> expensiveItems, List<ItemInstance> cheapItems)
    {
        // Only the list references are stored; their entries are recalculated each time
        // SortBarterPrices runs.
        expensiveGoods = expensiveItems;
        cheapGoods = cheapItems;
    }

    /// <summary>
    /// Method called when the items are populated for display.
    /// </summary>
    private void CalculateBarterPrices(List<ItemInstance> itemList)
    {
        // Resetting first clears marks left from earlier; cheap runs after expensive, so an item
        // in both lists ends up Cheap.
        ResetBarterPrices(itemList);
        SortBarterPrices(expensiveGoods, itemList, ItemInstance.BarterValue.Expensive);
        SortBarterPrices(cheapGoods, itemList, ItemInstance.BarterValue.Cheap);
    }

    /// <summary>
    /// Called before shopList gets passed to Inventory; resets all barterValues to
    /// normal if something was unexpectedly set. We have to reset it because
    /// itemInstance is passsed as ref. Beautiful and wonderful.
    /// </summary>
    private void ResetBarterPrices(List<ItemInstance> itemList)
    {
        if(itemList == null)
        {
            return;
        }
        if(itemList.Count < 1)
        {
            return;
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].barterValue = ItemInstance.BarterValue.Normal;
        }
    }

    /// <summary>
    /// Compares a SO entered barter goods list to an item list and sets expensive/cheap
    /// based on that. E.g. ItemInstance Expensive/Cheap means Buy = 200% value; Sell is
    /// still 100% value. It's a loose mechanic.
    /// </summary>
    /// <param name="itemList"></param>
    private void SortBarterPrices(List<ItemInstance> barterList, List<ItemInstance> itemList, ItemInstance.BarterValue barterValue)
    {
        if(barterList == null || itemList == null)
        {
            return;
        }
        if (barterList.Count < 1)
        {
            return;
        }
        // Barter entries are recalculated before their item fields are read below.
        for (int i = 0; i < barterList.Count; i++)
        {
            barterList[i].CalculateItemInstance();
        }

        bool shouldSet;

        // An entry is marked if any barter entry has its ID and, when that barter item has rarity,
        // the same rarity; entries with no match keep Normal from the reset.
        for (int i = 0; i < itemList.Count; i++)
        {
            shouldSet = false;
            for (int j = 0; j < barterList.Count; j++)
            {
                if (barterList[j].item.itemID == itemList[i].item.itemID)
                {
                    if (barterList[j].item.hasRarity)
                    {
                        Debug.Log("barterList[barter].rarity: " + barterList[j].rarity
                            + "itemList[item].rarity: " + itemList[i].rarity);
                        if (barterList[j].rarity == itemList[i].rarity)
                        {
                            shouldSet = true;
                        }
                    }
                    else
                    {
                        shouldSet = true;
                    }
                }
            }
            if (shouldSet)
            {
                itemList[i].barterValue = barterValue;
                Debug.Log("[Barter] Item: " + itemList[i].itemInstanceID + "MATCH: " + barterValue);
            }
        }
    }
    #endregion
    #region HOT BAR
    private void AddItemToHotBar(InventoryEntry itemForHotBar)
    {
    }
    #endregion
    #endregion

    #region Item Usage From Journal MEthods
    /// <summary>
    /// Equipment, accessories and spells open the equip confirm; useables open the use confirm only
    /// in the Useable subcategory; any other category does nothing.
    /// </summary>
    public void UseItemFromJournal(ItemInstance itemInst)
    {
        itemToUseFromJournal = itemInst;
        switch (itemInst.item.itemCategory)
        {
            case ItemCategory.EQUIPMENT:
                ActivateEquipItemConfirm();
                break;
            case ItemCategory.ACCESSORY:
                ActivateEquipItemConfirm();
                break;
            case ItemCategory.USEABLE:
                if (itemInst.item.subItemCategory == SubItemCategory.Useable)
                {
                    ActivateUseItemConfirm();
                }
                break;
            case ItemCategory.SPELL:
                ActivateEquipItemConfirm();
                break;
        }
    }

    private void ActivateEquipItemConfirm()
    {
        itemToUseFromJournalNote = "CONFIRM_EQUIP_ITEM";
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirmScreen(new ConfirmPanel_UseItem());
    }

    private void ActivateUseItemConfirm()
    {
        itemToUseFromJournalNote = "CONFIRM_USE_ITEM";
        MonoSingleton<DelusionMenu>.Instance.ActivateConfirmScreen(new ConfirmPanel_UseItem());
    }

    /// <summary>
    /// Dispatches by subcategory: weapons holster first, equippable kinds go to an empty slot and
    /// open the equipment tab, spells are equipped and open the usables tab, and useables are used
    /// only when usableEquip is set, after the GUI closes. Other subcategories do nothing.
    /// </summary>
    public void ConfirmJournalItem()
    {
        switch (itemToUseFromJournal.item.subItemCategory)
        {
            case SubItemCategory.Weapon:
                MonoSingleton<DelusionPlayerWeapons>.Instance.InstantHolster();
                EquipItemFromJournal(true);
                break;
            case SubItemCategory.Head:
                EquipItemFromJournal(true);
                break;
            case SubItemCategory.Body:
                EquipItemFromJournal(true);
                break;
            case SubItemCategory.Useable:
                if (itemToUseFromJournal.item.usableEquip)
                {
                    MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
                    MonoSingleton<DelusionPlayerActions>.Instance.UseItemFromInv(itemToUseFromJournal);
                }
                break;
            case SubItemCategory.Spell:
                EquipItemFromJournal(false);
                MonoSingleton<DelusionCharPanels>.Instance.ActivateUsablesSubCat();
                break;
            case SubItemCategory.Accessory:
                EquipItemFromJournal(true);
                break;
            case SubItemCategory.Ring:
                EquipItemFromJournal(true);
                break;
        }
    }

    /// <summary>
    /// Asks equipment for an empty slot suited to the item, equips it there and optionally switches
    /// to the equipment tab.
    /// </summary>
    private void EquipItemFromJournal(bool switchToEquipment)
    {
        EquippedSlot slot = MonoSingleton<DelusionEquipment>.Instance.ReturnEmptyEquipSlot(itemToUseFromJournal);
        MonoSingleton<DelusionEquipment>.Instance.EquipItem(itemToUseFromJournal, slot);
        if (switchToEquipment)
        {
            MonoSingleton<DelusionCharPanels>.Instance.ActivateEquipmentSubCat();
        }
    }
    #endregion
}
