/*
 * Makes a usable object that either gives the player one item or takes a matching item from the
 * inventory, and it works once per save. Both paths end in NullifyItem, which marks saveData
 * active, switches the listed objects on and off and clears the tag. RestoreState replays
 * NullifyItem for a used state loaded from a save, so the scene matches it. Once saveData is
 * active, PlayerUse does nothing.
 */
using UnityEngine;

public class ItemObjectTrigger : UsableBase, ISaveable {
    public enum ItemPickupType { GiveToPlayer, RemoveFromPlayer}

    [Header("Trigger Type")]
    public ItemPickupType itemPickupType;

    [Header("Variables")]
    public AudioSource itemPickupSound;
    public ItemInstance itemInstance;
    public bool mustMatchRarity;
    public GameObject[] objsToActivate;
    public GameObject[] objsToDeactivate;

    [HideInInspector]
    public SaveData saveData = new SaveData();

    [Header("Popup Type")]
    public ItemPopupMode itemPopupMode = ItemPopupMode.PopupIfNew;
    public bool destroyItemOnUse = true;

    private bool isAdding;

    public override void OnStart() {
        base.OnStart();
    }

    public override void PlayerUse() {
        base.PlayerUse();

        if (saveData.IsActive()) {
            return;
        }

        if (itemPickupType == ItemPickupType.GiveToPlayer) {
            GiveToPlayer();
        }
        else {
            RemoveFromPlayer();
        }
    }

    public override void ActivateObject() {
        base.ActivateObject();
    }

    /// <summary>
    /// ActivateObject runs whether or not StoreItem managed to store the item.
    /// </summary>
    private void GiveToPlayer() {

        StoreItem();
        ActivateObject();
    }

    private void RemoveFromPlayer() {
        //check player inventory
        //if they have the item activate thing
        //destroy item in player inventory
        ItemInstance item;

        // With mustMatchRarity, the inventory item needs the same ID and the same rarity as
        // itemInstance; without it, any rarity of that ID counts.
        if (mustMatchRarity) {
            item = MonoSingleton<DelusionInventory>.Instance.GetItemFromInventory(itemInstance.itemInstanceID, itemInstance.rarity);
        }
        else {
            item = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity(itemInstance.itemInstanceID);
        }

        // If the player lacks the item, the trigger stays unused and nothing is activated, so a
        // later use can try again.
        if (item == null) {
            Debug.Log("PLAYER DOES NOT HAVE ITEM.");
            return;
        }
        Debug.Log("unlocked with item: " + item.ReturnItemName());

        // When destroyItemOnUse is false, the item stays in the inventory but the trigger is still
        // marked as used.
        if (destroyItemOnUse) {
            MonoSingleton<DelusionInventory>.Instance.RemoveItem(item);
        }

        NullifyItem();
        ActivateObject();
    }

    private void StoreItem() {
        if (isAdding) {
            return;
        }

        isAdding = true;

        // Only a successful store marks the trigger as used and plays the sound; if the store
        // fails, the trigger can be used again.
        if (MonoSingleton<DelusionInventory>.Instance.StoreItem(itemInstance, itemPopupMode)) {

            NullifyItem();
            itemPickupSound.Play();
        }

        isAdding = false;
    }

    private void NullifyItem() {
        saveData.ToggleActivate(true);
        if (objsToActivate != null) {
            foreach (GameObject obj in objsToActivate) {
                obj.SetActive(true);
            }
        }
        if (objsToDeactivate != null) {
            foreach (GameObject obj in objsToDeactivate) {
                obj.SetActive(false);
            }
        }

        tag = "Untagged";
    }


    object ISaveable.CaptureState() {
        if (!saveData.CheckDefaultChanged()) {
            // The skip message is logged only when the manager's debugMode is on.
            if (MonoSingleton<DelusionManager>.Instance.debugMode) {
                Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            }

            return null;
        }

        return saveData;
    }

    void ISaveable.RestoreState(object state) {
        if (state is SaveData) {
            saveData = (SaveData)state;
        }
        if (saveData.IsActive()) {
            NullifyItem();
        }
    }
}
