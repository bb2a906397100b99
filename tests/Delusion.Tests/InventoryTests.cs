// C8-C14: journal, equipment, quick slots, quick use, shops, crafting and alchemy.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class InventoryTests : GameTest
{
    /// <summary>
    /// These shortcuts are properties, so each use fetches the current singleton or scene object
    /// from the game booted for this test.
    /// </summary>
    static DelusionInventory Inv => DelusionInventory.Instance;
    static DelusionEquipment Equipment => DelusionEquipment.Instance;
    static CharacterStats Stats => DelusionStats.Instance.characterStats;
    static InfoContextual Tooltip => GameObject.Find("ItemInfo").GetComponent<InfoContextual>();
    /// <summary>
    /// Collects every string passed to the Text.TextShown hook once it is set, so tests can look
    /// for popup messages such as "You do not have enough coin.".
    /// </summary>
    readonly List<string> texts = new List<string>();

    /// <summary>New game, character created; the player uses the class kit table and takes the journal from its desk
    /// (its new-item popup closed with the Inventory key).</summary>
    void StartWithKitAndJournal()
    {
        StartNewGame();
        Host.Run(2.1f);
        Host.Step("click DelusionBooks.BookButtonExit");
        // All three character-creation choices pick "One".
        foreach (var choice in new[] { "One", "One", "One" }) Host.Step("click DelusionBooks.CharCreateBtn_" + choice);
        // The hook is set after character creation, so only texts shown from here on are
        // collected.
        UnityEngine.UI.Text.TextShown = (t, s) => texts.Add(s);
        // The first object at x 40 is the class kit table and the second, at x 41.5, is the
        // journal desk. The journal's name among the shown texts confirms it was taken.
        Use(40);
        Use(41.5f);
        Assert.Contains("Journal", texts);
        // This Inventory press closes the new-item popup, so it does not open the journal.
        Host.Step("Inventory");
    }

    /// <summary>Walks up to the usable object at (x, 6) and presses Interact.</summary>
    static void Use(float x)
    {
        // Stands at z 3 facing +z, in front of the object at (x, 6). The 0.1 s run lets the game
        // register the position before Interact is pressed.
        Player.transform.position = new Vector3(x, 1, 3);
        Player.transform.rotation = Quaternion.identity;
        Host.Run(0.1f);
        Host.Step("Interact");
    }

    [Fact]
    public void C8_TheInventoryKeyOpensTheJournalItsTabsListItemsThatScrollAndSlotsShowTooltips()
    {
        StartWithKitAndJournal();
        Assert.True(Stats.playerHasInvJournal);
        Host.Step("Inventory");
        Assert.Equal(DelusionManager.GameState.CHARPANELS, DelusionManager.Instance.CurrentGameState);
        // The weapons tab lists twelve items, which is more than one screen shows, so the
        // scroll-down button is enabled.
        Assert.Equal(new[] { "sword", "dagger", "greatsword", "bow" }, Shown()[..4]);
        Assert.Equal(12, Shown().Length);
        Assert.True(Inv.scrollDown.interactable);

        // A scroll of -120 followed by 0 moves the list down to top row 2, where hatDef comes
        // first.
        Host.Step("Scroll -120");
        Host.Step("Scroll 0");
        Assert.Equal("hatDef", Shown()[0]);
        Assert.Equal(2, Inv.currentTopRow);
        Host.Run(0.3f);
        Host.Step("click DelusionInventory.ScrollUpList");
        Assert.Equal("sword", Shown()[0]);

        // Sub-category three lists exactly seven items, so the eighth slot, InvSlot7, is hidden.
        Host.Step("click DelusionCharPanels.SelectSubCatThree True");
        Assert.Equal(new[] { "ore", "thread", "potionHealth", "beer", "herbRed", "herbBlue", "milk" }, Shown());
        Assert.False(GameObject.Find("InventoryGrid").transform.Find("InvSlot7").gameObject.activeSelf);
        // Slot 2 is potionHealth, the third item in that list, so hovering it fills the tooltip
        // with "Health Potion"; leaving the slot clears the text to empty.
        Host.Step("click InvSlot2.OnPointerEnter Left");
        Assert.Equal("Health Potion", Tooltip.ItemNameText.text);
        Host.Step("click InvSlot2.OnPointerExit Left");
        Assert.Equal("", Tooltip.ItemNameText.text);
        Host.Step("click DelusionCharPanels.SelectSubCatFive True");
        Assert.Equal(new[] { "journal" }, Shown());

        Host.Step("Inventory");
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);

        // Walking a short way from (58, 1, -7) starts a quest, so the quest page lists one entry
        // and the completed page none.
        Player.transform.position = new Vector3(58, 1, -7);       // walks into the goblin pact: a quest begun
        Host.Step("Move 0 1");
        Host.Run(0.3f);
        Host.Step("Move 0 0");
        Host.Step("Inventory");
        Host.Step("click DelusionCharPanels.ActivateQuest");
        Assert.Equal(1, Inv.smallGridDisplaySlots.Count(slot => slot.activeSelf));
        Host.Step("click DelusionInventory.StartCompletedQuests");
        Assert.Equal(0, Inv.smallGridDisplaySlots.Count(slot => slot.activeSelf));
    }

    [Fact]
    public void C9_JournalItemsAreEquippedOrUsedThroughTheConfirmPanelAndEquipmentSlotsEquipAndUnequipWithTheirEffects()
    {
        StartWithKitAndJournal();
        // This is the damage with the kit's starting sword equipped.
        int swordDamage = Stats.damage.GetValue();
        Host.Step("Inventory");
        // ClickSlot finds the greatsword's slot by its index in the shown list, and the click
        // opens the equip confirm panel.
        ClickSlot("greatsword");
        Assert.Equal("Equip this item?", DelusionMenu.Instance.confirmScreenText.text);
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Assert.Equal("greatsword", Equipment.eqpWeapons[0].itemInstanceID);
        // Equipping the greatsword leaves damage 5 below the sword's value, and the journal
        // switches to the equipment panel.
        Assert.Equal(swordDamage - 5, Stats.damage.GetValue());
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.equipment, DelusionCharPanels.Instance.activeCharPanel);

        // Before the head item changes, the guildMask buff is active.
        Assert.Contains("guildMask", Stats.simpleBuffs);
        // Clicking the head slot lists only head items, so the sword is not shown.
        Host.Step("click EquipHead.OnUse");
        Assert.DoesNotContain("sword", Shown());
        ClickSlot("hatDef");
        Assert.Equal("hatDef", Equipment.eqpHead.itemInstanceID);
        // Equipping hatDef removes the guildMask buff and gives 3 armour; right-clicking the slot
        // unequips it and returns armour to 0.
        Assert.DoesNotContain("guildMask", Stats.simpleBuffs);
        Assert.Equal(3, Stats.armour.GetValue());
        Host.Step("click EquipHead.OnPointerClick Right");
        Assert.Null(Equipment.eqpHead);
        Assert.Equal(0, Stats.armour.GetValue());

        Host.Step("click DelusionCharPanels.ActivateInventory");
        Host.Step("click DelusionCharPanels.SelectSubCatThree True");
        ClickSlot("potionHealth");
        Assert.Equal("Use this item?", DelusionMenu.Instance.confirmScreenText.text);
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        // Accepting "Use this item?" closes the journal and returns the game to RUNNING.
        Assert.Equal(DelusionManager.GameState.RUNNING, DelusionManager.Instance.CurrentGameState);
        // After the 2.5 s drink, the potion is gone from the inventory and its quick slot, and the
        // player is Idle.
        Host.Run(2.5f);
        Assert.Null(Inv.GetItemFromInvAnyRarity("potionHealth"));
        Assert.Null(Equipment.eqpUseables[0]);
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, DelusionPlayerActions.Instance.playerState);
    }

    [Fact]
    public void C10_SwitchKeysCycleTheQuickItemAndQuickSpellAndSwapTheWeaponsHolsteredOrDrawn()
    {
        StartWithKitAndJournal();
        // Returns null for an empty slot through the null-conditional, rather than throwing.
        string Quick(string slot) => GameObject.Find(slot).GetComponent<SlotEquipment>().itemInst?.itemInstanceID;
        Assert.Equal(("potionHealth", "beer"), (Quick("QuickItem0"), Quick("QuickItem1")));
        // SwitchItem makes slot 1 current and swaps the two quick items shown.
        Host.Step("SwitchItem");
        Assert.Equal(QuickSlot.slot1, Stats.itemQuickSlot);
        Assert.Equal(("beer", "potionHealth"), (Quick("QuickItem0"), Quick("QuickItem1")));
        Host.Step("SwitchSpell");
        Assert.Equal(("spellSpeed", "spellHeal"), (Quick("QuickSpell0"), Quick("QuickSpell1")));

        var weapons = DelusionPlayerWeapons.Instance;
        // A tap switches to the dagger while it stays holstered.
        Host.Step("SwitchWeapon Tap");
        Assert.Equal(("dagger", "dagger"), (weapons.currentWeapon.itemInstanceID, Quick("QuickWeapon0")));
        Assert.Equal(DelusionPlayerWeapons.WeaponState.Holstered, weapons.currentWeaponState);
        // A hold for 1 s draws the dagger, so the weapon state becomes Idle.
        Host.Step("SwitchWeapon Hold");
        Host.Run(1f);
        Assert.Equal(DelusionPlayerWeapons.WeaponState.Idle, weapons.currentWeaponState);
        // Another tap goes back to the sword in slot 0, and the weapon stays drawn (Idle).
        Host.Step("SwitchWeapon Tap");
        Host.Run(2f);
        Assert.Equal(("sword", WeaponSlot.slot0), (weapons.currentWeapon.itemInstanceID, Stats.weaponSlot));
        Assert.Equal(DelusionPlayerWeapons.WeaponState.Idle, weapons.currentWeaponState);
    }

    [Fact]
    public void C11_TheItemKeyDrinksTheQuickPotionWhichHealsThenTheBeerMakesThePlayerDrunk()
    {
        StartWithKitAndJournal();
        // Health is lowered by 50 first, so the potion's healing can be seen.
        DelusionStats.Instance.ChangeHealth(-50);
        Host.Step("Item");
        Assert.Equal(DelusionPlayerActions.PlayerState.UsingItem, DelusionPlayerActions.Instance.playerState);
        // The quick potion's count drops to 0 as soon as the drink starts, before its 2.5 s use
        // finishes.
        Assert.Equal(0, Equipment.eqpUseables[0].amount);
        Host.Run(2.5f);
        Assert.Equal(Stats.maxHealth.GetValue(), Stats.currentHealth);
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, DelusionPlayerActions.Instance.playerState);
        // With none left, pressing Item only shows the message and the player stays Idle.
        Host.Step("Item");
        Assert.Contains("You have none of this item left.", texts);
        Assert.Equal(DelusionPlayerActions.PlayerState.Idle, DelusionPlayerActions.Instance.playerState);

        Host.Step("SwitchItem");
        Host.Step("Item");
        Host.Run(2.5f);
        // After the beer, one of it is left, and the Drunk buff is present.
        Assert.Equal(1, Equipment.eqpUseables[1].amount);
        Assert.True(DelusionBuffs.Instance.CheckIfBuffPresent("Drunk"));
    }

    [Fact]
    public void C12_ShopsSellAndBuyThroughTheirConfirmPanelsWithTheMasksBargainAndRestockAfterADay()
    {
        StartWithKitAndJournal();
        int damage = Stats.damage.GetValue();
        // The object at x 43 opens a shop.
        Use(43);
        Assert.Equal(DelusionGUI.GamePanelState.activeShop, DelusionGUI.Instance.gamePanelState);
        // With no coin, clicking the mana potion shows the message and no confirm panel.
        ClickSlot("potionMana", "SmallSlot");
        Assert.False(DelusionMenu.Instance.confirmScreenActive);
        Assert.Contains("You do not have enough coin.", texts);

        // Sub-category two lists the player's items to sell.
        Host.Step("click DelusionCharPanels.SelectSubCatTwo True");
        ClickSlot("sword", "SmallSlot");
        Assert.Equal("Sell Poor Sword for 11 coins?", DelusionMenu.Instance.confirmScreenText.text);
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        // Selling the sword for 11 coins removes it and lowers damage by 5.
        Assert.Equal(11, Stats.coin);
        Assert.Null(Inv.GetItemFromInvAnyRarity("sword"));
        Assert.Equal(damage - 5, Stats.damage.GetValue());
        // The greatsword is further down the list, so ScrollTo scrolls until it is shown before it
        // is sold for 16 more coins.
        ScrollTo("greatsword");
        ClickSlot("greatsword", "SmallSlot");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Assert.Equal(11 + 16, Stats.coin);

        Host.Step("click DelusionCharPanels.SelectSubCatOne True");
        ClickSlot("potionMana", "SmallSlot");
        Assert.Equal("Buy Mana Potion for 20 coins?", DelusionMenu.Instance.confirmScreenText.text);
        // With the seeded roll, the Mana Potion listed at 20 coins costs 14, leaving 27 - 14 = 13.
        StandInHost.Seed(1);
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Assert.Equal(27 - 14, Stats.coin);
        Assert.Equal(1, Inv.GetItemFromInvAnyRarity("potionMana").amount);
        // Buying sets the potionMana fact to 1, leaves one in the shop's stock and adds the sold
        // sword to that stock.
        Assert.True(DelusionSave.Instance.Facts.GetFact("potionMana", out int held) && held == 1);
        var stock = GameObject.Find("ShopCounter").GetComponent<ShopUse>().shopInventory;
        Assert.Equal(1, stock.Find(i => i.itemInstanceID == "potionMana").amount);
        Assert.Contains(stock, i => i.itemInstanceID == "sword");

        Host.Step("Cancel");
        // Two sleeps at the bed at x 44.5, first until dusk and then until noon, make exactly one
        // day pass; afterwards the shop holds 2 mana potions again.
        foreach (var sleep in new[] { "SleepUntilDusk", "SleepUntilNoon" })
        {
            Use(44.5f);
            Host.Step("click DelusionDayNight." + sleep);
            Host.Run(2.5f);
        }
        Assert.Equal(1, Stats.daysPlayed);
        Assert.Equal(2, stock.Find(i => i.itemInstanceID == "potionMana").amount);

        // Stands at (61, 2) and opens a second shop through the first dialogue choice.
        Player.transform.position = new Vector3(61, 1, 2);
        Host.Run(0.1f);
        Host.Step("Interact");
        Host.Step("click DialogueChoice1_Btn.onClick");
        Assert.Equal(DelusionGUI.GamePanelState.activeShop, DelusionGUI.Instance.gamePanelState);
        Assert.Equal(new[] { "potionStamina", "lockpick" }, Shown());   // restocked to their amounts, not added again
        ClickSlot("potionStamina", "SmallSlot");
        // Clicking the stamina potion shows its price of 30 coins, more than the 13 the player
        // has.
        Assert.Equal(30, Inv.currentPrice);
        ClickSlot("lockpick", "SmallSlot");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        // Buying a lockpick raises the picks count to 1.
        Assert.Equal(1, Stats.picks);
    }

    [Fact]
    public void C13_CraftingTakesOreAndWeavingTakesThreadToRaiseTheRarity()
    {
        StartWithKitAndJournal();
        int damage = Stats.damage.GetValue();
        // The object at x 46 opens the crafting panel, whose weapons tab does not list hatCloth.
        Use(46);
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.craft, DelusionCharPanels.Instance.activeCharPanel);
        Assert.DoesNotContain("hatCloth", Shown());
        // Clicking the sword shows only its next rarity, Common, as the upgrade.
        ClickSlot("sword");
        Assert.Equal(new[] { ("sword", ItemRarity.Common) }, Inv.currentlyShownItemsList.ConvertAll(i => (i.itemInstanceID, i.rarity)));
        Host.Step("click SmallSlot0.OnUse");
        Assert.Equal("Upgrade Poor Sword to Common Sword?", DelusionMenu.Instance.confirmScreenText.text);
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Assert.Equal(ItemRarity.Common, Inv.GetItemFromInvAnyRarity("sword").rarity);
        // The upgrade leaves one ore, raises damage by 1 and shows the Common Sword in the
        // tooltip.
        Assert.Equal(1, Inv.GetItemFromInvAnyRarity("ore").amount);
        Assert.Equal(damage + 1, Stats.damage.GetValue());
        Assert.Equal("Common Sword", Tooltip.ItemNameText.text);
        // AcceptItem closes the item popup, so the crafting panel can be opened again.
        Host.Step("click DelusionGUI.AcceptItem");

        Use(46);
        ClickSlot("sword");
        // The second upgrade is flagged as short of materials, so clicking it shows only "You do
        // not have the materials.".
        Assert.True(Inv.currentlyShownItemsList[0].notEnoughUpgradeMats);
        Host.Step("click SmallSlot0.OnUse");
        Assert.False(DelusionMenu.Instance.confirmScreenActive);
        Assert.Contains("You do not have the materials.", texts);

        Host.Step("Cancel");
        // Sub-category two is weaving: it lists hatCloth but not the sword, and the upgrade uses
        // up all the thread.
        Host.Step("click DelusionCharPanels.SelectSubCatTwo True");
        Assert.DoesNotContain("sword", Shown());
        ClickSlot("hatCloth");
        Host.Step("click SmallSlot0.OnUse");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Assert.Equal(ItemRarity.Common, Inv.GetItemFromInvAnyRarity("hatCloth").rarity);
        Assert.Null(Inv.GetItemFromInvAnyRarity("thread"));
    }

    [Fact]
    public void C14_TwoIngredientsBrewTheirRecipeAndAnUnknownPairBrewsTheFailedResult()
    {
        StartWithKitAndJournal();
        // Returns the id in an alchemy slot, or null when the slot is empty.
        string Slot(string name) => GameObject.Find(name).GetComponent<SlotAlchemy>().itemInst?.itemInstanceID;
        Use(47.5f);
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.alchemy, DelusionCharPanels.Instance.activeCharPanel);
        // Brewing with both slots empty only shows "Choose two ingredients first.".
        Host.Step("click DelusionAlchemy.CreateAlchemy");
        Assert.Contains("Choose two ingredients first.", texts);

        // Clicking slot A lists the three ingredients held.
        Host.Step("click AlchemySlotA.OnUse");
        Assert.Equal(new[] { "herbRed", "herbBlue", "milk" }, Shown());
        ClickSlot("herbBlue");
        Host.Step("click AlchemySlotB.OnUse");
        ClickSlot("milk");
        // Before brewing, the result slot shows "unknown".
        Assert.Equal(("herbBlue", "milk", "unknown"), (Slot("AlchemySlotA"), Slot("AlchemySlotB"), Slot("AlchemySlotEnd")));
        Host.Step("click DelusionAlchemy.CreateAlchemy");
        // herbBlue with milk brews a potionMana and uses one of each: the milk is gone and one
        // herbBlue is left.
        Assert.Equal(1, Inv.GetItemFromInvAnyRarity("potionMana").amount);
        Assert.Null(Inv.GetItemFromInvAnyRarity("milk"));
        Assert.Equal(1, Inv.GetItemFromInvAnyRarity("herbBlue").amount);
        Host.Step("click DelusionGUI.AcceptItem");

        Use(47.5f);
        // Right-clicking empties both ingredient slots before the next pair is chosen.
        Host.Step("click AlchemySlotA.OnPointerClick Right");
        Host.Step("click AlchemySlotB.OnPointerClick Right");
        Host.Step("click AlchemySlotA.OnUse");
        ClickSlot("herbRed");
        Host.Step("click AlchemySlotB.OnUse");
        // The same red herb in both slots is an unknown pair, so brewing gives aqua and uses both
        // red herbs.
        ClickSlot("herbRed");
        Assert.Equal("unknown", Slot("AlchemySlotEnd"));
        Host.Step("click DelusionAlchemy.CreateAlchemy");
        Assert.Equal(1, Inv.GetItemFromInvAnyRarity("aqua").amount);
        Assert.Null(Inv.GetItemFromInvAnyRarity("herbRed"));
    }

    [Fact]
    public void TheJournalOpensOnlyOnceTakenAndAnEmptyWeaponSlotUnequipsBeforeAnyWeapon()
    {
        StartNewGame();
        Host.Run(2.1f);
        Host.Step("click DelusionBooks.BookButtonExit");
        foreach (var choice in new[] { "One", "One", "One" }) Host.Step("click DelusionBooks.CharCreateBtn_" + choice);
        // Without the journal, Inventory leaves the panel state inactive.
        Host.Step("Inventory");
        Assert.Equal(DelusionGUI.GamePanelState.inactive, DelusionGUI.Instance.gamePanelState);
        Use(41.5f);
        // After the journal is taken, the first press closes the new-item popup and the second
        // opens the inventory panel.
        Host.Step("Inventory");
        Host.Step("Inventory");
        Assert.Equal(DelusionCharPanels.ActiveCharacterPanel.inventory, DelusionCharPanels.Instance.activeCharPanel);

        var errors = new List<string>();
        // Only log lines starting with "Exception" are collected, so an error from the empty-slot
        // click would show up here.
        StandInHost.Log = l => { if (l.StartsWith("Exception")) errors.Add(l); };
        Host.Step("click DelusionCharPanels.ActivateEquipment");
        // Right-clicking the empty first weapon slot must throw nothing and leave it empty.
        Host.Step("click EquipWeapon1.OnPointerClick Right");
        Assert.Empty(errors);
        Assert.Null(Equipment.eqpWeapons[0]);
    }

    [Fact]
    public void TheItemTablesReadACastTimeWithADecimalPointUnderACommaDecimalCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // German number format uses a comma for decimals, which is how a decimal point in the
            // tables could be misread.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Boot runs again so the item tables load under the German culture.
            Boot();
            Assert.Equal(2f, DelusionItemDatabase.Instance.GetItem("spellHeal").castTime);
        }
        finally
        {
            // The culture is restored even when the check fails, so later tests read numbers under
            // the original culture.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void C11_AHealthPotionHealsMoreWithThePotionRingWorn()
    {
        StartWithKitAndJournal();
        Host.Step("Inventory");
        Host.Step("click DelusionCharPanels.SelectSubCatTwo True");
        // The potion ring is equipped from sub-category two, and closing the journal with
        // Inventory leaves its item buff active.
        ClickSlot("ringPotion");
        Host.Step("click DelusionMenu.AcceptConfirmScreen");
        Host.Step("Inventory");
        Assert.True(DelusionBuffs.Instance.CheckItemBuffs("ringPotion"));
        // Health is lowered by 80 so the potion's full effect can be measured.
        DelusionStats.Instance.ChangeHealth(-80);
        float health = Stats.currentHealth;
        Host.Step("Item");
        Host.Run(2.5f);
        // With the ring worn, the drink must heal at least 75.
        Assert.True(Stats.currentHealth >= health + 75);
    }
}
