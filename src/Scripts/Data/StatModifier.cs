/*
 * Holds one flat stat adjustment with its category and an owning object, which Stat uses to filter
 * and remove modifiers.
 */
using UnityEngine;

[System.Serializable]
public class StatModifier
{
	public enum StatModType
	{
		CharacterCreation,
		Equipment,
		Drunk
	}

	public int modValue;
	public object source;
	public StatModType modType;

	public StatModifier(int modValue, StatModType modType, object source)
	{
		this.modValue = modValue;
		this.modType = modType;
		this.source = source;
	}
}
