/*
 * An asset whose only data is one list of item instances, the inventory's items.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "InventoryData", menuName = "CharacterDataObjs/New InventoryData", order = 1)]
public class InventoryData : ScriptableObject
{
    //All Items
    public List<ItemInstance> inventoryDataList;
}
