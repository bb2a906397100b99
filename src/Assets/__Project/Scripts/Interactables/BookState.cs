// How a book is shown: one or two pages, with or without an image, or a quest note.
[System.Serializable]
public enum BookState             { SingleText, SingleImage, DoubleText, DoubleImage, QuestNote }
