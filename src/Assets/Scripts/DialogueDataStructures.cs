/// <summary>
/// Enums naming dialogue actions, transition triggers, whether a missing fact hides or reveals, and
/// fact value comparisons.
/// </summary>
public enum EDialogueActionType { None, SetFact, CallOnPlayer, CallOnSpeaker, EndDialogue }
public enum EDialogueTransitionType { Input, Time, Branch }

public enum EIfFactIsNull { Hides, Reveals }
public enum EFactValueCondition { Equal, More, Less }
