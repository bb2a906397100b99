using UnityEngine;

//Legacy
//Only used in the NPC Inventory, needs to change before this can be deleted.
//NEW BELOW -> Item.cs
[System.Serializable]
[CreateAssetMenu(fileName = "NewItem", menuName = "ItemSOs/New Item", order = 1)]
public class ItemSO : ScriptableObject
{
    //Item Type
    public ItemCategory itemCategory;
    public SubItemCategory subItemCategory;

    //Stats
    public string itemName = "New Item";
    public string itemDescriptionBase = "";
    public bool isStackable;
    public bool isSellable = true;
    /// <summary>
    /// One value per field here, unlike Item's six per-rarity arrays.
    /// </summary>
    public int sellValue;
    public int spawnChance;
    public int damage;
    public int armour;
}
