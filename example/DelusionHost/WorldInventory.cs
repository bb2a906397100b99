// The main scene's objects for the journal, shop, crafting and alchemy jobs (x 40..49), usable at z 6 (from z 3
// facing +z): a class kit table (40) and a journal on a desk (41.5), what the player starts out with; a shop counter
// (43) with the cot beside it (44.5) where a day passes, a crafting bench (46), an alchemy table (47.5); and the stock
// of the NPC shop (the dialogue area's steward). BuildJournal adds the journal's slot objects to the boot scene as
// its prefabs hold them: the item grids (12 and 3 SlotInventory slots), the equipment screen's and the HUD's
// SlotEquipment slots, the alchemy slots, each a Button with its icon Image as child 0 and an amount Text, and the
// item panel's tooltip (InfoContextual).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class WorldInventory
{
    public static void Build(GameObject world)
    {
        var kit = Usable(world, "SupplyKit", 40).AddComponent<TutorialClassInv>();
        kit.classStat = CharBackstoryStat.Wisdom;
        kit.classInventory = new[] { Item("sword", 1, EquippedSlot.Weapon1), Item("dagger", 1, EquippedSlot.Weapon2),
            Item("potionHealth", 1, EquippedSlot.Useable1), Item("beer", 2, EquippedSlot.Useable2), Item("spellHeal", 1, EquippedSlot.Spell1),
            Item("spellSpeed", 1, EquippedSlot.Spell2), Item("greatsword", 1), Item("bow", 1), Item("hatDef", 1), Item("hatMight", 1),
            Item("hatCloth", 1), Item("clothesDef", 1), Item("clothesMight", 1), Item("clothesCloth", 1), Item("cultistHood", 1),
            Item("goblinMask", 1), Item("crusadeHelm", 1), Item("guildMask", 1, EquippedSlot.Head), Item("ringPotion", 1), Item("ore", 2, rarity: ItemRarity.Common),
            Item("thread", 1, rarity: ItemRarity.Common), Item("herbRed", 2), Item("herbBlue", 2), Item("milk", 1) };
        kit.classInventory[0].skillModifier = SkillType.Damage;
        kit.classInventory[0].skillModAmount = 5;

        var journal = Usable(world, "JournalDesk", 41.5f).AddComponent<ItemObjectTrigger>();
        journal.itemInstance = Item("journal", 1);

        var shop = Usable(world, "ShopCounter", 43).AddComponent<ShopUse>();
        shop.shopInventory = new List<ItemInstance> { Item("potionMana", 2), Item("wine", 1, rarity: ItemRarity.Fine), Item("ore", 3, rarity: ItemRarity.Common),
            Item("potionPoison", 1), Item("potionLuck", 1), Item("potionTruth", 1) };
        shop.shopRestock = new List<ItemInstance> { Item("potionMana", 2), Item("wine", 1, rarity: ItemRarity.Fine) };
        shop.sellCategories = new[] { SellCategory.Combat, SellCategory.Potions, SellCategory.Drink };

        var steward = GameObject.Find("StewardNPC")?.GetComponent<ShopSpeaker>();   // the dialogue area's NPC shop
        if (steward != null)
        {
            steward.shopInventory = new List<ItemInstance> { Item("potionStamina", 2), Item("lockpick", 5) };
            steward.shopRestock = new List<ItemInstance> { Item("potionStamina", 2), Item("lockpick", 5) };
            steward.sellCategories = new[] { SellCategory.Loot, SellCategory.Crafting };
            steward.expensiveGoods = new List<ItemInstance> { Item("potionStamina", 1) };
            steward.cheapGoods = new List<ItemInstance> { Item("lockpick", 1) };
        }

        var cot = Usable(world, "ShopCot", 44.5f);
        cot.tag = "RayTrigBed";
        cot.AddComponent<RestableBed>().bedResetType = RestableBed.BedResetType.freeToUse;

        Usable(world, "CraftBench", 46).AddComponent<CraftUse>();
        Usable(world, "AlchemyTable", 47.5f).AddComponent<AlchemyUse>();
    }

    /// <summary>The journal's slots and tooltip box (the prefabs' parts the code reaches by reference or child index).
    /// The slots have no name, price or upgrade-material parts (the tooltip and the confirm panel show those): the panels
    /// are built hidden, as the game keeps them until it shows them, so the placeholders leave those parts out.</summary>
    public static void BuildJournal(GameObject root)
    {
        var inv = root.GetComponentInChildren<DelusionInventory>();
        var equipment = root.GetComponentInChildren<DelusionEquipment>();
        var panels = root.GetComponentInChildren<DelusionCharPanels>();
        var gui = root.GetComponentInChildren<DelusionGUI>();
        var alchemy = root.GetComponentInChildren<DelusionAlchemy>();
        var info = Place("ItemInfo", inv.gameObject).AddComponent<InfoContextual>();
        info.isAlwaysActive = true;
        Set(inv, "infoContextual", info);
        foreach (var stat in panels.characterPanel.GetComponentsInChildren<CharStatSlot>()) Set(stat, "infoContextual", info);   // the character tabs' tooltip

        panels.inventoryPanel = Place("inventoryPanel", panels.gameObject);
        panels.inventoryPanel.SetActive(false);
        inv.inventoryGridOfTwelve = Place("InventoryGrid", panels.inventoryPanel);
        inv.inventoryGridOfThree = Place("InventoryGridSmall", panels.inventoryPanel);
        for (int i = 0; i < 12; i++) inv.inventoryDisplaySlots[i] = Slot<SlotInventory>("InvSlot" + i, inv.inventoryGridOfTwelve, info).gameObject;
        for (int i = 0; i < 3; i++) inv.smallGridDisplaySlots[i] = Slot<SlotInventory>("SmallSlot" + i, inv.inventoryGridOfThree, info).gameObject;
        inv.firstSelected = inv.inventoryDisplaySlots[0];
        inv.firstSelectedSmallGrid = inv.smallGridDisplaySlots[0];

        panels.equipmentPanel = Place("equipmentPanel", panels.gameObject);
        panels.equipmentPanel.SetActive(false);
        panels.equipmentTabs[0] = Place("EquipmentTab", panels.equipmentPanel);
        panels.equipmentTabs[1] = Place("UseablesTab", panels.equipmentPanel);
        GameObject Equip(EquippedSlot slot, GameObject tab)
        {
            var s = Slot<SlotEquipment>("Equip" + slot, tab, info);
            s.equipSlot = slot;
            return s.gameObject;
        }
        equipment.weaponBtn1 = Equip(EquippedSlot.Weapon1, panels.equipmentTabs[0]);
        equipment.weaponBtn2 = Equip(EquippedSlot.Weapon2, panels.equipmentTabs[0]);
        equipment.headBtn = Equip(EquippedSlot.Head, panels.equipmentTabs[0]);
        equipment.bodyBtn = Equip(EquippedSlot.Body, panels.equipmentTabs[0]);
        gui.hudToggle = Place("hudToggle", gui.gameObject);
        gui.hudToggle.SetActive(false);
        for (int i = 0; i < 2; i++)
        {
            equipment.accessoriesBtns[i] = Equip(EquippedSlot.Accessory1 + i, panels.equipmentTabs[0]);
            equipment.ringsBtns[i] = Equip(EquippedSlot.Ring1 + i, panels.equipmentTabs[0]);
            equipment.quickWeapons[i] = Slot<SlotEquipment>("QuickWeapon" + i, gui.hudToggle, info).gameObject;
            equipment.quickItems[i] = Slot<SlotEquipment>("QuickItem" + i, gui.hudToggle, info).gameObject;
            equipment.quickSpells[i] = Slot<SlotEquipment>("QuickSpell" + i, gui.hudToggle, info).gameObject;
        }
        for (int i = 0; i < 4; i++)
        {
            equipment.useableBtns[i] = Equip(EquippedSlot.Useable1 + i, panels.equipmentTabs[1]);
            equipment.spellBtns[i] = Equip(EquippedSlot.Spell1 + i, panels.equipmentTabs[1]);
        }

        panels.alchemyPanel = Place("alchemyPanel", panels.gameObject);
        panels.alchemyPanel.SetActive(false);
        alchemy.slotItemA = Slot<SlotAlchemy>("AlchemySlotA", panels.alchemyPanel, info);
        alchemy.slotItemB = Slot<SlotAlchemy>("AlchemySlotB", panels.alchemyPanel, info);
        alchemy.slotItemEnd = Slot<SlotAlchemy>("AlchemySlotEnd", panels.alchemyPanel, info);
        alchemy.slotItemB.alchemySlot = AlchemySlot.ItemB;
        alchemy.slotItemEnd.alchemySlot = AlchemySlot.EndItem;
    }

    /// <summary>A slot prefab: a Button with its icon Image (child 0) and amount Text, the slot script wired to them.</summary>
    static T Slot<T>(string name, GameObject parent, InfoContextual info) where T : SlotBase
    {
        var go = Place(name, parent);
        var button = go.AddComponent<Button>();
        var icon = Place("Icon", go).AddComponent<Image>();
        var amount = Place("Amount", go).AddComponent<Text>();
        var slot = go.AddComponent<T>();
        Set(slot, "image", icon);
        Set(slot, "amountText", amount);
        Set(slot, "button", button);
        Set(slot, "infoContextual", info);
        return slot;
    }

    static void Set(object owner, string field, object value) =>
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);

    /// <summary>An item as the inspector holds it: its id, amount, rarity and slot (its Item data a blank until looked up).</summary>
    static ItemInstance Item(string id, int amount, EquippedSlot slot = EquippedSlot.None, ItemRarity rarity = ItemRarity.Poor) =>
        new ItemInstance { itemInstanceID = id, item = new Item(), amount = amount, rarity = rarity, isEquipped = slot != EquippedSlot.None, equippedSlot = slot };

    /// <summary>A usable object at z 6: the tag and layer PlayerRaycast looks for, a collider up past eye height.</summary>
    static GameObject Usable(GameObject world, string name, float x)
    {
        var go = Place(name, world);
        go.transform.position = new Vector3(x, 1, 6);
        go.tag = "RayTrig";
        go.layer = LayerMask.NameToLayer("RaycastLayer");
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1, 4, 1);
        return go;
    }

    static GameObject Place(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
