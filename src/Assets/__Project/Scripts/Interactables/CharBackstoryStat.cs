// The core stat chosen at each step of the character's backstory (youth, career, downfall).
// None = not chosen yet. NONE is the same value under the spelling DelusionBooks uses.
[System.Serializable]
public enum CharBackstoryStat     { None, Might, Guile, Wisdom, Persona, NONE = None }
