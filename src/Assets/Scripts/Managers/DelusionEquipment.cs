/*
 * Keeps the player's equipped items in fixed slot arrays and mirrors them onto the
 * equipment-screen buttons and the quick-slot buttons. The inventory list is the source of truth:
 * each ItemInstance carries an isEquipped flag and an equippedSlot. RefreshEquipment rebuilds
 * every slot array from those two fields, then redraws the buttons, the ammo counter, the quick
 * items, spells and weapons, and the stats. EquipItem and UnequipItem change the instances first
 * and finish with RefreshEquipment, so the arrays are only current after that call. The quick-slot
 * indices live in the character stats, where the Switch methods advance them and the refresh
 * methods may move them to an equipped slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Handles equipment and item equip/unequip
public class DelusionEquipment : MonoSingleton<DelusionEquipment> {
    [Header("Reset")]
    [SerializeField]
    private bool resetOnAwake;

    /// <summary>
    /// Each of these buttons needs a SlotEquipment component, or AssignEquipmentButton leaves it
    /// untouched.
    /// </summary>
    [Header("Equipment GUI Buttons")]
    public GameObject weaponBtn1;

    public GameObject weaponBtn2;
    public GameObject headBtn;
    public GameObject bodyBtn;
    /// <summary>
    /// EquipmentButtonRefresh loops over each button array's length and reads the slot array at the
    /// same index, so each button array must be no longer than its slot array below.
    /// </summary>
    public GameObject[] accessoriesBtns = new GameObject[2];
    public GameObject[] ringsBtns = new GameObject[2];
    public GameObject[] useableBtns = new GameObject[4];
    public GameObject[] spellBtns = new GameObject[4];

    /// <summary>
    /// Index 0 of each quick array shows the current selection, and index 1 shows the equipped
    /// entry that a switch would move to next.
    /// </summary>
    [Header("Equipment QuickSlot Buttons")]
    public GameObject[] quickWeapons = new GameObject[2];

    /// <summary>
    /// RefreshAmmo shows this slot only while an ammo weapon is equipped.
    /// </summary>
    public GameObject ammoSlot;
    public Text ammoText;
    public GameObject[] quickItems = new GameObject[2];
    public GameObject[] quickSpells = new GameObject[2];

    /// <summary>
    /// RefreshEquipment rebuilds these from the inventory list. Numbered slots map to the array
    /// index one below, e.g. an item in Useable3 lands in eqpUseables[2].
    /// </summary>
    [Header("Equipment Slots")]
    public ItemInstance[] eqpWeapons = new ItemInstance[2];

    public ItemInstance eqpHead;
    public ItemInstance eqpBody;
    public ItemInstance[] eqpAccessories = new ItemInstance[2];
    public ItemInstance[] eqpRings = new ItemInstance[2];
    public ItemInstance[] eqpUseables = new ItemInstance[4];
    public ItemInstance[] eqpSpells = new ItemInstance[4];

    /// <summary>
    /// Holds the inventory's list and is reloaded at the start of each method that walks it.
    /// </summary>
    private List<ItemInstance> invList;

    public override void Init() {
        base.Init();
    }

    public override void OnDestroy() {
        base.OnDestroy();

        if (DelusionInput.Instance != null) {
        }
    }

    // Manage Item Inventory
    // ========================================================================
    public void EquipItem(ItemInstance itemInst, EquippedSlot equippedSlot) {
        // An item already in a slot is first released from that slot, so moving it, e.g. from
        // Spell1 to Spell3, does not leave it claimed twice.
        if (itemInst.isEquipped) {
            UnequipSlot(itemInst.equippedSlot);
        }

        // Releases whatever currently occupies the target slot, which runs OnUnequip on that item
        // and resets its slot to None.
        UnequipSlot(equippedSlot);
        itemInst.OnEquip();

        // RefreshEquipment places items by reading equippedSlot, so the slot is recorded before
        // the refresh runs.
        itemInst.equippedSlot = equippedSlot;

        RefreshEquipment();
    }

    /// <summary>
    /// Removes the equipment stat modifiers first. It then releases each equipped inventory item
    /// through UnequipItem, which holsters an active weapon and runs a full RefreshEquipment after
    /// every release.
    /// </summary>
    public void UnequipAllItems() {
        DelusionStats.Instance.RemoveEquipmentStatMods();
        invList = DelusionInventory.Instance.inventoryData.inventoryDataList;

        for (int i = 0; i < invList.Count; i++) {
            if (invList[i].isEquipped) {
                UnequipItem(invList[i].equippedSlot);
            }
        }
    }

    /// <summary>
    /// Clears the equipment stat modifiers, then runs EquipItem on each item still flagged
    /// equipped, passing the slot it already records. EquipItem releases the item from that slot
    /// and then equips it into the same slot again, refreshing each time.
    /// </summary>
    public void ReEquipAllItems() {
        DelusionStats.Instance.RemoveEquipmentStatMods();
        invList = DelusionInventory.Instance.inventoryData.inventoryDataList;

        for (int i = 0; i < invList.Count; i++) {
            if (invList[i].isEquipped) {
                EquipItem(invList[i], invList[i].equippedSlot);
            }
        }
    }

    public void UnequipItem(EquippedSlot equippedSlot) {
        // If a weapon slot is being released while the player is holding that weapon, the weapon
        // is holstered at once, before the slot is cleared.
        if (equippedSlot == EquippedSlot.Weapon1 ||
            equippedSlot == EquippedSlot.Weapon2) {
            // Player is Holstering while attacking
            if (DelusionPlayerWeapons.Instance.currentWeapon != null && DelusionPlayerWeapons.Instance.currentWeapon.equippedSlot ==
                equippedSlot) {
                DelusionPlayerWeapons.Instance.InstantHolster();
            }
        }

        UnequipSlot(equippedSlot);
        RefreshEquipment();
    }

    /// <summary>
    /// This resets only the instance's own state; the callers handle arrays and refresh.
    /// </summary>
    private void UnequipItemInstance(ItemInstance itemInst) {
        itemInst.OnUnequip();
        itemInst.equippedSlot = EquippedSlot.None;
    }

    /// <summary>
    /// Walks the whole inventory and releases every equipped item recorded in the given slot
    /// through UnequipItemInstance. Buttons and stats are not redrawn here, so the public callers
    /// follow it with RefreshEquipment.
    /// </summary>
    private void UnequipSlot(EquippedSlot equippedSlot) {
        invList = DelusionInventory.Instance.inventoryData.inventoryDataList;

        for (int i = 0; i < invList.Count; i++) {
            if (invList[i].isEquipped && invList[i].equippedSlot == equippedSlot) {
                UnequipItemInstance(invList[i]);

                switch (invList[i].equippedSlot) {
                    case EquippedSlot.Weapon1: {
                        eqpWeapons[0] = null;
                        break;
                    }
                    case EquippedSlot.Weapon2: {
                        eqpWeapons[1] = null;
                        break;
                    }
                    case EquippedSlot.Head: {
                        eqpHead = null;
                        break;
                    }
                    case EquippedSlot.Body: {
                        eqpBody = null;
                        break;
                    }
                    case EquippedSlot.Useable1: {
                        eqpUseables[0] = null;
                        break;
                    }
                    case EquippedSlot.Useable2: {
                        eqpUseables[1] = null;
                        break;
                    }
                    case EquippedSlot.Useable3: {
                        eqpUseables[2] = null;
                        break;
                    }
                    case EquippedSlot.Useable4: {
                        eqpUseables[3] = null;
                        break;
                    }
                    case EquippedSlot.Spell1: {
                        eqpSpells[0] = null;
                        break;
                    }
                    case EquippedSlot.Spell2: {
                        eqpSpells[1] = null;
                        break;
                    }
                    case EquippedSlot.Spell3: {
                        eqpSpells[2] = null;
                        break;
                    }
                    case EquippedSlot.Spell4: {
                        eqpSpells[3] = null;
                        break;
                    }
                    case EquippedSlot.Accessory1: {
                        eqpAccessories[0] = null;
                        break;
                    }
                    case EquippedSlot.Accessory2: {
                        eqpAccessories[1] = null;
                        break;
                    }
                    case EquippedSlot.Ring1: {
                        eqpRings[0] = null;
                        break;
                    }
                    case EquippedSlot.Ring2: {
                        eqpRings[1] = null;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties all slot arrays and refills them from the inventory flags, so an entry never
    /// outlives its item's claim on the slot. An item flagged equipped with slot None gets its flag
    /// cleared here. If two items claim the same slot, the one later in the inventory list wins.
    /// </summary>
    public void RefreshEquipment() {
        ClearSlots();

        invList = DelusionInventory.Instance.inventoryData.inventoryDataList;

        for (int i = 0; i < invList.Count; i++) {
            if (invList[i].isEquipped) {
                switch (invList[i].equippedSlot) {
                    case EquippedSlot.None: {
                        invList[i].isEquipped = false;
                        break;
                    }

                    case EquippedSlot.Weapon1: {
                        eqpWeapons[0] = invList[i];
                        break;
                    }

                    case EquippedSlot.Weapon2: {
                        eqpWeapons[1] = invList[i];
                        break;
                    }

                    case EquippedSlot.Head: {
                        eqpHead = invList[i];
                        break;
                    }
                    case EquippedSlot.Body: {
                        eqpBody = invList[i];
                        break;
                    }
                    case EquippedSlot.Useable1: {
                        eqpUseables[0] = invList[i];
                        break;
                    }
                    case EquippedSlot.Useable2: {
                        eqpUseables[1] = invList[i];
                        break;
                    }
                    case EquippedSlot.Useable3: {
                        eqpUseables[2] = invList[i];
                        break;
                    }
                    case EquippedSlot.Useable4: {
                        eqpUseables[3] = invList[i];
                        break;
                    }
                    case EquippedSlot.Spell1: {
                        eqpSpells[0] = invList[i];
                        break;
                    }
                    case EquippedSlot.Spell2: {
                        eqpSpells[1] = invList[i];
                        break;
                    }
                    case EquippedSlot.Spell3: {
                        eqpSpells[2] = invList[i];
                        break;
                    }
                    case EquippedSlot.Spell4: {
                        eqpSpells[3] = invList[i];
                        break;
                    }
                    case EquippedSlot.Accessory1: {
                        eqpAccessories[0] = invList[i];
                        break;
                    }
                    case EquippedSlot.Accessory2: {
                        eqpAccessories[1] = invList[i];
                        break;
                    }
                    case EquippedSlot.Ring1: {
                        eqpRings[0] = invList[i];
                        break;
                    }
                    case EquippedSlot.Ring2: {
                        eqpRings[1] = invList[i];
                        break;
                    }
                }
            }
        }

        // These redraws read the arrays that were just rebuilt, so they must come after the loop.
        // RefreshQuickWeapons also updates the player's current weapon, and the stats refresh runs
        // last.
        EquipmentButtonRefresh();
        RefreshAmmo();
        RefreshQuickItems();
        RefreshQuickSpells();
        RefreshQuickWeapons();

        DelusionStats.Instance.RefreshStats();
    }

    /// <summary>
    /// Copies each slot array entry onto its equipment-screen button; an empty slot clears that
    /// button's item.
    /// </summary>
    public void EquipmentButtonRefresh() {
        AssignEquipmentButton(weaponBtn1, eqpWeapons[0]);
        AssignEquipmentButton(weaponBtn2, eqpWeapons[1]);
        AssignEquipmentButton(headBtn, eqpHead);
        AssignEquipmentButton(bodyBtn, eqpBody);
        AssignEquipmentButton(bodyBtn, eqpBody);

        for (int i = 0; i < accessoriesBtns.Length; i++) {
            AssignEquipmentButton(accessoriesBtns[i], eqpAccessories[i]);
        }

        for (int i = 0; i < ringsBtns.Length; i++) {
            AssignEquipmentButton(ringsBtns[i], eqpRings[i]);
        }

        for (int i = 0; i < useableBtns.Length; i++) {
            AssignEquipmentButton(useableBtns[i], eqpUseables[i]);
        }

        for (int i = 0; i < spellBtns.Length; i++) {
            AssignEquipmentButton(spellBtns[i], eqpSpells[i]);
        }
    }

    /// <summary>
    /// A button without SlotEquipment is skipped. A null instance clears the button, and an
    /// instance whose item is null leaves the button's current value unchanged.
    /// </summary>
    private void AssignEquipmentButton(GameObject button, ItemInstance itemInst) {
        if (button.GetComponent<SlotEquipment>() == null) {
            return;
        }

        // Clear out data
        if (itemInst == null) {
            button.GetComponent<SlotEquipment>().itemInst = null;
            return;
        }

        // Make sure it's not an empty slot item being assigned otherwise you get duplicates
        if (itemInst.item != null) {
            button.GetComponent<SlotEquipment>().itemInst = itemInst;
        }
    }

    /// <summary>
    /// Nulls every slot entry but leaves the inventory flags alone, which lets RefreshEquipment
    /// rebuild the arrays from those flags.
    /// </summary>
    private void ClearSlots() {
        eqpWeapons[0] = null;
        eqpWeapons[1] = null;
        eqpHead = null;
        eqpBody = null;

        for (int i = 0; i < eqpAccessories.Length; i++) {
            eqpAccessories[i] = null;
        }

        for (int i = 0; i < eqpRings.Length; i++) {
            eqpRings[i] = null;
        }

        for (int i = 0; i < eqpUseables.Length; i++) {
            eqpUseables[i] = null;
        }

        for (int i = 0; i < eqpSpells.Length; i++) {
            eqpSpells[i] = null;
        }
    }

    /// <summary>
    /// Moves the item quick-slot index forward by one, wrapping from 3 to 0. It needs at least two
    /// equipped useables. The new index may point at an empty slot, and RefreshQuickItems then
    /// moves it on. For example, with useables in slots 0 and 2 and index 0, the switch sets 1, and
    /// the refresh lands on 2.
    /// </summary>
    public void SwitchItem() {
        // Check if there's enough
        if (CheckNumberOfEquippables(eqpUseables) < 2) {
            return;
        }

        int newSlot = (int)DelusionStats.Instance.characterStats.itemQuickSlot + 1;

        if (newSlot > 3) {
            newSlot = 0;
        }

        DelusionStats.Instance.characterStats.itemQuickSlot = (QuickSlot)newSlot;

        RefreshQuickItems();
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.pageTurn);
    }

    /// <summary>
    /// Works like SwitchItem but for spells and spellQuickSlot, with the same 3-to-0 wrap and the
    /// same minimum of two equipped spells.
    /// </summary>
    public void SwitchSpell() {
        // Check if there's enough
        if (CheckNumberOfEquippables(eqpSpells) < 2) {
            return;
        }

        int newSlot = (int)DelusionStats.Instance.characterStats.spellQuickSlot + 1;

        if (newSlot > 3) {
            newSlot = 0;
        }

        DelusionStats.Instance.characterStats.spellQuickSlot = (QuickSlot)newSlot;

        RefreshQuickSpells();
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.pageTurn);
    }

    /// <summary>
    /// Toggles between weapon slot0 and slot1. It does nothing unless both weapon slots hold
    /// equipped items.
    /// </summary>
    public void SwitchWeapon() {
        // Check if there's enough
        if (CheckNumberOfEquippables(eqpWeapons) < 2) {
            return;
        }

        if (DelusionStats.Instance.characterStats.weaponSlot == WeaponSlot.slot0) {
            DelusionStats.Instance.characterStats.weaponSlot = WeaponSlot.slot1;
        } else {
            DelusionStats.Instance.characterStats.weaponSlot = WeaponSlot.slot0;
        }

        RefreshQuickWeapons();
        DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.weaponSwitch);
    }

    /// <summary>
    /// Returns the number of equipped weapons, from 0 to 2.
    /// </summary>
    public int CheckEquippedWeaponsNumber() {
        return CheckNumberOfEquippables(eqpWeapons);
    }

    public ItemInstance ReturnWeaponFromSlot(int slot0or1) {
        // Clamps an out-of-range slot, so 5 reads slot 1 and -1 reads slot 0. The result is null
        // when that slot is empty.
        slot0or1 = Mathf.Clamp(slot0or1, 0, 1);

        return eqpWeapons[slot0or1];
    }

    public void RefreshQuickWeapons() {
        // No weapons
        if (CheckNumberOfEquippables(eqpWeapons) < 1) {
            AssignEquipmentButton(quickWeapons[0], null);
            AssignEquipmentButton(quickWeapons[1], null);
            return;
        }

        // Only 1 slot is equipped
        if (CheckNumberOfEquippables(eqpWeapons) == 1) {
            // With exactly one weapon, it becomes current whichever slot it sits in. weaponSlot is
            // then set to slot0 and the second button is cleared.
            ItemInstance itemInst = ReturnFirstItemFound(eqpWeapons);
            AssignEquipmentButton(quickWeapons[0], itemInst);

            if (DelusionPlayerWeapons.Instance != null) {
                DelusionPlayerWeapons.Instance.UpdateCurrentWeapon(itemInst);
            }

            DelusionStats.Instance.characterStats.weaponSlot = WeaponSlot.slot0;
            AssignEquipmentButton(quickWeapons[1], null);

            return;
        }

        // With two weapons, the enum values index eqpWeapons directly. The next slot is simply the
        // other one, e.g. current slot1 gives next slot0.
        WeaponSlot currentWeaponQuickSlot = DelusionStats.Instance.characterStats.weaponSlot;
        WeaponSlot nextWeaponQuickSlot = currentWeaponQuickSlot == WeaponSlot.slot0 ? WeaponSlot.slot1 : WeaponSlot.slot0;

        // The current weapon goes on the first quick button and is also handed to the player
        // weapon component when one exists.
        if (eqpWeapons[(int)currentWeaponQuickSlot] != null && eqpWeapons[(int)currentWeaponQuickSlot].isEquipped) {
            AssignEquipmentButton(
                quickWeapons[0],
                eqpWeapons[(int)currentWeaponQuickSlot]
            );

            if (DelusionPlayerWeapons.Instance != null) {
                DelusionPlayerWeapons.Instance.UpdateCurrentWeapon(eqpWeapons[(int)currentWeaponQuickSlot]);
            }
        } else {
            AssignEquipmentButton(quickWeapons[(int)currentWeaponQuickSlot], null);
        }

        // The other weapon fills the second quick button; the method returns early so that button
        // is not cleared afterwards.
        if (eqpWeapons[(int)nextWeaponQuickSlot] != null) {
            if (eqpWeapons[(int)nextWeaponQuickSlot].isEquipped) {
                AssignEquipmentButton(
                    quickWeapons[1],
                    eqpWeapons[(int)nextWeaponQuickSlot]
                );
                return;
            }
        }

        AssignEquipmentButton(quickWeapons[(int)nextWeaponQuickSlot], null);
    }

    /// <summary>
    /// For a stackable useable in slot 0 to 3, finds the first inventory entry with the same item
    /// ID and rarity and reduces its amount. The list is trimmed when the reduction reports that
    /// the stack is used up.
    /// </summary>
    public void DepleteEquippedStackableItem(int slot, int amount) {
        if (eqpUseables[slot].item.isStackable) {
            ItemInstance itemInst = new ItemInstance();
            List<ItemInstance> itemInstanceList = DelusionInventory.Instance.inventoryData.inventoryDataList;

            // Find itemInstance
            for (int i = 0; i < itemInstanceList.Count; i++) {
                if (itemInstanceList[i].item.itemID == eqpUseables[slot].item.itemID) {
                    if (itemInstanceList[i].rarity == eqpUseables[slot].rarity) {
                        itemInst = itemInstanceList[i];
                        break;
                    }
                }
            }

            if (itemInst.ReduceAmount_TrueIfDepleted(amount)) {
                DelusionInventory.Instance.inventoryData.inventoryDataList.TrimExcess();
            }
        }

        // The refresh runs whether or not the item was stackable, so the buttons pick up the new
        // amount or the removed stack.
        RefreshEquipment();
    }

    public void RefreshAmmo() {
        // Takes the ammo stack of any rarity; with no ammo in the inventory, the counter shows 0.
        ItemInstance ammoItem = DelusionInventory.Instance.GetItemFromInvAnyRarity("ammo");
        bool ammoWeaponsEquipped = DelusionPlayerWeapons.Instance.AmmoWeaponEquipped();
        int ammoAmount = 0;

        if (ammoItem != null) {
            ammoAmount = ammoItem.amount;
        }

        if (ammoWeaponsEquipped) {
            ammoSlot.SetActive(true);
            ammoText.text = ammoAmount.ToString();
        } else {
            ammoSlot.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the first quick-item button with the useable at itemQuickSlot if it is equipped.
    /// Otherwise it uses the first equipped one after that index, and failing that, the first
    /// equipped one from slot 0. The second button gets the next equipped useable after the current
    /// one, wrapping to 0. For example, with useables in 1 and 3 and index 3, the first button
    /// shows 3 and the second shows 1.
    /// </summary>
    public void RefreshQuickItems() {
        int equippedItemCount = CheckNumberOfEquippables(eqpUseables); // check how many we have

        // No items equippable
        if (equippedItemCount == 0) {
            AssignEquipmentButton(quickItems[0], null);
            AssignEquipmentButton(quickItems[1], null);
            return;
        }

        QuickSlot finalCurrentItemSlot = DelusionStats.Instance.characterStats.itemQuickSlot;
        bool itemAssigned = false;

        // Check current slot
        if (eqpUseables[(int)finalCurrentItemSlot] != null) {
            if (eqpUseables[(int)finalCurrentItemSlot].isEquipped) {
                AssignEquipmentButton(quickItems[0], eqpUseables[(int)finalCurrentItemSlot]);
                itemAssigned = true;
            }
        }

        // Search down
        if (!itemAssigned) {
            // Scans from the current index up to slot 3 only; a hit also writes the found index
            // back into itemQuickSlot.
            itemAssigned = SearchForCurrentItem((int)finalCurrentItemSlot, (int)finalCurrentItemSlot);
        }

        // Search up
        if (!itemAssigned) {
            // This is the wrap-around pass, which scans again from slot 0.
            itemAssigned = SearchForCurrentItem(0, (int)finalCurrentItemSlot);
        }

        // Only 1 item equipped
        if (equippedItemCount == 1) {
            AssignEquipmentButton(quickItems[1], null);
            return;
        }

        // 2 or more items equipped
        QuickSlot prevItemSlot = DelusionStats.Instance.characterStats.itemQuickSlot;
        int nextItemSlot = (int)prevItemSlot + 1;

        if (nextItemSlot > 3) {
            nextItemSlot = 0;
        }

        if (!SearchForNextItem(nextItemSlot, nextItemSlot)) {
            SearchForNextItem(0, nextItemSlot);
        }
    }

    /// <summary>
    /// Uses the same selection as RefreshQuickItems, applied to eqpSpells, spellQuickSlot and the
    /// quickSpells buttons.
    /// </summary>
    private void RefreshQuickSpells() {
        int equippedSpellCount = CheckNumberOfEquippables(eqpSpells); // check how many we have

        // No spells equippable
        if (equippedSpellCount == 0) {
            AssignEquipmentButton(quickSpells[0], null);
            AssignEquipmentButton(quickSpells[1], null);
            return;
        }

        QuickSlot finalCurrentSpellSlot = DelusionStats.Instance.characterStats.spellQuickSlot;
        bool spellAssigned = false;

        // Check current slot
        if (eqpSpells[(int)finalCurrentSpellSlot] != null) {
            if (eqpSpells[(int)finalCurrentSpellSlot].isEquipped) {
                AssignEquipmentButton(quickSpells[0], eqpSpells[(int)finalCurrentSpellSlot]);
                spellAssigned = true;
            }
        }

        // Search down
        if (!spellAssigned) {
            // Scans from the current spell index up to slot 3, and on a hit stores the found index
            // in spellQuickSlot.
            spellAssigned = SearchForCurrentSpell((int)finalCurrentSpellSlot, (int)finalCurrentSpellSlot);
        }

        // Search up
        if (!spellAssigned) {
            spellAssigned = SearchForCurrentSpell(0, (int)finalCurrentSpellSlot);
        }

        // Only 1 spell equipped
        if (equippedSpellCount == 1) {
            AssignEquipmentButton(quickSpells[1], null);
            return;
        }

        // 2 or more spells equipped
        QuickSlot prevSpellSlot = DelusionStats.Instance.characterStats.spellQuickSlot;
        int nextSpellSlot = (int)prevSpellSlot + 1;

        if (nextSpellSlot > 3) {
            nextSpellSlot = 0;
        }

        if (!SearchForNextSpell(nextSpellSlot, nextSpellSlot)) {
            SearchForNextSpell(0, nextSpellSlot);
        }
    }

    /// <summary>
    /// Counts entries that are both non-null and flagged equipped, so an entry whose flag has been
    /// cleared does not count.
    /// </summary>
    private int CheckNumberOfEquippables(ItemInstance[] itemArray) {
        int count = 0;

        for (int i = 0; i < itemArray.Length; i++) {
            if (itemArray[i] != null) {
                if (itemArray[i].isEquipped) {
                    count = count + 1;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the lowest-index entry that is equipped, or null if there is none.
    /// </summary>
    private ItemInstance ReturnFirstItemFound(ItemInstance[] itemArray) {
        for (int i = 0; i < itemArray.Length; i++) {
            if (itemArray[i] != null) {
                if (itemArray[i].isEquipped) {
                    return itemArray[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Scans forward from startSearchPos with no wrap; callers get the wrap by calling again from
    /// 0. On a hit, the index becomes the current item quick slot and the first button shows that
    /// useable.
    /// </summary>
    private bool SearchForCurrentItem(int startSearchPos, int slotNum) {
        // Search for equipped forwards
        for (int i = startSearchPos; i < eqpUseables.Length; i++) {
            if (eqpUseables[i] != null) {
                if (eqpUseables[i].isEquipped) {
                    DelusionStats.Instance.characterStats.itemQuickSlot = (QuickSlot)i;
                    AssignEquipmentButton(quickItems[0], eqpUseables[i]);

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Like SearchForCurrentItem but fills only the second quick-item button, leaving itemQuickSlot
    /// unchanged.
    /// </summary>
    private bool SearchForNextItem(int startSearchPos, int slotNum) {
        // Search for equipped forwards
        for (int i = startSearchPos; i < eqpUseables.Length; i++) {
            if (eqpUseables[i] != null) {
                if (eqpUseables[i].isEquipped) {
                    AssignEquipmentButton(quickItems[1], eqpUseables[i]);

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Spell form of SearchForCurrentItem; a hit updates spellQuickSlot and fills the first
    /// quick-spell button.
    /// </summary>
    private bool SearchForCurrentSpell(int startSearchPos, int slotNum) {
        // Search for equipped forwards
        for (int i = startSearchPos; i < eqpSpells.Length; i++) {
            if (eqpSpells[i] != null) {
                if (eqpSpells[i].isEquipped) {
                    DelusionStats.Instance.characterStats.spellQuickSlot = (QuickSlot)i;
                    AssignEquipmentButton(quickSpells[0], eqpSpells[i]);

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Fills only the second quick-spell button, leaving spellQuickSlot unchanged.
    /// </summary>
    private bool SearchForNextSpell(int startSearchPos, int slotNum) {
        // Search for equipped forwards
        for (int i = startSearchPos; i < eqpSpells.Length; i++) {
            if (eqpSpells[i] != null) {
                if (eqpSpells[i].isEquipped) {
                    AssignEquipmentButton(quickSpells[1], eqpSpells[i]);

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the first empty numbered slot for the item's category, judged by the arrays as of the
    /// last refresh. When all slots are full it returns the first slot, so EquipItem would displace
    /// that slot's occupant. Head and Body each have a single slot, and any other category gets
    /// None.
    /// </summary>
    public EquippedSlot ReturnEmptyEquipSlot(ItemInstance itemInst) {
        switch (itemInst.item.subItemCategory) {
            case (SubItemCategory.Weapon): {
                if (eqpWeapons[0] == null) {
                    return EquippedSlot.Weapon1;
                } else if (eqpWeapons[1] == null) {
                    return EquippedSlot.Weapon2;
                } else {
                    return EquippedSlot.Weapon1;
                }
            }
            case (SubItemCategory.Head): {
                return EquippedSlot.Head;
            }

            case (SubItemCategory.Body): {
                return EquippedSlot.Body;
            }

            case (SubItemCategory.Useable): {
                if (eqpUseables[0] == null) {
                    return EquippedSlot.Useable1;
                } else if (eqpUseables[1] == null) {
                    return EquippedSlot.Useable2;
                } else if (eqpUseables[2] == null) {
                    return EquippedSlot.Useable3;
                } else if (eqpUseables[3] == null) {
                    return EquippedSlot.Useable4;
                } else {
                    return EquippedSlot.Useable1;
                }
            }

            case (SubItemCategory.Spell): {
                if (eqpSpells[0] == null) {
                    return EquippedSlot.Spell1;
                } else if (eqpSpells[1] == null) {
                    return EquippedSlot.Spell2;
                } else if (eqpSpells[2] == null) {
                    return EquippedSlot.Spell3;
                } else if (eqpSpells[3] == null) {
                    return EquippedSlot.Spell4;
                } else {
                    return EquippedSlot.Spell1;
                }
            }

            case (SubItemCategory.Accessory): {
                if (eqpAccessories[0] == null) {
                    return EquippedSlot.Accessory1;
                } else if (eqpAccessories[1] == null) {
                    return EquippedSlot.Accessory2;
                } else {
                    return EquippedSlot.Accessory1;
                }
            }

            case (SubItemCategory.Ring): {
                if (eqpRings[0] == null) {
                    return EquippedSlot.Ring1;
                } else if (eqpRings[1] == null) {
                    return EquippedSlot.Ring2;
                } else {
                    return EquippedSlot.Ring1;
                }
            }

            default: {
                return EquippedSlot.None;
            }
        }
    }
}
