// The languages of the text files, in the order of their columns (column j is language j - 1).
[System.Serializable]
public enum DelusionLanguage      { English, Voidspeak }
