// The player's progress through the story, in story order: the world state only ever moves forward.
// NewGame is the same state as NotStarted: a fresh character (CharacterStats.ResetStats) has not started the world yet.
[System.Serializable]
public enum CharWorldState        { NotStarted, NewGame = NotStarted, InqCell, Tutorial, Coll, CharQuests }
