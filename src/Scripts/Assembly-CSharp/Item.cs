using UnityEngine;

//Delusions, Base scripts
[System.Serializable]
public class Item
{
    #region Item Stats

    //General Stats
    public string itemID = "Null_Item"; //First letter must be Upper case! make sure this corresponds to the blueprint ID.
    public ItemCategory itemCategory; //Item, weapon, armour, Accessory, Ring, Useable, magic, ingredient, Quest
    public SubItemCategory subItemCategory; //Weapon, head, body, ring, accessory, arrow, lantern, restoration, fortify, aoe/restore, bomb, damage, disintegrate, forced reaction, buff, summon, recall
    public SellCategory sellCategory; //Magic, Weapon, Clothing, Scroll, Potion, Id, Food, Other, Ingredient
    public bool isStackable;
    public bool isSellable = true;
    public bool hasRarity = true;
    public bool usableEquip; //Allows any single-slot item to be used in 2 slots (eg. rings)
    public bool isAlchemyIngredient;
    public float castTime;

    /// <summary>
    /// Names and descriptions need to be handled per rarity. Disabled if this is a singular item.
    ///  Non Rare is considered "Regedis" as the Blueprint name in all cases.
    /// </summary>
    public string[] itemNames = new string[6];
    /// <summary>
    /// Each of these arrays has six entries, one per rarity. Entries at the same index across
    /// names, sprites, descriptions, buy and stat values belong together.
    /// </summary>
    public string[] spriteIDs = new string[6];
    public string[] itemDescriptions = new string[6];

    //Additional Values
    public int[] buyValues = new int[6];
    public int[] statValues = new int[6];
    #endregion
}
