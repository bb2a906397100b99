/*
 * Holds one inventory stack: its pickup, count, inventory slot, hotbar slot and hotbar sprite. The
 * constructor starts both slots at 0.
 */
using UnityEngine;

public class InventoryEntry
{
    public ItemPickup invEntry;
    public int stackSize;
    public int inventorySlot;
    public int hotBarSlot;
    public Sprite hbSprite;

    public InventoryEntry(int stackSize, ItemPickup invEntry, Sprite hbSprite)
    {
        this.invEntry = invEntry;
        this.stackSize = stackSize;
        hotBarSlot = 0;
        inventorySlot = 0;
        this.hbSprite = hbSprite;
    }
}
