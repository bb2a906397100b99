/*
 * A ScriptableObject asset holding the player's persistent character data: backstory picks, world
 * state, progress lists, current health, mana and stamina, currencies, core and derived stats, and
 * slot data. ResetStats returns it to new-game values. It rebuilds each Stat and StatCore, sets
 * current status from the new maxima, and gathers the derived stats into allStatsList. ClearBuffs
 * moves active buffs into the reload list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "CharacterStats", menuName = "CharacterDataObjs/New CharacterStats", order = 3)]
public class CharacterStats : ScriptableObject
{
    public CharBackstoryStat charStoryYouth;
    public CharBackstoryStat charStoryCareer;
    public CharBackstoryStat charStoryDownfall;

    [Header("World State")]
    public CharWorldState charWorldState;

    [Header("Days Played")]
    public int daysPlayed;

    [Header("Alchemy Combos")]
    public List<AlchemyCombo> alchemyIngredientComboList;

    [Header("Important Lists")]
    public List<string> booksReadList;
    public List<string> mapMarkersList;
    public List<string> factionList;
    public string lastSavePoint;

    [Header("Player Status")]
    // Current player status
    public float currentHealth;
    public float currentMana;
    public float currentStamina;
    public float staminaThreshold;
    public List<Buff> allBuffs;
    public List<Buff> buffsToReload;
    public List<string> simpleBuffs;

    [Header("Core Stats")]
    // Core Stats
    public int coin;
    public int picks;
    public int maxPicks;
    public int glimmers;
    public int delusions;

    //Journal
    public int totalDelusions;
    public int totalGlimmersGained;
    
    public StatCore might;
    public StatCore guile;
    public StatCore wisdom;
    public StatCore persona;

    public Stat armour;
    public Stat weapon1Damage;
    public Stat weapon2Damage;

    public QuickSlot itemQuickSlot;
    public QuickSlot spellQuickSlot;
    public WeaponSlot weaponSlot;

    [Header("Stats")]
    // Stats
    public Stat maxHealth;
    public Stat maxMana;
    public Stat maxStamina;
    public Stat regen;

    [Header("Active Stats")]
    public Stat damage;
    public Stat lockpick;
    public Stat charm;
    public Stat lore;

    [Header("Passive Stats")]
    public Stat defence;
    public Stat agility;
    public Stat casting;
    public Stat barter;
    /// <summary>
    /// Filled by ResetStats with all fifteen Stat fields: armour and both weapon damages, the three
    /// maxima, then the remaining stats.
    /// </summary>
    public List<Stat> allStatsList;

    [Header("Other Checks")]
    public bool playerHasInvJournal;
    public int timesDied;
    
    public void ClearBuffs()
    {
        // Appends rather than replaces, so buffs already waiting in buffsToReload stay, and a
        // second call with no new active buffs adds nothing.
        buffsToReload.AddRange(allBuffs);
        allBuffs.Clear();
    }

    public void ResetStats()
    {
        Debug.LogWarning("Resetting Stats");
        // Backstory choices go back to None and the world state to NewGame, the values a fresh
        // character starts from.
        charStoryYouth = CharBackstoryStat.None;
        charStoryCareer = CharBackstoryStat.None;
        charStoryDownfall = CharBackstoryStat.None;

        charWorldState = CharWorldState.NewGame;

        daysPlayed = 0;

        // Clear is called on the existing lists, so each list field must be non-null here;
        // ResetStats does not create them.
        alchemyIngredientComboList.Clear();
        allBuffs.Clear();
        buffsToReload.Clear();
        simpleBuffs.Clear();

        booksReadList.Clear();
        mapMarkersList.Clear();
        factionList.Clear();
        lastSavePoint = "";

        //PlayerStats
        coin = 0;
        glimmers = 0; //Legacy
        delusions = 0; //Upgrade currency
        picks = 0; //Pickaxe stock
       
        //Journal
        totalDelusions = 0;
        totalGlimmersGained = 0;

        playerHasInvJournal = false;
        
        timesDied = 0;

        // Core Stats
        might = new StatCore(1);
        guile = new StatCore(1);
        wisdom = new StatCore(1);
        persona = new StatCore(1);

        armour = new Stat(0,Stat.ParentCoreStat.Strength, 0);
        weapon1Damage = new Stat(0, Stat.ParentCoreStat.Strength, 0);
        weapon2Damage = new Stat(0, Stat.ParentCoreStat.Strength, 0);

        // Stats
        maxHealth = new Stat(90, Stat.ParentCoreStat.Strength, 11);
        maxMana = new Stat(90, Stat.ParentCoreStat.Wisdom, 11);
        maxStamina = new Stat(90, Stat.ParentCoreStat.Guile, 11);
        regen = new Stat(0, Stat.ParentCoreStat.Persona, 5);

        agility = new Stat(0, Stat.ParentCoreStat.Guile, 5);
        casting = new Stat(0, Stat.ParentCoreStat.Wisdom, 5);
        barter = new Stat(0, Stat.ParentCoreStat.Persona, 5);

        defence = new Stat(0, Stat.ParentCoreStat.Strength, 5);
        damage = new Stat(0, Stat.ParentCoreStat.Strength, 5);
        lockpick = new Stat(0, Stat.ParentCoreStat.Guile, 5);
        charm = new Stat(0, Stat.ParentCoreStat.Persona, 5);
        lore = new Stat(0, Stat.ParentCoreStat.Wisdom, 5);

        // Player status
        currentHealth = maxHealth.GetValue();
        currentMana = maxMana.GetValue();
        currentStamina = maxStamina.GetValue();
        staminaThreshold = maxStamina.GetValue();

        // A new list replaces the old one rather than clearing it, so it references the Stat
        // fields just created above.
        allStatsList = new List<Stat>
        {
            armour,
            weapon1Damage,
            weapon2Damage,
            maxHealth,
            maxMana,
            maxStamina,
            agility,
            regen,
            casting,
            damage,
            defence,
            lockpick,
            charm,
            lore,
            barter
        };
    }
}
