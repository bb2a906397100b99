/*
 * Tracks which master region and sub region the player is in, plus the nearby map landmark, and
 * answers faction reputation and hostility queries. Callers register master regions into a list,
 * and each Update picks the highest-priority registered region. If that region differs from the
 * current one, the class fires events between a DelusionSave Save and Load and switches the music.
 * Sub regions are set directly through ChangeSubRegion. Faction amounts live in DelusionStats and
 * in save facts, and this class turns them into reputation tiers, text and notes, with
 * maxReputation setting the scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelusionRegions : MonoSingleton<DelusionRegions>
{
    [Header("Default Regions")]
    public DreadMasterRegions defaultMasterRegion = DreadMasterRegions.None;

    [Header("Current Regions")]
    public DreadMasterRegions currentMasterRegion;
    public DreadSubRegions currentSubRegion;
    public DreadSubRegions defaultSubRegion;
    /// <summary>
    /// Every master region currently registered, with no duplicates. UpdateMasterRegions reads it
    /// each frame and does nothing while it is empty.
    /// </summary>
    private List<DreadMasterRegions> currentlyActiveMasterRegions = new List<DreadMasterRegions>();
    /// <summary>
    /// Set by ResetRegions and cleared by the first region change after it. While it is set,
    /// CheckMasterRegion and ChangeSubRegion accept a region equal to the current one, so the first
    /// change after a reset always fires its events.
    /// </summary>
    private bool gameJustLoaded;
    /// <summary>
    /// Kept in step by SubRegionChange: true whenever currentSubRegion is not None.
    /// </summary>
    public bool playerInSubRegion;

    [Header("Maps")]
    public bool playerNearMapLandmark;
    public bool mapIsLandmark;
    public string currentMapLandmark;

    [Header("Factions")]
    public int maxReputation = 20;

    /// <summary>
    /// OnAnyRegionChange fires after either kind of change. JustBeforeMstrRegionChange fires before
    /// the save that comes ahead of OnMasterRegionChange.
    /// </summary>
    public event System.Action OnAnyRegionChange;
    public event System.Action JustBeforeMstrRegionChange;
    public event System.Action OnMasterRegionChange;
    public event System.Action OnSubRegionChange;

    public override void Init()
	{
		base.Init();
	}
    /// <summary>
    /// Clears the region state and sets gameJustLoaded, so the next region, even one equal to the
    /// old one, triggers a full change. playerInSubRegion, playerNearMapLandmark and mapIsLandmark
    /// are left as they were.
    /// </summary>
    public void ResetRegions()
    {
        gameJustLoaded = true;
        currentMasterRegion = DreadMasterRegions.None;
        currentSubRegion = DreadSubRegions.None;
        currentlyActiveMasterRegions.Clear();
        currentMapLandmark = "";
    }
    internal void OnTeleport()
    {
    }

    public void Update()
    {
        UpdateMasterRegions();
    }

    /// <summary>
    /// Returns false only when the region is already current and no reset is pending. After
    /// ResetRegions, a repeat of the same region still returns true.
    /// </summary>
    public bool CheckMasterRegion(DreadMasterRegions newRegion)
	{
        if ((newRegion == currentMasterRegion) && (gameJustLoaded == false))
		{
            return false;
		}

		return true;
	}

	/// <summary>
	/// Adds the region to the active list at most once. When CheckMasterRegion refuses it (same
	/// region, no pending reset), it is not added and false is returned. The switch itself happens
	/// on the next Update.
	/// </summary>
	public bool RegisterMasterRegion(DreadMasterRegions newRegion)
	{
		if (CheckMasterRegion(newRegion) == false) { return false; }

		if (currentlyActiveMasterRegions.Contains(newRegion) == false)
		{
			currentlyActiveMasterRegions.Add(newRegion);
		}

		return true;
	}
	/// <summary>
	/// Removing the last entry leaves currentMasterRegion unchanged, because UpdateMasterRegions
	/// returns early on an empty list.
	/// </summary>
	public void UnregisterMasterRegion(DreadMasterRegions newRegion)
	{
		if (currentlyActiveMasterRegions.Contains(newRegion) == true)
		{
			currentlyActiveMasterRegions.Remove(newRegion);
		}
	}

	private void UpdateMasterRegions()
	{
		if (currentlyActiveMasterRegions.Count <= 0) { return; }

		// ----------------- Find the current region -----------------  vvv
		DefineMasterRegionFromList();						
		// ----------------- Find the current region -----------------  ^^^
	}

	/// <summary>
	/// The order of these checks is the priority: the first listed region found in the active list
	/// wins and stops the search. For example, with Hallowshire and Clockwork both registered,
	/// Clockwork is chosen. A region not listed here is never chosen.
	/// </summary>
	private void DefineMasterRegionFromList()
	{
		// PRIORITY LIST SUBJECT TO CHANGE
		if (CheckMasterRegionList(DreadMasterRegions.Starting)) { return; }
		if (CheckMasterRegionList(DreadMasterRegions.Endless)) { return; }
		if (CheckMasterRegionList(DreadMasterRegions.Clockwork)) { return; }
		if (CheckMasterRegionList(DreadMasterRegions.Underlands)) { return; }
		if (CheckMasterRegionList(DreadMasterRegions.VelaShip)) { return; }
		if (CheckMasterRegionList(DreadMasterRegions.MushroomIsle)) { return; }
		if (CheckMasterRegionList(DreadMasterRegions.ObservatoryIsle)) { return; }
		if (CheckMasterRegionList(DreadMasterRegions.DemoIsle)) { return; }
		if (CheckMasterRegionList(DreadMasterRegions.Hallowshire)) { return; }
	}

	private bool CheckMasterRegionList(DreadMasterRegions regionToCheck)
	{
		if (currentlyActiveMasterRegions.Contains(regionToCheck))
		{
			ChangeMasterRegionLogic(regionToCheck);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Runs every frame for the winning region, so CheckMasterRegion is what keeps the events from
	/// repeating while the region stays the same.
	/// </summary>
	private void ChangeMasterRegionLogic(DreadMasterRegions newRegion)
	{
		if (CheckMasterRegion(newRegion) == false) { return; }

		Debug.Log("Changing master region from: " + currentMasterRegion + " to: " + newRegion);
		currentMasterRegion = newRegion;
		MasterRegionChange();
		AnyRegionChange();
	}

	/// <summary>
	/// Goes through the active list instead of setting the region directly. It only takes effect if
	/// defaultMasterRegion is one of the regions DefineMasterRegionFromList checks and no
	/// higher-priority region is registered.
	/// </summary>
	public void LeaveMasterRegion()
	{
		RegisterMasterRegion(defaultMasterRegion);
	}

	public void LeaveSubRegion()
	{
		ChangeSubRegion(defaultSubRegion);
	}
    
    /// <summary>
    /// Unlike master regions, sub regions take effect at once, with no list or priority. Returns
    /// false for a repeat of the current sub region unless a reset is pending.
    /// </summary>
    public bool ChangeSubRegion(DreadSubRegions newRegion)
    {
        if ((newRegion == currentSubRegion) && (gameJustLoaded == false))
        {
            return false;
        }

        Debug.Log("Changing sub region from: " + currentSubRegion + " to: " + newRegion);
        currentSubRegion = newRegion;
        SubRegionChange();
        AnyRegionChange();
        return true;
    }

    /// <summary>
    /// Clearing gameJustLoaded here means only the first change of either kind after ResetRegions
    /// bypasses the repeat check.
    /// </summary>
    private void AnyRegionChange()
    {
        gameJustLoaded = false;
        if (OnAnyRegionChange != null) OnAnyRegionChange();
    }

    /// <summary>
    /// OnMasterRegionChange listeners run between a DelusionSave Save and Load call, with
    /// currentMasterRegion already set to the new region. The music switches last.
    /// </summary>
    private void MasterRegionChange()
    {
        if (JustBeforeMstrRegionChange != null) JustBeforeMstrRegionChange();

        MonoSingleton<DelusionSave>.Instance.Save();

        if (OnMasterRegionChange != null) OnMasterRegionChange();
       
        MonoSingleton<DelusionSave>.Instance.Load();

        MonoSingleton<DelusionMusic>.Instance.MainRegionMusic(currentMasterRegion);
    }
    /// <summary>
    /// Follows the same Save, event, Load order as master changes. playerInSubRegion is updated
    /// first, so listeners already see the new value.
    /// </summary>
    private void SubRegionChange()
    {
        if (currentSubRegion != DreadSubRegions.None) playerInSubRegion = true;
        else playerInSubRegion = false;

        MonoSingleton<DelusionSave>.Instance.Save();

        if (OnSubRegionChange != null) OnSubRegionChange();

        MonoSingleton<DelusionSave>.Instance.Load();

        MonoSingleton<DelusionMusic>.Instance.SubRegionMusic(currentSubRegion);
    }

    /// <summary>
    /// Overwrites any landmark already held. There is no stack, so only the most recently entered
    /// name is kept.
    /// </summary>
    public void EnterMapLandmark(string landmarkName, bool isLandmark)
	{
        playerNearMapLandmark = true;
        currentMapLandmark = landmarkName;
        mapIsLandmark = isLandmark;
    }
    /// <summary>
    /// Only the landmark currently held can be exited. After entering A and then B, exiting A logs
    /// an error and leaves B and both flags in place.
    /// </summary>
    public void ExitMapLandmark(string landmarkName)
    {
        if (currentMapLandmark == landmarkName) currentMapLandmark = "";
        else { Debug.LogError("Exiting landmark but does not match current landmark."); return; }
        playerNearMapLandmark = false;
        mapIsLandmark = false;
    }


    // Faction Stuff
    public void ChangeFactionAllegiance(Factions factionToChange, int changeAmount)
    {
        MonoSingleton<DelusionStats>.Instance.ChangeFactionAllegiance(factionToChange, changeAmount);
    }

    /// <summary>
    /// The raw amount from DelusionStats is mapped to a tier by CheckReputationAmt.
    /// </summary>
    public FactionReputations CheckFactionReputation(Factions faction)
    {
        var rep = MonoSingleton<DelusionStats>.Instance.CheckFactionRepAsInt(faction);
        return CheckReputationAmt(rep);
    }

    public string GetFactionRepAsString(Factions faction)
    {
        var rep = CheckFactionReputation(faction);
        return GetReputationString(rep);
    }
    /// <summary>
    /// Resolves the faction's text key from GetFactionString through DelusionTextFiles.
    /// </summary>
    public string GetFactionNameAsString(Factions faction) => MonoSingleton<DelusionTextFiles>.Instance.GetText(GetFactionString(faction, false));

    public void SetFactionFact(Factions faction, int value)
    {
        // The fact key is "Faction" plus the enum name, so Factions.Union is stored under
        // FactionUnion. GetFactionFact builds the same key.
        string factAsString = "Faction" + faction.ToString();
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factAsString, value);
    }

    public int GetFactionFact(Factions faction)
    {
        string factAsString = "Faction" + faction.ToString();
        // The method returns whatever GetFact writes to its out parameter.
        int factInt = 0;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factAsString, out factInt);
        return factInt;
    }

    public int ClampReputation(int amount)
    {
        // With maxReputation 20, 25 becomes 20 and -30 becomes -20.
        amount = Mathf.Clamp(amount, -maxReputation, maxReputation);
        return amount;
    }

    /// <summary>
    /// With maxReputation 20, the thresholds are quarter 5, half 10 and three quarters 15. The
    /// tiers are: 15 and up Loved, 10 to 14 Friendly, 5 to 9 Accepted, -4 to 4 Neutral, -9 to -5
    /// Disliked, -14 to -10 Enemy, -15 and below Hated. Positive bounds are inclusive and negative
    /// bounds exclusive, so the tiers mirror each other around zero. With maxReputation 22, integer
    /// division gives 5, 11 and 17.
    /// </summary>
    private FactionReputations CheckReputationAmt(int amount)   // each rep is 1/4 out of 20
    {
        var currentRep = FactionReputations.Neutral;

        var quarter = maxReputation / 4;
        var minusQuarter = -quarter;

        var half = maxReputation / 2;
        var minusHalf = -half;

        var threeQuarters = maxReputation - quarter;
        var minusThreeQuarters = -threeQuarters;

        if (amount >= threeQuarters) currentRep = FactionReputations.Loved;
        else if (amount >= half) currentRep = FactionReputations.Friendly;     // reputation amount >= (10+) out of 20  // etc.
        else if (amount >= quarter) currentRep = FactionReputations.Accepted;
        else if (amount > minusQuarter) currentRep = FactionReputations.Neutral;
        else if (amount > minusHalf) currentRep = FactionReputations.Disliked;
        else if (amount > minusThreeQuarters) currentRep = FactionReputations.Enemy;
        else currentRep = FactionReputations.Hated;

        return currentRep;
    }

    private bool CheckIfReputationChanged(Factions faction, int oldAmount, int newAmount)   // each rep is 1/4 out of 20
    {
        var oldRep = CheckReputationAmt(oldAmount);
        var newRep = CheckReputationAmt(newAmount);

        // A note appears only when the tier changes. Going from 9 to 10 crosses from Accepted to
        // Friendly and shows a note, while going from 6 to 9 stays Accepted and shows nothing.
        if (oldRep == newRep) return false;

        var newFactionRep = MonoSingleton<DelusionTextFiles>.Instance.GetText(GetFactionString(faction, false));
        var contractText = " " + MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_FACTION_CHANGE1") + " ";
        var repText = GetReputationString(newRep);
        
        // The note text is the faction name, the NOTE_FACTION_CHANGE1 text and the new tier name,
        // separated by single spaces.
        var newText = newFactionRep + contractText + repText;

        // The sprite key from GetFactionString picks the note icon from DelusionItemDatabase.
        var noteImage = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(GetFactionString(faction, true));
        MonoSingleton<DelusionNote>.Instance.StartNewNote(noteImage, newText, true);

        return true;
    }

    /// <summary>
    /// Expects the amounts from before and after the change. The fact is written with newAmount
    /// whether or not the tier moved.
    /// </summary>
    public void OnFactionChanged(Factions faction, int oldAmount, int newAmount)
    {
        CheckIfReputationChanged(faction, oldAmount, newAmount);

        SetFactionFact(faction, newAmount);

        MonoSingleton<DelusionNote>.Instance.ConsoleLine(faction.ToString() + " has changed rep to: " + newAmount);
    }

    /// <summary>
    /// Returns a sprite key when isSprite is true, otherwise a text key. Factions not in the
    /// switch, such as Player, fall back to FactionCup and FACTION_NAME_GOBLINS. Emberian and
    /// DeathGod set only a text key, so their sprite key stays FactionCup. Several factions share a
    /// sprite: EndlessRoyal, EndlessCadaver and Undead all use FactionEndless.
    /// </summary>
    public string GetFactionString(Factions faction, bool isSprite)    // This is dump
    {
        string factString = "FactionCup";
        string textString = "FACTION_NAME_GOBLINS";
        switch (faction)
        {
            case Factions.Union:
                factString = "FactionUnion";
                textString = "FACTION_NAME_UNION";
                break;
            case Factions.Outlaw:
                factString = "FactionHallow";
                textString = "FACTION_NAME_OUTLAW";
                break;
            case Factions.Wikkan:
                factString = "FactionCult";
                textString = "FACTION_NAME_WIKKAN";
                break;
            case Factions.DarkStar:
                factString = "FactionDarkStar";
                textString = "FACTION_NAME_DARKSTAR";
                break;
            case Factions.EndlessRoyal:
                factString = "FactionEndless";
                textString = "FACTION_NAME_ENDLESS1";
                break;
            case Factions.EndlessCadaver:
                factString = "FactionEndless";
                textString = "FACTION_NAME_ENDLESS2";
                break;
            case Factions.ClockworkLoyal:
                factString = "FactionClockwork";
                textString = "FACTION_NAME_CWK1";
                break;
            case Factions.ClockworkRebel:
                factString = "FactionClockwork";
                textString = "FACTION_NAME_CWK2";
                break;
            case Factions.Emberian:
                textString = "FACTION_NAME_EMBERIAN";
                break;
            case Factions.DeathGod:
                textString = "FACTION_NAME_DEATHGOD";
                break;
            case Factions.Goblin:
                factString = "FactionMushroom";
                textString = "FACTION_NAME_GOBLINS";
                break;
            case Factions.Undead:
                factString = "FactionEndless";
                textString = "FACTION_NAME_UNDEAD";
                break;
            case Factions.Machine:
                factString = "FactionClockwork";
                textString = "FACTION_NAME_MACHINES";
                break;
            default:
                break;
        }

        if (isSprite) return factString;
        else return textString;
    }

    /// <summary>
    /// Maps a tier to its text key and then resolves that key through DelusionTextFiles, so the
    /// result is display text, not a key. Unlisted values use the Neutral key.
    /// </summary>
    public string GetReputationString(FactionReputations rep)
    {
        string repString = "FACTON_NEUTRAL";
        switch (rep)
        {
            case FactionReputations.Neutral:
                repString = "FACTON_NEUTRAL";
                break;
            case FactionReputations.Hated:
                repString = "FACTION_HATED";
                break;
            case FactionReputations.Enemy:
                repString = "FACTION_ENEMY";
                break;
            case FactionReputations.Disliked:
                repString = "FACTON_DISLIKED";
                break;
            case FactionReputations.Accepted:
                repString = "FACTON_ACCEPTED";
                break;
            case FactionReputations.Friendly:
                repString = "FACTON_FRIENDLY";
                break;
            case FactionReputations.Loved:
                repString = "FACTON_LOVED";
                break;
            default:
                break;
        }

        repString = MonoSingleton<DelusionTextFiles>.Instance.GetText(repString);

        return repString;
    }


    /// <summary>
    /// Checks in order of precedence. A disguise makes the faction peaceful even at Hated, then
    /// Friendly or Loved reputation makes it peaceful, then Enemy or Hated makes it hostile. Only
    /// Neutral, Accepted or Disliked fall through to the default table. For example, Goblin with
    /// the goblinMask buff is not hostile, and Undead at Disliked uses its default and is hostile.
    /// </summary>
    public bool CheckHostileToPlayer(Factions faction)
    {
        if (PlayerIsDisguisedAsFaction(faction)) 
            return false;

        if (CheckPlayerIsFriend(faction))
            return false;

        if (CheckPlayerIsEnemy(faction))
            return true;

        return isHostileToPlayerByDefault(faction);        
    }

    public bool CheckPlayerIsEnemy(Factions faction)
    {
        FactionReputations rep = CheckFactionReputation(faction);

        if (rep == FactionReputations.Hated || rep == FactionReputations.Enemy)
            return true;

        return false;
    }
    public bool CheckPlayerIsFriend(Factions faction)
    {
        FactionReputations rep = CheckFactionReputation(faction);

        if (rep == FactionReputations.Friendly || rep == FactionReputations.Loved)
            return true;

        return false;
    }

    /// <summary>
    /// Player, Union, EndlessRoyal and ClockworkLoyal start peaceful. Every other faction is
    /// hostile unless reputation or a disguise overrides it in CheckHostileToPlayer.
    /// </summary>
    public bool isHostileToPlayerByDefault(Factions faction)
    {
        bool isHostileToPlayerByDefault = true;

        switch (faction)
        {
            case Factions.Player:
                isHostileToPlayerByDefault = false;
                break;
            case Factions.Union:
                isHostileToPlayerByDefault = false;
                break;
            case Factions.EndlessRoyal:
                isHostileToPlayerByDefault = false;
                break;
            case Factions.ClockworkLoyal:
                isHostileToPlayerByDefault = false;
                break;
            default:
                break;
        }

        return isHostileToPlayerByDefault;

    }

    /// <summary>
    /// Only Wikkan, Goblin and Undead have a disguise, each tied to one item buff checked through
    /// DelusionBuffs. All other factions return false.
    /// </summary>
    public bool PlayerIsDisguisedAsFaction(Factions faction)
    {
        bool isDisguised = false;

        switch (faction)
        {
            case Factions.Wikkan:
                return ItemBuffCheck("cultistHood");
            case Factions.Goblin:
                return ItemBuffCheck("goblinMask");
            case Factions.Undead:
                return ItemBuffCheck("crusadeHelm");
            default:
                break;
        }

        return isDisguised;
    }

    private bool ItemBuffCheck(string itemToCheck)
    {
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs(itemToCheck))
            return true;

        return false;
    }
}
