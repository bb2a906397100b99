// How an equipment item is upgraded: crafted with ore (weapons, armour clothing) or woven with thread (clothing).
[System.Serializable]
public enum CraftType             { None, Craft, Weave, CraftArmour }
