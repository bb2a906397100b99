/*
 * Data holder pairing a material item ID with its rarity and required amount.
 */
using UnityEngine;
public class ItemUpgradeMats
    {
        public string itemID;
        public ItemRarity rarity;
        public int amount;

        public ItemUpgradeMats(string id, ItemRarity rare, int amt)
        {
            itemID = id;
            rarity = rare;
            amount = amt;
        }
    }
