// Whether an upgrade to a rarity is offered: NotPossible (not offered), Possible, or offered but not enough materials.
[System.Serializable]
public enum CraftPossible         { NotPossible, Possible, NotEnoughMats }
