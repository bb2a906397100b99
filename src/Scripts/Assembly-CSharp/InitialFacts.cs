/*
 * An asset holding two lists of named facts, one with bool values and one with int values; both
 * start empty and nothing here checks for duplicate keys.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BoolFact
{
    public string Key;
    public bool Value;
}

[System.Serializable]
public class IntFact
{
    public string Key;
    public int Value;
}

[System.Serializable]
[CreateAssetMenu(fileName = "InitialFactsDB", menuName = "ScriptableObjects/InitialFacts", order = 1)]
public class InitialFacts : ScriptableObject
{
    public List<BoolFact> BoolFacts = new List<BoolFact>();
    public List<IntFact> IntFacts = new List<IntFact>();
}
