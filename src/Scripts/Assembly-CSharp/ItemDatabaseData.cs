using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity does not serialize the dictionary, so it starts empty and is filled at runtime.
/// </summary>
[CreateAssetMenu(fileName = "ItemDatabaseData", menuName = "CharacterDataObjs/New ItemDatabase", order = 2)]
public class ItemDatabaseData : ScriptableObject
{
    // The Dictionary to store items using itemID as the key
    public Dictionary<string, Item> itemDatabaseDictionary = new Dictionary<string, Item>();
    public List<AlchemyCombo> alchemyMasterComboList = new List<AlchemyCombo>();
}
