// The academy portals. The names are the dialogue's portal strings (NPCBase.AcademyPortal / CheckPortal)
// and the facts' prefixes ("<name>_IsActive").
[System.Serializable]
public enum AcademyPortalType     { AcademyPortal, EndlessPortal, ClockworkPortal, HallowPortal, StartAreaPortal, ShroomIslePortal }
