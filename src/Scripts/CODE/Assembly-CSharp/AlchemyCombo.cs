/*
 * Holds either an alchemy recipe or a pair of chosen ingredients. Each has two item IDs with
 * rarities and an optional any-rarity flag per ingredient, and a recipe also names the resulting
 * item ID and rarity.
 */
using System;

[Serializable]
public class AlchemyCombo
{
    public string itemID_End;
    public ItemRarity itemRarity_End;
    public string itemID_A;
    public ItemRarity itemRarity_A;
    public bool itemA_AcceptsAnyRarity;
    public string itemID_B;
    public ItemRarity itemRarity_B;
    public bool itemB_AcceptsAnyRarity;

    public AlchemyCombo(string id_end, ItemRarity rarity_end, string id_A, ItemRarity rarity_A, bool a_AnyRarity, string id_B, ItemRarity rarity_B, bool b_AnyRarity)
    {
        this.itemID_End = id_end;
        this.itemRarity_End = rarity_end;
        this.itemID_A = id_A;
        this.itemRarity_A = rarity_A;
        this.itemA_AcceptsAnyRarity = a_AnyRarity;
        this.itemID_B = id_B;
        this.itemRarity_B = rarity_B;
        this.itemB_AcceptsAnyRarity = b_AnyRarity;
    }

    /// <summary>
    /// Builds only the ingredient pair. The result ID stays null and both any-rarity flags stay
    /// false, so as a list entry it matches only the exact rarities given.
    /// </summary>
    public AlchemyCombo(string id_A, ItemRarity rarity_A, string id_B, ItemRarity rarity_B)
    {
        this.itemID_A = id_A;
        this.itemRarity_A = rarity_A;
        this.itemID_B = id_B;
        this.itemRarity_B = rarity_B;
    }
}
