// The kind of combatant: minions of the same kind are allies, and kills are counted per kind ("<type>Killed").
[System.Serializable]
public enum CombatantTypes        { None }
