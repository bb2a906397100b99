/*
 * Manages the player's timed and permanent buffs held in DelusionStats.characterStats.allBuffs.
 * AddBuff sends each buff to its matching stat and to any special ability effect, Update counts
 * timers down and removes expired buffs, and a row of cooldown icon slots is refreshed from the
 * list every frame. Abilities such as regen, poison, fatigue, reveal truth and drunkenness are
 * switched on or off through CalculateAbilities, which AddBuff and RemoveBuff call with isActive
 * true or false. A once-per-second timer lowers the drunk level as its countdown falls. Equipped
 * items are tracked apart from this, as string IDs in simpleBuffs, and any scene switch except to
 * the menu clears all buffs and re-adds those queued in buffsToReload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scene-wide singleton reached through MonoSingleton&lt;DelusionBuffs&gt;.Instance; every method
/// reads and writes the buff and stat state that lives on the DelusionStats singleton, not on this
/// object.
/// </summary>
public class DelusionBuffs : MonoSingleton<DelusionBuffs>
{
    [Header("Assignments")]
    public GameObject[] cooldownPrefabs = new GameObject[10];
    public GameObject cooldownParent;
    public GameObject cooldownParent_Alt;

    [Header("Ability Assignments")]
    public Material normalSkybox;
    /// <summary>
    /// Skybox shown while the RevealTruth ability is active.
    /// </summary>
    public Material lightSkybox;

    [Header("Buff List")]
    public Dictionary<string, GameObject> cooldownPrefabDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Helper used by DelayedAddDrunk to apply a drunk buff.
    /// </summary>
    public BuffsDatabase buffData = new BuffsDatabase();

    /// <summary>
    /// Holds the match from the most recent CheckIfBuffPresent call, or null if nothing matched, so
    /// callers can read the buff after a true result.
    /// </summary>
    public Buff checkBuffResult;

    /////////////////////////////////////////////////////
    public override void Init()
    {
        // Runs the base singleton setup first; the listener and the repeating check below depend
        // on this component being initialised.
        base.Init();

        if (MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch != null)
        {
            // Ties buff resets to scene changes; without the event, buffs carry over between
            // scenes and the error below is logged instead.
            MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch.AddListener(RestartStates);
        }
        else { Debug.LogError("PlayerActions cannot find the SceneControl OnSceneSwitch Unity Event."); }

        // Starts PeriodicCheckBuffs after one second and then runs it once a second, which is the
        // rate at which drunkenness steps down.
        InvokeRepeating(nameof(PeriodicCheckBuffs), 1f, 1f);
    }

    public void RestartStates(string sceneName)
    {
        // Every scene except "DelusionMenu" triggers a full reset, so going to the menu keeps the
        // current buffs.
        if (sceneName != "DelusionMenu") { ResetAllBuffs(); }
    }

    /// <summary>
    /// Scans the whole list without stopping early, so when several buffs share a name the last one
    /// in list order ends up in checkBuffResult. Returns false and leaves checkBuffResult null for
    /// an empty list or no match.
    /// </summary>
    public bool CheckIfBuffPresent(string buffNameToCheck)
    {
        bool buffResult = false;
        checkBuffResult = null;

        foreach (var buff in MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs)
        {
            if (buff.buffName == buffNameToCheck)
            {
                buffResult = true;
                checkBuffResult = buff;
            }
        }
        return buffResult;
    }

    /// <summary>
    /// Same scan as CheckIfBuffPresent but without touching the shared field; the last buff with
    /// the name wins, and null means none was found.
    /// </summary>
    public Buff GetBuff(string buffName)
    {
        Buff buff = null;
        foreach (var b in MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs)
        {
            if (b.buffName == buffName)
            {
                buff = b;
            }
        }
        return buff;
    }

    /// <summary>
    /// Order matters: the buff list and the per-stat buffs are cleared first, and only then are the
    /// queued buffs re-added, so the reloaded ones are not wiped by the clear. Re-adding goes
    /// through AddBuff, so their ability effects and stat links are applied again.
    /// </summary>
    private void ResetAllBuffs()
    {
        if (MonoSingleton<DelusionStats>.Instance != null)
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.ClearBuffs();
        }

        Debug.Log("removingBuffs");

        for (int i = 0; i < MonoSingleton<DelusionStats>.Instance.characterStats.allStatsList.Count; i++)
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.allStatsList[i].RemoveAllBuffs();
        }

        Debug.Log("AddingBuffs");

        for (int i = 0; i < MonoSingleton<DelusionStats>.Instance.characterStats.buffsToReload.Count; i++)
        {
            AddBuff(MonoSingleton<DelusionStats>.Instance.characterStats.buffsToReload[i]);
        }

        // Emptied after use so the same buffs are not re-added on the next scene switch.
        MonoSingleton<DelusionStats>.Instance.characterStats.buffsToReload.Clear();
    }

    void Update()
    {
        if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count > 0)
        {
            // Walks backwards because RemoveBuff removes from this same list; going forwards would
            // skip the element after each removed one.
            for (int i = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count - 1; i >= 0; i--)
            {
                // Buffs with infiniteTimer never count down and stay until removed by name, by
                // dispel or by RemoveAllInfiniteBuffs.
                if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].infiniteTimer != true)
                {

                    // Countdown is in seconds of game time; a buff with 2.5 left is gone about 2.5
                    // seconds later, on the first frame where it reaches zero or below.
                    MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffCountdown -= Time.deltaTime;

                    if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffCountdown <= 0)
                    {
                        RemoveBuff(MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i]);
                    }
                }
            }
        }

        UpdateCooldownIcons();
    }

    /// <summary>
    /// Shows at most one slot per buff, in list order, capped at the number of slots. Example with
    /// 10 slots: 3 buffs fill slots 0 to 2 and hide 3 to 9; 12 buffs fill all 10 and the last two
    /// buffs get no icon. Infinite buffs get a slot as well.
    /// </summary>
    private void UpdateCooldownIcons()
    {
        // With no buffs at all, every slot is hidden and the rest of the work is skipped.
        if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count < 1)
        {
            foreach (GameObject item in cooldownPrefabs)
            {
                item.SetActive(false);
            }
            return;
        }

        // Takes the smaller of the buff count and the slot count, so the indexing below stays
        // inside both the buff list and the slot array.
        int arrayLimit = 0;

        if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count > cooldownPrefabs.Length)
        {
            arrayLimit = cooldownPrefabs.Length;
        }
        else
        {
            arrayLimit = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count;
        }

        int cooldownIte = 0;

        for (int i = 0; i < arrayLimit; i++)
        {
            cooldownPrefabs[i].SetActive(true);
            // The slider runs from 0 up to the buff's full duration, so its value shrinks as the
            // countdown falls.
            cooldownPrefabs[i].transform.Find("Slider").transform.GetComponent<Slider>().maxValue = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffMaxCountdown;
            cooldownPrefabs[i].transform.Find("Slider").transform.GetComponent<Slider>().value = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffCountdown;
            // The icon sprite is fetched from the item database using the buff's sprite ID on
            // every frame.
            cooldownPrefabs[i].transform.Find("CooldownImage").transform.GetComponent<Image>().sprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffSpriteID);
            cooldownIte += 1;
        }

        // cooldownIte equals arrayLimit here, so this hides every slot left over after the filled
        // ones.
        for (int i = cooldownIte; i < cooldownPrefabs.Length; i++)
        {
            cooldownPrefabs[i].SetActive(false);
        }
    }

    /// <summary>
    /// Runs once a second from InvokeRepeating; only buffs named exactly "Drunk" are handled, and
    /// each one found gets its own level check.
    /// </summary>
    void PeriodicCheckBuffs()
    {
        if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count > 0)
        {
            for (int i = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count - 1; i >= 0; i--)
            {
                if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffName == "Drunk")
                {
                    PeriodicCheckDrunk(MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i]);
                }
            }
        }
    }

    public bool CreateBuff()
    {
        bool buffIsValid = false;


        return buffIsValid;
    }

    /// <summary>
    /// Returns true when the buff was added, when an older timed buff of the same name was swapped
    /// for it, or when an infinite one of that name already exists; in that last case nothing is
    /// added. Stackable buffs skip the duplicate check and are always appended.
    /// </summary>
    public bool AddBuff(Buff buffToAdd)
    {
        if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count > 0 && buffToAdd.canStack == false)
        {
            foreach (var buff in MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs)
            {
                // Matches on the same instance or on the same name, so a fresh buff with a reused
                // name counts as a duplicate.
                if (buff == buffToAdd || buff.buffName == buffToAdd.buffName)
                {
                    if (buff.infiniteTimer == false)
                    {
                        // The old copy is removed, which undoes its stat and ability effects,
                        // before the new one is added through a recursive call that no longer
                        // finds the name.
                        RemoveBuff(buff);

                        AddBuff(buffToAdd);

                        Debug.Log("Replaced old buff with new buff.");
                    }
                    else
                    {
                        Debug.Log("Infinite version of buff already exists.");
                    }

                    // Returning here, straight after RemoveBuff changed the list, keeps the
                    // foreach from moving on over a modified list. The recursive call's own result
                    // is not passed back.
                    return true;
                }
            }
        }

        bool addedSuccessfully = false;

        // Check for exceptional cases - Special Abilities that are exceptional, revert back upon return to normal, don't stack, and turn off.
        addedSuccessfully = CalculateAbilities(buffToAdd.abilityBuff, true, buffToAdd.buffValue);

        // Check to see if the buff is for special stats or skills....
        switch (buffToAdd.statType)
        {
            case SkillType.None:
                addedSuccessfully = true; // We don't want to cause any problems for weird cases.
                break;
            case SkillType.Health:
                // Each case hands the buff to the stat it targets, where its value is applied
                // alongside that stat's other buffs.
                MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
            case SkillType.Agility:
                MonoSingleton<DelusionStats>.Instance.characterStats.agility.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
            case SkillType.Regen:
                MonoSingleton<DelusionStats>.Instance.characterStats.regen.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
            case SkillType.Casting:
                MonoSingleton<DelusionStats>.Instance.characterStats.casting.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
            case SkillType.Damage:
                MonoSingleton<DelusionStats>.Instance.characterStats.damage.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
            case SkillType.Lockpick:
                MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
            case SkillType.Charm:
                MonoSingleton<DelusionStats>.Instance.characterStats.charm.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
            case SkillType.Lore:
                MonoSingleton<DelusionStats>.Instance.characterStats.lore.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
            case SkillType.Defence:
                MonoSingleton<DelusionStats>.Instance.characterStats.defence.AddBuff(buffToAdd);
                addedSuccessfully = true;
                break;
        }

        if (addedSuccessfully == true)
        {
            // A buff only goes into allBuffs on success, and that list is what Update counts down
            // and the cooldown icons show.
            MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Add(buffToAdd);
            MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.TrimExcess();
        }
        else
        {
            // Reached only when the buff has no ability result and a stat type that none of the
            // cases above handle.
            Debug.LogError("Couldn't add " + buffToAdd + " to Buffs - incorrect minor stat type.");
        }

        return addedSuccessfully;
    }

    /// <summary>
    /// Walks backwards so removing the current element does not shift the ones still to be checked.
    /// </summary>
    public void RemoveAllInfiniteBuffs()
    {
        List<Buff> buffsList = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs;

        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i].infiniteTimer == true)
            {
                RemoveBuff(buffsList[i]);
            }
        }
    }

    /// <summary>
    /// Only buffs flagged canBeDispelled are removed; any other buff, timed or infinite, is left
    /// alone. Walks backwards for the same reason as the other removal loops.
    /// </summary>
    public void DispellAllBuffs()
    {
        List<Buff> buffsList = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs;

        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i].canBeDispelled == true)
            {
                RemoveBuff(buffsList[i]);
            }
        }
    }

    /// <summary>
    /// Removes every buff with this name, not just the first, again walking backwards over the
    /// shrinking list.
    /// </summary>
    public void RemoveBuffByName(string buffName)
    {
        List<Buff> buffsList = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs;

        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i].buffName == buffName)
            {
                RemoveBuff(buffsList[i]);
            }
        }
    }

    /// <summary>
    /// Undoes what AddBuff did: the ability is turned off through CalculateAbilities with isActive
    /// false, the buff is taken off its stat, and it is dropped from allBuffs. This is the only
    /// shown path that removes from that list.
    /// </summary>
    private void RemoveBuff(Buff singleBuff)
    {
        bool removedSuccessfully = false;

        // Check for exceptional cases - Special Abilities that are exceptional, revert back upon return to normal, don't stack, and turn off.
        removedSuccessfully = CalculateAbilities(singleBuff.abilityBuff, false, singleBuff.buffValue);

        // Any buff with an ability is treated as removed, whatever CalculateAbilities returned.
        if (singleBuff.abilityBuff != Buff.AbilityBuff.None)
        {
            switch (singleBuff.abilityBuff)
            {
                case Buff.AbilityBuff.RevealTruth:
                    RemoveRevealTruth();
                    break;
                default:
                    break;
            }

            removedSuccessfully = true;
        }

        switch (singleBuff.statType)
        {
            case SkillType.None:
                removedSuccessfully = true; // We don't want to cause any problems for weird cases.
                break;
            case SkillType.Health:
                MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
            case SkillType.Agility:
                MonoSingleton<DelusionStats>.Instance.characterStats.agility.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
            case SkillType.Regen:
                MonoSingleton<DelusionStats>.Instance.characterStats.regen.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
            case SkillType.Casting:
                MonoSingleton<DelusionStats>.Instance.characterStats.casting.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
            case SkillType.Damage:
                MonoSingleton<DelusionStats>.Instance.characterStats.damage.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
            case SkillType.Lockpick:
                MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
            case SkillType.Charm:
                MonoSingleton<DelusionStats>.Instance.characterStats.charm.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
            case SkillType.Lore:
                MonoSingleton<DelusionStats>.Instance.characterStats.lore.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
            case SkillType.Defence:
                MonoSingleton<DelusionStats>.Instance.characterStats.defence.RemoveBuff(singleBuff);
                removedSuccessfully = true;
                break;
        }

        // On failure the buff stays in allBuffs, so Update keeps meeting it and retrying the
        // removal on later frames once its countdown is at or below zero.
        if (removedSuccessfully == true)
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Remove(singleBuff);
            MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.TrimExcess();
        }
        else
        {
            Debug.LogError("Couldn't remove " + singleBuff + " from Buffs - incorrect minor stat type.");
        }
    }

    /////////////////////////////////////////////////////
    public bool CalculateAbilities(Buff.AbilityBuff buffAbility, bool isActive, int abilityValue)
    {
        switch (buffAbility)
        {
            case Buff.AbilityBuff.Regen:
                RegenLogic(isActive, abilityValue);
                return true;
            case Buff.AbilityBuff.Fade:
                return true;
            case Buff.AbilityBuff.Poison:
                PoisonLogic(isActive, abilityValue);
                return true;
            case Buff.AbilityBuff.Fatigue:
                FatigueLogic(isActive);
                return true;
            case Buff.AbilityBuff.Curse:
                CurseLogic(isActive);
                return true;
            case Buff.AbilityBuff.Luck:
                LuckLogic(isActive);
                return true;
            case Buff.AbilityBuff.RevealTruth:
                RevealTruthLogic(isActive);
                return true;
            case Buff.AbilityBuff.Drunk:
                DrunkLogic(isActive, abilityValue);
                return true;
            case Buff.AbilityBuff.None:
                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// Stores the regen strength on DelusionStats; an active buff is clamped to 1 to 9999, so a
    /// value of 0 still gives 1 and removal sets 0. The value is a single number, so whichever
    /// regen buff was last added or removed decides it.
    /// </summary>
    private void RegenLogic(bool isActive, int buffValue)
    {
        if (isActive)
        {
            MonoSingleton<DelusionStats>.Instance.playerIsRegen = Mathf.Clamp(buffValue, 1, 9999);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.playerIsRegen = 0;
        }
    }

    /// <summary>
    /// Same pattern as regen: an active poison gets 1 to 9999 (for example 20000 becomes 9999), and
    /// removal sets 0.
    /// </summary>
    private void PoisonLogic(bool isActive, int buffValue)
    {
        if (isActive)
        {
            MonoSingleton<DelusionStats>.Instance.playerIsPoisoned = Mathf.Clamp(buffValue, 1, 9999);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.playerIsPoisoned = 0;
        }
    }

    /// <summary>
    /// Sets the fatigue flag, and only when it becomes true, calls the DelusionStats method that
    /// sets the stamina threshold to half.
    /// </summary>
    private void FatigueLogic(bool isActive)
    {
        if (isActive)
        {
            MonoSingleton<DelusionStats>.Instance.playerIsFatigued = true;
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.playerIsFatigued = false;
        }

        if (MonoSingleton<DelusionStats>.Instance.playerIsFatigued) { MonoSingleton<DelusionStats>.Instance.SetThresholdToHalfStam(); }
        Debug.Log("[FARIGUE]:" + MonoSingleton<DelusionStats>.Instance.playerIsFatigued.ToString());
    }

    /// <summary>
    /// Sets the cursed flag; the threshold call after it depends on the fatigue flag, not on the
    /// curse.
    /// </summary>
    private void CurseLogic(bool isActive)
    {
        if (isActive)
        {
            MonoSingleton<DelusionStats>.Instance.playerIsCursed = true;
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.playerIsCursed = false;
        }

        if (MonoSingleton<DelusionStats>.Instance.playerIsFatigued) { MonoSingleton<DelusionStats>.Instance.SetThresholdToHalfStam(); }
    }

    /// <summary>
    /// Sets the lucky flag; the threshold call after it likewise depends on the fatigue flag.
    /// </summary>
    private void LuckLogic(bool isActive)
    {
        if (isActive)
        {
            MonoSingleton<DelusionStats>.Instance.playerIsLucky = true;
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.playerIsLucky = false;
        }

        if (MonoSingleton<DelusionStats>.Instance.playerIsFatigued) { MonoSingleton<DelusionStats>.Instance.SetThresholdToHalfStam(); }
    }

    private void RevealTruthLogic(bool isActive)
    {
        if (isActive)
        {
            AddRevealTruth();
        }
        else
        {
            RemoveRevealTruth();
        }
    }

    /// <summary>
    /// Shows what the player's camera normally hides: it swaps in the light skybox, turns on the
    /// "Invisible" layer and turns off the "Illusion" layer.
    /// </summary>
    private void AddRevealTruth()
    {
        Camera mainCam = MonoSingleton<DelusionManager>.Instance.GetPlayer(true).GetComponent<Camera>();

        RenderSettings.skybox = lightSkybox;
        // The layer index from NameToLayer is turned into a mask bit; OR adds that layer to what
        // the camera renders and AND with the complement removes one.
        mainCam.cullingMask |= 1 << LayerMask.NameToLayer("Invisible");
        mainCam.cullingMask &= ~(1 << LayerMask.NameToLayer("Illusion"));
    }

    /// <summary>
    /// Exact reverse of AddRevealTruth: normal skybox, "Illusion" visible again, "Invisible" hidden
    /// again.
    /// </summary>
    private void RemoveRevealTruth()
    {
        Debug.Log("removingTruth");
        Camera mainCam = MonoSingleton<DelusionManager>.Instance.GetPlayer(true).GetComponent<Camera>();

        RenderSettings.skybox = normalSkybox;
        mainCam.cullingMask |= 1 << LayerMask.NameToLayer("Illusion");
        mainCam.cullingMask &= ~(1 << LayerMask.NameToLayer("Invisible"));
    }

    private void DrunkLogic(bool isActive, int amount)
    {
        if (isActive)
        {
            AddDrunk(amount);
        }
        else
        {
            RemoveDrunk();
        }
    }

    /// <summary>
    /// The screen filter, the note and the saved fact use the level clamped to 1 to 4, while the
    /// stat modifiers get the raw amount and clamp it to 0 to 4 on their own. For example, amount 0
    /// shows level-1 filters and notes but gives stat modifiers of 0.
    /// </summary>
    private void AddDrunk(int amount)
    {
        int drunkAmt = Mathf.Clamp(amount, 1, 4);

        MonoSingleton<DelusionSettings>.Instance.DrunkFilters(drunkAmt);

        UpdateDrunkAbilityBuffs(amount);

        switch (drunkAmt)
        {
            case 1:
                // Each level shows its own note key; the switch covers all four possible values of
                // drunkAmt.
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_1", false);
                break;
            case 2:
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_2", false);
                break;
            case 3:
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_3", false);
                break;
            case 4:
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_4", false);
                break;
        }

        // Saves the current level as a fact under "PlayerIsDrunk"; RemoveDrunk sets it back to 0.
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerIsDrunk", drunkAmt);
    }

    /// <summary>
    /// Each drunk level is worth 2 points: amount 3 gives +6 to damage, regen and charm and -6 to
    /// agility, defence and lockpick. One modifier object is shared by each group of three stats.
    /// </summary>
    private void UpdateDrunkAbilityBuffs(int amount)
    {
        int drunkStatBuff = Mathf.Clamp(amount, 0, 4) * 2;
        int drunkStatDebuff = -drunkStatBuff;

        StatModifier drunkMod = new StatModifier(drunkStatBuff, StatModifier.StatModType.Drunk, this);
        StatModifier drawbackMod = new StatModifier(drunkStatDebuff, StatModifier.StatModType.Drunk, this);

        // Old drunk modifiers are cleared first, so changing the level replaces them instead of
        // adding more on top.
        RemoveDrunkStatMods();

        // Add in appropiate modifiers (buff for damage and effects, debuffs to defenses and lockpicking.)
        MonoSingleton<DelusionStats>.Instance.characterStats.damage.AddModifier(drunkMod);
        MonoSingleton<DelusionStats>.Instance.characterStats.regen.AddModifier(drunkMod);
        MonoSingleton<DelusionStats>.Instance.characterStats.charm.AddModifier(drunkMod);
        MonoSingleton<DelusionStats>.Instance.characterStats.agility.AddModifier(drawbackMod);
        MonoSingleton<DelusionStats>.Instance.characterStats.defence.AddModifier(drawbackMod);
        MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.AddModifier(drawbackMod);
    }

    /// <summary>
    /// Turns the filters off, removes the drunk stat modifiers and resets the saved fact, then
    /// starts the delayed check for the sober note.
    /// </summary>
    private void RemoveDrunk()
    {
        MonoSingleton<DelusionSettings>.Instance.DrunkFilters(0);

        RemoveDrunkStatMods();

        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerIsDrunk", 0);

        StartCoroutine(CheckDrunkNote());
    }

    /// <summary>
    /// Removes Drunk-type modifiers from seven stats, including lore, which UpdateDrunkAbilityBuffs
    /// does not modify; calling it with none present leaves the stats unchanged.
    /// </summary>
    private void RemoveDrunkStatMods()
    {
        // Remove drunk modifiers if any are present now
        MonoSingleton<DelusionStats>.Instance.characterStats.damage.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
        MonoSingleton<DelusionStats>.Instance.characterStats.charm.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
        MonoSingleton<DelusionStats>.Instance.characterStats.regen.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
        MonoSingleton<DelusionStats>.Instance.characterStats.agility.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
        MonoSingleton<DelusionStats>.Instance.characterStats.defence.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
        MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
        MonoSingleton<DelusionStats>.Instance.characterStats.lore.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
    }

    /// <summary>
    /// The two-second wait lets a drunk buff that was just replaced be re-added first, so the sober
    /// note appears only if no "Drunk" buff exists after the delay.
    /// </summary>
    IEnumerator CheckDrunkNote()
    {
        yield return new WaitForSeconds(2);

        if (CheckIfBuffPresent("Drunk") == false) { MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_0", false); }
    }

    /// <summary>
    /// Tries the highest level first and stops after the first change, so the level drops by at
    /// most one step per once-a-second call.
    /// </summary>
    private void PeriodicCheckDrunk(Buff drunkBuff)
    {
        Debug.Log("PeriodicCheckDrunk. ");

        if (ReduceDrunk(drunkBuff, 20, 4, 3)) { return; }
        if (ReduceDrunk(drunkBuff, 12, 3, 2)) { return; }
        if (ReduceDrunk(drunkBuff, 6, 2, 1)) { return; }
    }

    /// <summary>
    /// Lowers the buff to newDrunkAmt when its countdown is below countdownLimit and its value is
    /// at least currentDrunkLimit, updating filters and stat modifiers to match. Example: level 4
    /// at 19 seconds left drops to 3; level 3 then waits until under 12 seconds to drop to 2, and
    /// under 6 to drop to 1. A level-4 buff already under 6 seconds drops 4, 3, 2, 1 over three
    /// calls.
    /// </summary>
    private bool ReduceDrunk(Buff drunkBuff, float countdownLimit, int currentDrunkLimit, int newDrunkAmt)
    {
        if (drunkBuff.buffCountdown < countdownLimit)
        {
            if (drunkBuff.buffValue >= currentDrunkLimit)
            {
                // Only the strength changes; the countdown is left as it is, so the buff still
                // expires on its original timer.
                drunkBuff.buffValue = newDrunkAmt;
                MonoSingleton<DelusionSettings>.Instance.DrunkFilters(newDrunkAmt);
                UpdateDrunkAbilityBuffs(newDrunkAmt);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Waits one frame before applying a level-1, 20-second drunk buff through buffData.
    /// </summary>
    IEnumerator DelayedAddDrunk()
    {
        yield return 0;

        buffData.ApplyDrunk(1, 20);
    }

    /////////////////////////////////////////////////////
    internal void ItemEquippedOrRemoved(string itemID, ItemRarity rarity, bool isEquipped)
    {
        switch (itemID)
        {
            case "specs":
                LoreSpecs(itemID, isEquipped);
                break;

            // Pick
            case "superPick":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "lockbug":
                SimpleItemBuff(itemID, isEquipped);
                break;

            // Amulet
            case "portalLocket":
                StaminaThresholdItem(itemID, isEquipped);
                break;
            case "gemGlove":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "familiar":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "vampiricAmulet":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "guildMask":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "perfume":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "ringRejuvinate":
                HealthRejuvination(itemID, isEquipped);
                break;
            case "ringStimulus":
                ManaRejuvination(itemID, isEquipped);
                break;
            case "ringFeather":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "ringBargain":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "ringSturdy":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "ringSpellcraft":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "ringStoneskin":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "ringPotion":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "goblinMask":
                SimpleItemBuff(itemID, isEquipped);
                break;
            case "cultistHood":
                SimpleItemBuff(itemID, isEquipped);
                break;

            // Spells
            case "spellTeleport":
                SpellTeleport(itemID, isEquipped);
                break;
        }
    }

    /// <summary>
    /// Pairs the stamThresholdBuff flag on DelusionStats with the item ID record, setting both on
    /// equip and clearing both on removal.
    /// </summary>
    private void StaminaThresholdItem(string itemID, bool isEquipped)
    {
        if (isEquipped)
        {
            MonoSingleton<DelusionStats>.Instance.stamThresholdBuff = true;
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.stamThresholdBuff = false;
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
        }
    }

    /// <summary>
    /// Same pairing for the health regeneration flag.
    /// </summary>
    private void HealthRejuvination(string itemID, bool isEquipped)
    {
        if (isEquipped)
        {
            MonoSingleton<DelusionStats>.Instance.healthRegenerates = true;
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.healthRegenerates = false;
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
        }
    }

    /// <summary>
    /// Same pairing for the mana regeneration flag.
    /// </summary>
    private void ManaRejuvination(string itemID, bool isEquipped)
    {
        if (isEquipped)
        {
            MonoSingleton<DelusionStats>.Instance.manaRegenerates = true;
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.manaRegenerates = false;
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
        }
    }

    /// <summary>
    /// Adds the "LoreSpecs" layer to the player's camera while the item is worn and takes it away
    /// on removal.
    /// </summary>
    private void LoreSpecs(string itemID, bool isEquipped)
    {
        if (isEquipped)
        {
            MonoSingleton<DelusionManager>.Instance.GetPlayer(true).GetComponent<Camera>().cullingMask |= 1 << LayerMask.NameToLayer("LoreSpecs");
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
        }
        else
        {
            MonoSingleton<DelusionManager>.Instance.GetPlayer(true).GetComponent<Camera>().cullingMask &= ~(1 << LayerMask.NameToLayer("LoreSpecs"));
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
        }
    }

    /// <summary>
    /// Marks the teleport spell as available on DelusionPlayerSpell while equipped.
    /// </summary>
    private void SpellTeleport(string itemID, bool isEquipped)
    {
        if (isEquipped)
        {
            MonoSingleton<DelusionPlayerSpell>.Instance.teleportEquipped = true;
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
        }
        else
        {
            MonoSingleton<DelusionPlayerSpell>.Instance.teleportEquipped = false;
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
        }
    }

    /// <summary>
    /// Used for items whose effect is read elsewhere through CheckItemBuffs; only the ID record
    /// changes here.
    /// </summary>
    private void SimpleItemBuff(string itemID, bool isEquipped)
    {
        if (isEquipped)
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
        }
        else
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
        }
    }

    /// <summary>
    /// Tells whether an item ID is currently recorded as equipped, as kept by
    /// ItemEquippedOrRemoved.
    /// </summary>
    public bool CheckItemBuffs(string itemIDtoCheck)
    {
        if (MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Contains(itemIDtoCheck))
        {
            return true;
        }

        return false;
    }
}
