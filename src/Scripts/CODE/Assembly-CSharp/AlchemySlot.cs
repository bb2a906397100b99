// The slots of the alchemy table: two ingredients and the result.
[System.Serializable]
public enum AlchemySlot           { ItemA, ItemB, EndItem }
