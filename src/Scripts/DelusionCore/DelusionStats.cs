/*
 * Keeps the player's stats in a shared CharacterStats asset and keeps the HUD in step with it.
 * Changes to health, mana, stamina, coins, lockpicks, glimmers and core stats go through methods
 * here that clamp the new value, write it back to the asset and redraw the bars and text.
 * RefreshStats also copies picks and coin into the save facts, sets the level-up buttons and fires
 * OnStatsRefreshed. While the component is enabled, a one-second timer applies poison and regen
 * stacks and a slower timer reminds about unspent delusions. Combat, trade, lore, faction and
 * world-state code read and update the same asset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

/// <summary>
/// Singleton front end for the CharacterStats asset. Other systems reach it through
/// MonoSingleton&lt;DelusionStats&gt;.Instance.
/// </summary>
public class DelusionStats : MonoSingleton<DelusionStats>
{

    [Header("Reset")]
    [SerializeField] bool resetOnAwake = false;

    [Header("Character Stats SO")]
    public CharacterStats characterStats;

    [Header("Character Stats GUI Objects")]
    [SerializeField] GameObject healthBar;
    [SerializeField] GameObject manaBar;
    [SerializeField] GameObject staminaBar;
    [SerializeField] GameObject stamThresholdBar;
    [SerializeField] Text healthText;
    [SerializeField] Text manaText;
    [SerializeField] Text stamText;
    [SerializeField] Text coinsAmt;
    [SerializeField] Text delusionAmt;
    [SerializeField] Text glimmersNeeded;
    [SerializeField] Text lockpicksAmt;
    [SerializeField] Slider glimmersBar;
    /// <summary>
    /// Indices 0 to 3 hold might, guile, wisdom and persona, in that order. The same order holds
    /// for coreStatSliders and coreStatLvlUpBtns, and RefreshStats and CheckStatsFull index all
    /// three arrays directly.
    /// </summary>
    [SerializeField] Text[] coreStatNums;
    [SerializeField] Slider[] coreStatSliders = new Slider[4];
    [SerializeField] Button[] coreStatLvlUpBtns;

    [Header("Stats Variables")]
    [SerializeField] int baseGlimmersNeeded = 1;
    /// <summary>
    /// Needs at least two entries. Each entry is multiplied by baseGlimmersNeeded to give a
    /// lifetime glimmer total that raises the cost of a delusion.
    /// </summary>
    [SerializeField] int[] delusionThresholds;
    /// <summary>
    /// Seconds that stamina regen pauses after any stamina spend. ChangeStamina copies it into
    /// staminaRegenDelayCounter.
    /// </summary>
    [SerializeField] float staminaDelayTime = 0.7f;
    /// <summary>
    /// Counts down in CalculateStaminaRegen. Stamina only regenerates once this reaches zero or
    /// below.
    /// </summary>
    float staminaRegenDelayCounter;
    /// <summary>
    /// Both values are written by CalculateGlimmersNeeded and read afterwards: the percentage by
    /// UpdateCharacterGUI and the total by IncreaseGlimmers. They are only current right after that
    /// method runs.
    /// </summary>
    float glimmersAsPercentage;
    int totalGlimmersNeeded;

    [Header("Buff Variables")]
    [HideInInspector] public int playerIsPoisoned; //is 0 if false, is the amount of curse stacks if true        
    [HideInInspector] public int playerIsRegen; //is 0 if false, is the amount of regen stacks if true
    [HideInInspector] public bool healthRegenerates; //default false, potion buff
    [HideInInspector] public bool manaRegenerates; //potion buff
    [HideInInspector] public bool playerIsFatigued; //buff
    [HideInInspector] public bool playerIsCursed; //debuff
    public bool playerIsLucky; //buff - this needs to save
    /// <summary>
    /// When set, ChangeStaminaThreshold halves any reduction to the threshold.
    /// </summary>
    [HideInInspector] public bool stamThresholdBuff = false;

    CoreStats coreStat;

    [Header("GUI Bar Sizes")]
    float defaultHeight = 38f;
    float statBarSize = 1.5f;

    /// <summary>
    /// Fires before lastSavePoint is overwritten, so handlers that read the asset still see the
    /// previous save point.
    /// </summary>
    public event Action OnSavePointChanged;
    public event Action OnCharWorldStateChanged;
    public event Action OnStatsRefreshed;

    public override void Init()
    {
        // Wipes the stats asset every time the singleton initialises.
        base.Init();
        characterStats.ResetStats();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void OnEnable()
    {
        // InvokeRepeating finds methods by name, so these strings must match the method names
        // exactly. OnDisable cancels both timers, which stops a re-enable from starting a second
        // copy of each.
        InvokeRepeating("SlowUpdate", 1.0f, 1.0f);
        InvokeRepeating("CheckSpareDelusions", 300, 300); // only runs to check after 5 minutes, won't trigger on scene start
    }

    private void OnDisable()
    {
        CancelInvoke("SlowUpdate");
        CancelInvoke("CheckSpareDelusions");
    }

    /// <summary>
    /// Runs once a second. Poison costs maxHealth / 50 (integer division) per stack, so a max of
    /// 120 with 3 stacks loses 6 health each tick, and a max below 50 loses nothing. Regen heals
    /// one point per stack, but ChangeHealth ignores the heal when health is already full.
    /// </summary>
    void SlowUpdate()
    {
        if (playerIsPoisoned > 0)
        {
            int healthToTake = characterStats.maxHealth.GetValue() / 50;
            healthToTake = healthToTake * playerIsPoisoned;
            // canDie is true here, so poison can start the player's death.
            TakeBuffDamage(healthToTake, true);
        }

        if(playerIsRegen > 0)
        {
            Debug.Log("playerRegen: " + playerIsRegen);
            ChangeHealth(playerIsRegen, false);            
        }
    }

    /// <summary>
    /// Colours a core stat's number by comparing its buffed value with its base value: red when
    /// buffs lower it, yellow when they raise it, white when the two match.
    /// </summary>
    void BuffColouredText(StatCore stat, Text text)
    {
        if(stat.GetValue(true) < stat.GetValue(false))
        {
            text.color = Color.red;
        }
        else if(stat.GetValue(true) > stat.GetValue(false))
        {
            text.color = Color.yellow;
        }
        else{
            text.color = Color.white;
        }
    }

    /// <summary>
    /// Resets the asset and clears every buff flag. The HUD is not redrawn, so call RefreshStats
    /// afterwards to show the result.
    /// </summary>
    public void ResetAllStats()
    {
        characterStats.ResetStats();
        playerIsPoisoned = 0;
        playerIsRegen = 0;
        healthRegenerates = false;
        manaRegenerates = false;
        playerIsFatigued = false;
        playerIsCursed = false;
        playerIsLucky = false;
        stamThresholdBuff = false;
    }

    /// <summary>
    /// Saves picks, the picks-full flag and coin as save facts, then redraws the core stats, bars
    /// and counters and sets the level-up buttons. It finishes by telling OnStatsRefreshed
    /// listeners.
    /// </summary>
    public void RefreshStats()
    {
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("playerPicks", characterStats.picks);
        // CheckIfPicksAreFull compares against whatever maxPicks is stored at this moment.
        // CalculateMaxPicks only recomputes it later, inside UpdateCharacterGUI.
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PicksFull", CheckIfPicksAreFull(false));
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("playerCoin", characterStats.coin);

        // The numbers show buffed values, while the sliders below show base values divided by 10.
        // This puts a base of 10, the level-up cap, at a full slider.
        coreStatNums[0].text = characterStats.might.GetValue(true).ToString();
        coreStatNums[1].text = characterStats.guile.GetValue(true).ToString();
        coreStatNums[2].text = characterStats.wisdom.GetValue(true).ToString();
        coreStatNums[3].text = characterStats.persona.GetValue(true).ToString();

        BuffColouredText(characterStats.might, coreStatNums[0]);
        BuffColouredText(characterStats.guile, coreStatNums[1]);
        BuffColouredText(characterStats.wisdom, coreStatNums[2]);
        BuffColouredText(characterStats.persona, coreStatNums[3]);

        coreStatSliders[0].value = characterStats.might.GetValue(false) / 10.0f;
        coreStatSliders[1].value = characterStats.guile.GetValue(false) / 10.0f;
        coreStatSliders[2].value = characterStats.wisdom.GetValue(false) / 10.0f;
        coreStatSliders[3].value = characterStats.persona.GetValue(false) / 10.0f;

        UpdateCharacterGUI();

        // Every button is first enabled or disabled according to whether any delusion is
        // available. CheckStatsFull must run after this loop, or it would re-enable buttons for
        // stats that are already at 10.
        if(characterStats.delusions < 1)
        {
            for (int i=0; i < coreStatLvlUpBtns.Length; i++)
            {
                coreStatLvlUpBtns[i].interactable = false;
            }
        }
        else
        {
            for (int i = 0; i < coreStatLvlUpBtns.Length; i++)
            {
                coreStatLvlUpBtns[i].interactable = true;
            }
        }

        CheckStatsFull();

        if (OnStatsRefreshed != null)
        {
            OnStatsRefreshed();
        }
    }

    /// <summary>
    /// Disables the level-up button of each core stat whose base value has reached 10. This matches
    /// the cap that LevelUpCoreStat enforces.
    /// </summary>
    void CheckStatsFull()
    {
        if(characterStats.might.GetValue(false) >= 10)
        {
            coreStatLvlUpBtns[0].interactable = false;
        }

        if(characterStats.guile.GetValue(false) >= 10)
        {
            coreStatLvlUpBtns[1].interactable = false;
        }
         
        if(characterStats.wisdom.GetValue(false) >= 10)
        {
            coreStatLvlUpBtns[2].interactable = false;
        }

        if(characterStats.persona.GetValue(false) >= 10)
        {
            coreStatLvlUpBtns[3].interactable = false;
        }
    }

    /// <summary>
    /// Removes only modifiers of type Equipment from the derived stats. Modifiers of other types
    /// and the four core stats are left as they are.
    /// </summary>
    public void RemoveEquipmentStatMods()
    {
        characterStats.maxHealth.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.maxMana.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.maxStamina.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.regen.RemoveAllModsOfType(StatModifier.StatModType.Equipment);        
        characterStats.damage.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.lockpick.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.lore.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.charm.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.agility.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.casting.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.defence.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.barter.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.armour.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.weapon1Damage.RemoveAllModsOfType(StatModifier.StatModType.Equipment);
        characterStats.weapon2Damage.RemoveAllModsOfType(StatModifier.StatModType.Equipment);

    }

    /// <summary>
    /// Clears the CharacterCreation modifiers first, so calling this again does not stack them. It
    /// then adds one 20-point modifier for the career choice (damage, lockpick, lore or charm) and
    /// one for the downfall choice (defence, agility, casting or barter). Any other backstory value
    /// adds nothing.
    /// </summary>
    public void RefreshStoryModifiers()
    {
        characterStats.damage.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.lockpick.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.lore.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.charm.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.agility.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.casting.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.defence.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);
        characterStats.barter.RemoveAllModsOfType(StatModifier.StatModType.CharacterCreation);

        StatModifier positiveMod = new StatModifier(20, StatModifier.StatModType.CharacterCreation, this);
        StatModifier negativeMod = new StatModifier(20, StatModifier.StatModType.CharacterCreation, this);

        switch (characterStats.charStoryCareer)
        {
            case CharBackstoryStat.Might:
                characterStats.damage.AddModifier(positiveMod);
                break;
            case CharBackstoryStat.Guile:
                characterStats.lockpick.AddModifier(positiveMod);
                break;
            case CharBackstoryStat.Wisdom:
                characterStats.lore.AddModifier(positiveMod);
                break;
            case CharBackstoryStat.Persona:
                characterStats.charm.AddModifier(positiveMod);
                break;
        }

        switch (characterStats.charStoryDownfall)
        {
            case CharBackstoryStat.Might:
                characterStats.defence.AddModifier(negativeMod);
                break;
            case CharBackstoryStat.Guile:
                characterStats.agility.AddModifier(negativeMod);
                break;
            case CharBackstoryStat.Wisdom:
                characterStats.casting.AddModifier(negativeMod);
                break;
            case CharBackstoryStat.Persona:
                characterStats.barter.AddModifier(negativeMod);
                break;
        }
    }

    /// <summary>
    /// Resets the four core stats only. The delusion count is left unchanged and the HUD is not
    /// refreshed.
    /// </summary>
    public void ResetDelusions()
    {
        Debug.LogWarning("WARNING: Resetting player delusions.");
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Resetting player delusions.");
        characterStats.might.ResetStat();
        characterStats.guile.ResetStat();
        characterStats.wisdom.ResetStat();
        characterStats.persona.ResetStat();
    }

    /// <summary>
    /// The youth choice raises one core stat twice. No delusions are spent and the cap of 10 is not
    /// checked here.
    /// </summary>
    public void ApplyCharCreationDelusions()
    {
        switch (characterStats.charStoryYouth)
        {
            case CharBackstoryStat.Might:
                characterStats.might.IncreaseCoreStat();
                characterStats.might.IncreaseCoreStat();
                break;
            case CharBackstoryStat.Guile:
                characterStats.guile.IncreaseCoreStat();
                characterStats.guile.IncreaseCoreStat();
                break;
            case CharBackstoryStat.Wisdom:
                characterStats.wisdom.IncreaseCoreStat();
                characterStats.wisdom.IncreaseCoreStat();
                break;
            case CharBackstoryStat.Persona:
                characterStats.persona.IncreaseCoreStat();
                characterStats.persona.IncreaseCoreStat();
                break;
            default:
                Debug.Log("No Char Creation delusion points to apply.");
                break;
        }
    }

    /// <summary>
    /// currentHealth is a float, so the division gives a fraction between 0 and 1 for the slider.
    /// The bar width grows with max health.
    /// </summary>
    void UpdateHealthGUI()
    {
        int maxValue = characterStats.maxHealth.GetValue();
        float valueDivided = characterStats.currentHealth / maxValue;
        float barSize = maxValue * statBarSize;
        healthBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barSize, defaultHeight);
        healthBar.GetComponent<Slider>().value = valueDivided;
        healthText.text = characterStats.currentHealth.ToString() + " / " + maxValue.ToString();
    }

    void UpdateManaGUI()
    {
        int maxValue = characterStats.maxMana.GetValue();
        float valueDivided = characterStats.currentMana / maxValue;
        float barSize = maxValue * statBarSize;
        manaBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barSize, defaultHeight);
        manaBar.GetComponent<Slider>().value = valueDivided;
        manaText.text = characterStats.currentMana.ToString() + " / " + maxValue.ToString();
    }

    /// <summary>
    /// Redraws all bars and counters. CalculateMaxPicks runs before the picks text so the text
    /// shows the current cap. CalculateGlimmersNeeded runs before glimmersBar is set because it is
    /// the call that refreshes glimmersAsPercentage.
    /// </summary>
    void UpdateCharacterGUI()
    {
        UpdateHealthGUI();
        UpdateManaGUI();
        UpdateStaminaGUI();
        CalculateMaxPicks();
        lockpicksAmt.text = characterStats.picks.ToString() + "/" + characterStats.maxPicks.ToString();
        coinsAmt.text = characterStats.coin.ToString();
        delusionAmt.text = characterStats.delusions.ToString();
        glimmersNeeded.text = CalculateGlimmersNeeded().ToString();
        glimmersBar.value = glimmersAsPercentage;
    }

    void UpdateStaminaGUI()
    {
        int maxValue = characterStats.maxStamina.GetValue();
        float valueDivided = characterStats.currentStamina / maxValue;
        // The threshold bar uses the same width as the stamina bar and lies over it. This shows
        // how much of max stamina can currently be regained.
        float thresholdDividedAmount = characterStats.staminaThreshold / maxValue;
        float barSize = maxValue * statBarSize;
        staminaBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barSize, defaultHeight);
        staminaBar.GetComponent<Slider>().value = valueDivided;
        stamThresholdBar.GetComponent<RectTransform>().sizeDelta = new Vector2(barSize, defaultHeight);
        stamThresholdBar.GetComponent<Slider>().value = thresholdDividedAmount;
        int currentStamInt = (int)characterStats.currentStamina;
        stamText.text = currentStamInt.ToString() + " / " + maxValue.ToString();
    }
    
    public CharWorldState GetWorldState()
    {
        return characterStats.charWorldState;
    }

    /// <summary>
    /// World state only moves forward. A state whose enum value is equal to or lower than the
    /// current one is ignored without any event. On success the local event fires first, then the
    /// manager's.
    /// </summary>
    public void ChangeCharWorldState(CharWorldState newState)
    {
        Debug.Log("CharWorldState - trying to switch to: " + newState + " (" + (int)newState + ") from " + characterStats.charWorldState + " (" + ((int)characterStats.charWorldState) + ")");

        if ((int)newState > (int)characterStats.charWorldState)
        {
            characterStats.charWorldState = newState;
            if (OnCharWorldStateChanged != null)
            {
                OnCharWorldStateChanged();
            }
            MonoSingleton<DelusionManager>.Instance.OnWorldStateChange?.Invoke();
            Debug.Log("CharWorldState - switch successful.");
        }
    }

    /// <summary>
    /// The cap is lockpick / 10 (integer division) plus 10, so a lockpick value of 25 gives 12
    /// picks.
    /// </summary>
    void CalculateMaxPicks()
    {
        characterStats.maxPicks = characterStats.lockpick.GetValue() / 10;
        characterStats.maxPicks += 10;
    }

    /// <summary>
    /// The damage stat adds a percentage, then a flat 5 is added. For example, weapon 10 with
    /// damage 20 gives ceil(10 × 1.2) + 5 = 17.
    /// </summary>
    public int CalculateFullWeaponDamage(int weaponDamage)
    {
        float damageModifier = characterStats.damage.GetValue() / 100f;
        damageModifier += 1;

        return Mathf.CeilToInt((weaponDamage * damageModifier)) + 5;
    }

    /// <summary>
    /// Scales full weapon damage by stamina. The stamina ratio is halved and 0.5 is added (0.75
    /// with gemGlove), then the factor is clamped to 0.5–1. With 17 full damage and 40/100 stamina,
    /// the factor is 0.7 and the result is ceil(11.9) = 12. With the glove the factor is 0.95,
    /// giving 17.
    /// </summary>
    public int CalculateStamReducedWpnDamage(int weaponDamage)
    {
        //main damage attack calulcation
        int damageAmount = CalculateFullWeaponDamage(weaponDamage);

        //check amount of stam
        float modToDamageValue = characterStats.currentStamina / characterStats.maxStamina.GetValue();
        modToDamageValue = modToDamageValue / 2;

        //add to current mod for armoured gauntlets
        if(MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("gemGlove"))
        {
            modToDamageValue = modToDamageValue + 0.75f; // from 50% down to 25%
        }
        else
        {
            modToDamageValue = modToDamageValue + 0.5f; //from 50% down to 0%
        }
        
        //clamp value
        modToDamageValue = Mathf.Clamp(modToDamageValue, 0.5f, 1);

        return Mathf.CeilToInt((damageAmount * modToDamageValue));
    }

    /// <summary>
    /// Each stat is halved with integer division before the two are added, so armour 7 and defence
    /// 4 give 3 + 2 = 5.
    /// </summary>
    public int CalculateDefencePlusArmour()
    {
        int armourVal = characterStats.armour.GetValue() / 2; //max of 5
        int defVal = characterStats.defence.GetValue() / 2; //max of 5

        return armourVal + defVal;
    }

    /// <summary>
    /// Removes (damage / 2, integer division) × (defence+armour / 100) from damage, then clamps so
    /// at least 75% of the damage remains. For damage 40 with a total of 10, 20 × 0.1 = 2 is
    /// removed, giving 38, which is above the floor of 30, so 38 is returned.
    /// </summary>
    public int ReduceDamageByDefence(int damage)
    {
        Debug.Log("Reducing damage amt: " + damage);

        float totalDefencePlusArmour = CalculateDefencePlusArmour() / 100f; //max of 100% (0.1)

        float amtToReduce = damage / 2; //max of 100% reduction
        amtToReduce = amtToReduce * totalDefencePlusArmour;

        float damageAfterReduce = damage - amtToReduce;

        float maxReductionValue = damage * 0.75f; //clamp to 25% damage reduction

        int reducedDamageInt = Mathf.CeilToInt(Mathf.Clamp(damageAfterReduce, maxReductionValue, damage));

        Debug.Log("damage after reduction: " + reducedDamageInt);

        return reducedDamageInt;
    }

    /// <summary>
    /// Amounts are scaled by Time.deltaTime, so the rates are per second when this is called once
    /// per frame. Stamina always regenerates. Health and mana only regenerate while their potion
    /// flags are set.
    /// </summary>
    public void CalculateRegen()
    {
        if(characterStats == null)
        {
            return;
        }

        CalculateStaminaRegen();
        if (healthRegenerates)
        {
            CalculateHealthRegen();
        }
        if (manaRegenerates)
        {
            CalculateManaRegen();
        }
    }

    /// <summary>
    /// Heals regen × 0.02 per second, so a regen of 50 gives 1 health per second, clamped to 0–max.
    /// </summary>
    void CalculateHealthRegen()
    {
        float modifier = characterStats.regen.GetValue() * 0.02f;
        float amountToAdd = Time.deltaTime * modifier;
        float amount = characterStats.currentHealth += amountToAdd;
        amount = Mathf.Clamp(amount, 0f, characterStats.maxHealth.GetValue());
        characterStats.currentHealth = amount;
        UpdateHealthGUI();
    }

    void CalculateManaRegen()
    {
        float modifier = characterStats.regen.GetValue() * 0.02f;
        float amountToAdd = Time.deltaTime * modifier;
        float amount = characterStats.currentMana += amountToAdd;
        amount = Mathf.Clamp(amount, 0f, characterStats.maxMana.GetValue());
        characterStats.currentMana = amount;
        UpdateManaGUI();
    }

    /// <summary>
    /// The rate is 8 + regen × 0.2 per second, so a regen of 10 gives 10 per second. Stamina is
    /// capped at staminaThreshold, not maxStamina, so a lowered threshold limits how far it
    /// refills.
    /// </summary>
    void CalculateStaminaRegen()
    {
        //if the delay counter is still counting, don't perform normal regen, just count down and return
        if(staminaRegenDelayCounter > 0)
        {
            staminaRegenDelayCounter -= Time.deltaTime;
            return;
        }

        float modifier = characterStats.regen.GetValue() * 0.2f;
        float baseAmount = 8 + modifier;
        float amountToAdd = Time.deltaTime * baseAmount;
        float amount = characterStats.currentStamina += amountToAdd;
        characterStats.currentStamina = Mathf.Clamp(amount, 0f, characterStats.staminaThreshold);
        UpdateStaminaGUI();
    }

    /// <summary>
    /// Turns any positive amount into damage and skips the defence reduction and the hit reactions
    /// that TakeDamage adds.
    /// </summary>
    public void TakeBuffDamage(int amount, bool canDie)
    {
        if(amount > 0)
        {
            amount = -amount;
        }
        ChangeHealth(amount, canDie);
    }

    /// <summary>
    /// Defence is applied to the positive amount before it is negated. The hit animation,
    /// Lore-charge cancel and equipment check only run when ChangeHealth reports that damage was
    /// applied, so god mode suppresses them as well.
    /// </summary>
    public void TakeDamage(int amount, bool canDie, bool modByDefence)
    {
        if (modByDefence)
        {
            amount = ReduceDamageByDefence(amount);
        }
        
        if (amount > 0)
        {
            amount = -amount;
        }
        if (ChangeHealth(amount, canDie))
        {
            MonoSingleton<DelusionPlayerActions>.Instance.PlayerDamagedAnims();
            if(MonoSingleton<DelusionPlayerSpell>.Instance.currentSpellState == DelusionPlayerSpell.SpellState.Lore)
            {
                MonoSingleton<DelusionPlayerSpell>.Instance.CancelCharging();
            }
            //player cast spell cancelation!
            MonoSingleton<DelusionPlayerActions>.Instance.CheckIfUsingEquipment();
        }
    }

    /// <summary>
    /// Removes fatigue and refills health, mana and stamina. It also raises the stamina threshold
    /// back to max stamina.
    /// </summary>
    public void RestoreAllStats()
    {
        MonoSingleton<DelusionBuffs>.Instance.buffData.RemoveFatigue(); 
    
        //restore hp/stam
        characterStats.currentHealth = characterStats.maxHealth.GetValue();
        characterStats.currentMana = characterStats.maxMana.GetValue();
        characterStats.staminaThreshold = characterStats.maxStamina.GetValue();
        characterStats.currentStamina = characterStats.maxStamina.GetValue();
        UpdateCharacterGUI();
    }

    public int CheckDeaths()
    {
        return characterStats.timesDied;
    }

    public void IncreaseDeathCount()
    {
        characterStats.timesDied++;
    }

    /// <summary>
    /// Returns false without changing anything when healing at full health, or when taking damage
    /// in god mode. Otherwise it applies the change, starts death if health falls below 1 and
    /// canDie is true, then clamps to 1–max. Stored health therefore never drops below 1, even on
    /// death.
    /// </summary>
    public bool ChangeHealth(int amount, bool canDie = true)
    {
        if (amount > 0 && characterStats.currentHealth >= characterStats.maxHealth.GetValue())
        {
            return false;
        }

        if (amount < 0 && MonoSingleton<DelusionManager>.Instance.godMode)
        {
            return false;
        }

        characterStats.currentHealth += amount;
        if (characterStats.currentHealth < 1f & canDie)
        {            
            MonoSingleton<DelusionPlayerActions>.Instance.StartPlayerDeath();                                   
        }

        characterStats.currentHealth = Mathf.Clamp(characterStats.currentHealth, 1f, characterStats.maxHealth.GetValue());
        UpdateCharacterGUI();
        return true;
    }

    /// <summary>
    /// Revives at 40% of max health, truncated. A max of 55 gives 22. The clamp keeps the result at
    /// 1 or more.
    /// </summary>
    public void ResetHealthOnDeath()
    {
        IncreaseDeathCount();

        double maxHealthDouble = characterStats.maxHealth.GetValue() * 0.4;
        int healthAfterDeath = (int)maxHealthDouble;
        characterStats.currentHealth = healthAfterDeath;
        characterStats.currentHealth = Mathf.Clamp(characterStats.currentHealth, 1f, characterStats.maxHealth.GetValue());
        UpdateCharacterGUI();
    }

    /// <summary>
    /// Unlike health, mana may reach 0. The same full-mana and god-mode early returns apply, but no
    /// result is reported to the caller.
    /// </summary>
    public void ChangeMana(int amount)
    {
        if(amount > 0 && characterStats.currentMana >= characterStats.maxMana.GetValue())
        {
            return;
        }

        if (amount < 0 && MonoSingleton<DelusionManager>.Instance.godMode)
        {
            return;
        }

        characterStats.currentMana += amount;
        characterStats.currentMana = Mathf.Clamp(characterStats.currentMana, 0f, characterStats.maxMana.GetValue());
        UpdateCharacterGUI();
    }

    /// <summary>
    /// amount is expected to be a negative cost. With 12 stamina, a cost of -15 returns false,
    /// while a cost of -12 returns true because stamina may reach exactly 0.
    /// </summary>
    public bool CheckStamina(int amount) //call this before performing an action.
    {
        if (characterStats.currentStamina + amount < 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fatigue is applied only if it is not already flagged. It is removed on every call where the
    /// threshold is above its floor.
    /// </summary>
    void StaminaThresholdMaxed (bool isMaxed)
    {
        if (isMaxed)
        {
            if (!playerIsFatigued)
            {
                MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyFatigue();
            }
        }
        else
        {
            MonoSingleton<DelusionBuffs>.Instance.buffData.RemoveFatigue();
        }
    }

    /// <summary>
    /// Sets the threshold directly, with no fatigue check and no HUD redraw.
    /// </summary>
    public void SetThresholdToHalfStam()
    {
        float halfStamValue = characterStats.maxStamina.GetValue() * 0.5f;
        characterStats.staminaThreshold = halfStamValue;
    }

    /// <summary>
    /// The percentage of max stamina is rounded up and added to the threshold through
    /// ChangeStaminaThreshold, so this is a relative change. Max 80 at 0.25 raises the threshold by
    /// 20.
    /// </summary>
    public void SetStamThresholdByPercentage(float percentOutOf1)
    {
        percentOutOf1 = Mathf.Clamp(percentOutOf1, 0, 1); //should be random from this point on.
        int percentOfStam = Mathf.CeilToInt(characterStats.maxStamina.GetValue() * percentOutOf1);
        ChangeStaminaThreshold(percentOfStam);
    }

    /// <summary>
    /// With the potion buff, a reduction is halved and truncated toward zero, so -7 becomes -3. The
    /// threshold is then clamped between half and all of max stamina. Landing on the lower bound
    /// applies fatigue, and any other result removes it. With max 100, a threshold of 55 changed by
    /// -10 clamps to 50 and causes fatigue.
    /// </summary>
    public void ChangeStaminaThreshold(int amount)
    {
        if(amount < 0 && stamThresholdBuff)
        {
            amount = (int)(amount * 0.5f); // if we have a potion buff, halve the amount reduced by any debuff
        }

        characterStats.staminaThreshold += amount;

        float clampedFloat = characterStats.maxStamina.GetValue() * 0.5f; //clamp to 50% of max 
        characterStats.staminaThreshold = Mathf.Clamp(characterStats.staminaThreshold, clampedFloat, characterStats.maxStamina.GetValue());
        if (characterStats.staminaThreshold <= clampedFloat)
        {
            StaminaThresholdMaxed(true);
        }
        else
        {
            StaminaThresholdMaxed(false);
        }

        UpdateCharacterGUI();
        Debug.Log("StaminaThreshold: " + characterStats.staminaThreshold + " & maxStam: " + characterStats.maxStamina.GetValue());
    }

    /// <summary>
    /// A gain at or above the threshold is skipped but still returns true. When canFail is set, a
    /// spend that would drop stamina below 0 plays the out-of-breath sound and returns false,
    /// leaving stamina unchanged. Any negative amount that gets through restarts the regen delay.
    /// </summary>
    public bool ChangeStamina(int amount, bool canFail = false)
    {
        if (amount > 0 && characterStats.currentStamina >= characterStats.staminaThreshold)
        {
            return true;
        }

        if (amount < 0 & canFail)
        {
            if (!CheckStamina(amount))
            {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.outOfBreath);
                return false;
            }
        }

        if(amount < 0) //if the amount is negative, the delay should happen, otherwise (lose battle, bonfire) it should be ignored
        {
            staminaRegenDelayCounter = staminaDelayTime;
        }

        characterStats.currentStamina += amount;
        characterStats.currentStamina = Mathf.Clamp(characterStats.currentStamina, 0f, characterStats.staminaThreshold);

        UpdateCharacterGUI();
        return true;
    }

    /// <summary>
    /// Clamps picks to 0–maxPicks and only redraws the HUD. IncreaseLockpicks also refreshes the
    /// save facts and can show a popup.
    /// </summary>
    public void ChangePicks(int amount)
    {
        characterStats.picks += amount;
        characterStats.picks = Mathf.Clamp(characterStats.picks, 0, characterStats.maxPicks);
        UpdateCharacterGUI();
    }

    public void ChangeSavePoint(string savePointID)
    {
        Debug.Log("OnSavePointChanged");
        if (OnSavePointChanged != null)
        {
            OnSavePointChanged();
        }
        characterStats.lastSavePoint = savePointID;
    }

    public void ReduceCoin(int amount, bool hasPopup)
    {
        if(amount > 0)
        {
            amount = -amount;
        }
        ChangeCoin(amount, hasPopup, false);
    }

    /// <summary>
    /// Coin is not bounded here, so pair a spend with CheckEnoughCoin. The popup appears only for
    /// gains. The jingle plays for any non-zero change when hasAudio is set.
    /// </summary>
    public void ChangeCoin(int amount, bool hasPopup, bool hasAudio) //call this to take or give money
    {
        characterStats.coin += amount;
        RefreshStats();

        if (hasPopup && amount > 0)
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemCoins"), MonoSingleton<DelusionTextFiles>.Instance.GenerateStringForStackables("NOTE_PILFERED", amount, "NOTE_COIN", "NOTE_COINS"), true);
        }
        else if (hasPopup)
        {
            Debug.Log("reducing coin!");
        }


        if (hasAudio && amount != 0)
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.coinJingle);
        }
    }

    public bool CheckEnoughCoin(int amount)
    {
        if(amount > characterStats.coin)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Also writes the PicksFull save fact, so calling it as a check has that side effect.
    /// </summary>
    public bool CheckIfPicksAreFull(bool popupIfFull)
    {
        if(characterStats.picks >= characterStats.maxPicks)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PicksFull", true);
            if (popupIfFull)
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemLockpicks", "NOTE_PICKS_FULL", false);
            }
            return true;
        }
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PicksFull", false);
        return false;
    }

    public void IncreaseLockpicks(int amount, bool hasPopup)
    {
        characterStats.picks += amount;
        characterStats.picks = Mathf.Clamp(characterStats.picks, 0, characterStats.maxPicks);
        RefreshStats();
        if (hasPopup)
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemLockpicks"), MonoSingleton<DelusionTextFiles>.Instance.GenerateStringForStackables("NOTE_PILFERED", amount, "NOTE_PICK", "NOTE_PICKS"), true);
        }
    }

    public void AddToMapList (string stringToAdd)
    {
        characterStats.mapMarkersList.Add(stringToAdd);
    }

    public bool CheckMapList(string stringToCheck)
    {
        if (characterStats.mapMarkersList.Contains(stringToCheck))
        {
            return true;
        }

        return false;
    }

    public int CheckMapCount()
    {
        return characterStats.mapMarkersList.Count;
    }

    public void AddToBookList(string stringToAdd)
    {
        characterStats.booksReadList.Add(stringToAdd);
    }

    public bool CheckBookList(string stringToCheck)
    {
        if (characterStats.booksReadList.Contains(stringToCheck))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the stored reputation, adds the change, clamps through DelusionRegions, stores it,
    /// then reports both old and new values. Factions.None is ignored.
    /// </summary>
    public void ChangeFactionAllegiance(Factions factionToChange, int changeAmount)
    {
        if(factionToChange == Factions.None)
        {
            return;
        }

        string factionAsString = factionToChange.ToString();
        int oldFactionValue = 0;
        int newReputationValue = 0;

        oldFactionValue = GetFactionValue(factionAsString);
        newReputationValue = oldFactionValue + changeAmount;

        newReputationValue = MonoSingleton<DelusionRegions>.Instance.ClampReputation(newReputationValue);

        UpdateFactionInList(factionAsString, newReputationValue);
        MonoSingleton<DelusionRegions>.Instance.OnFactionChanged(factionToChange, oldFactionValue, newReputationValue);
    }

    /// <summary>
    /// Each factionList entry is a "Name,value" string and must contain a comma, or index 1 fails.
    /// The first entry with a matching name and a value that parses is returned. If nothing
    /// matches, the result is 0.
    /// </summary>
    int GetFactionValue(string factionAsString)
    {
        int outputValue = 0;

        //find faction and value for it
        for (int i = 0; i < characterStats.factionList.Count; i++)
        {
            string[] tempStringArray = characterStats.factionList[i].Split(',');
            string keyAsString = tempStringArray[0].Trim();
            string valueAsString = tempStringArray[1].Trim();

            if (keyAsString == factionAsString && Int32.TryParse(valueAsString, out outputValue))
            {
                return outputValue;
            }
        }

        return outputValue;
    }

    /// <summary>
    /// Every entry with the matching name is overwritten, for example with "Guard,15". If no entry
    /// matches, one is appended.
    /// </summary>
    void UpdateFactionInList(string newFactionAsString, int newValue)
    {
        string valueAsString = newValue.ToString();
        string factionPlusNewRep = newFactionAsString + "," + valueAsString;
        bool wasUpdated = false;

        for (int i = 0; i < characterStats.factionList.Count; i++)
        {
            string[] tempStringArray = characterStats.factionList[i].Split(',');
            string keyAsString = tempStringArray[0].Trim();
            string oldValueAsString = tempStringArray[1].Trim();

            //check to see if string is faction we want, then clear out old rep for this string
            if (keyAsString == newFactionAsString)
            {
                characterStats.factionList[i] = factionPlusNewRep;
                wasUpdated = true;
            }
        }

        //add if string isn't there already
        if (!wasUpdated)
        {
            characterStats.factionList.Add(factionPlusNewRep);
        }
    }

    public int CheckFactionRepAsInt(Factions factionToCheck)
    {
        string factionAsString = factionToCheck.ToString();
        return GetFactionValue(factionAsString);
    }


    public int GetCharmSkill()
    {
        return characterStats.charm.GetValue();
    }

    /// <summary>
    /// Required lore values rise from 5 to 80 with difficulty. A difficulty outside the switch
    /// leaves the requirement at 0, so the check passes.
    /// </summary>
    public bool CheckLoreSkill(SkillDifficulty diff)
    {
        int requiredValue = 0;
        switch (diff)
        {
            case SkillDifficulty.veryEasy:
                requiredValue = 5;
                break;
            case SkillDifficulty.easy:
                requiredValue = 15;
                break;
            case SkillDifficulty.medium:
                requiredValue = 30;
                break;
            case SkillDifficulty.hard:
                requiredValue = 60;
                break;
            case SkillDifficulty.brutal:
                requiredValue = 80;
                break;
        }

        if(characterStats.lore.GetValue() >= requiredValue)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Mana cost starts at 10 and rises to 40 for brutal. Any difficulty not listed keeps the
    /// default of 10.
    /// </summary>
    public int CheckLoreManaNeeded(SkillDifficulty diff)
    {
        int requiredMana = 10;
        switch (diff)
        {
            case SkillDifficulty.veryEasy:
                requiredMana = 10;
                break;
            case SkillDifficulty.easy:
                requiredMana = 10;
                break;
            case SkillDifficulty.medium:
                requiredMana = 20;
                break;
            case SkillDifficulty.hard:
                requiredMana = 30;
                break;
            case SkillDifficulty.brutal:
                requiredMana = 40;
                break;
        }
        return requiredMana;
    }

    /// <summary>
    /// For buyValue 20, Expensive and barter 10: the doubled price is 40, times 1.5 gives 60, and
    /// 20 × 0.1 = 2 is taken off for 58. The barter reduction is taken from the undoubled buyValue,
    /// and the result is kept within 1–999.
    /// </summary>
    public int CalculateBuyPrice(int buyValue, ItemInstance.BarterValue barterValue)
    {
        float priceToBuy = buyValue * 2; //Buy Value for merchant is 50% of the actual buy value, I'm going to multiply by 2 because I wrote these values around SELL VALUE of item.

        priceToBuy = MultiplyByBarter(priceToBuy, barterValue);

        float characterBarter = (float)characterStats.barter.GetValue() / 100; //max of 10 (percent)
        float reductionAmt = buyValue * characterBarter;

        priceToBuy = priceToBuy - reductionAmt;
        priceToBuy = Mathf.Clamp(priceToBuy, 1, 999);

        return Mathf.CeilToInt(priceToBuy);
    }

    /// <summary>
    /// For buyValue 20, Cheap and barter 10: half the value is 10, times 0.75 gives 7.5, times 1.1
    /// gives 8.25, which rounds up to 9. The result never exceeds twice buyValue.
    /// </summary>
    public int CalculateSellPrice(int buyValue, ItemInstance.BarterValue barterValue)
    {
        float priceToSell = buyValue / 2f; //Sell Value for merchant is 200% of the actual buy value, I'm going to divide by 2 because I wrote these values around SELL VALUE of item.

        priceToSell = MultiplyByBarter(priceToSell, barterValue);

        float characterBarter = (float)characterStats.barter.GetValue() / 100; //max of 10 (percent)
        characterBarter++; //max of 11 (percent)
        priceToSell *= characterBarter;

        int maxPossibleSellValue = buyValue * 2;
        priceToSell = Mathf.Clamp(priceToSell, 1, maxPossibleSellValue);

        return Mathf.CeilToInt(priceToSell);
    }

    /// <summary>
    /// Values other than Cheap and Expensive are returned unchanged.
    /// </summary>
    public float MultiplyByBarter(float value, ItemInstance.BarterValue barterValue)
    {
        //0.75 multiplier
        if (barterValue == ItemInstance.BarterValue.Cheap)
        {
            value *= 0.75f;
        }
        //1.5 multiplier
        else if (barterValue == ItemInstance.BarterValue.Expensive)
        {
            value *= 1.5f;
        }

        return value;
    }

    /// <summary>
    /// CalculateGlimmersNeeded must run first because it sets totalGlimmersNeeded, using the
    /// lifetime total from before this gain. Below the remaining requirement, glimmers just
    /// accumulate with no refresh or note. Otherwise the pool is divided by the cost. With a cost
    /// of 3, 2 held and 5 new, 7 / 3 gives 2 delusions and 1 glimmer is kept.
    /// </summary>
    public void IncreaseGlimmers(int newGlimmers, bool popupStacks = false, bool hasAudio = true)
    {
        int glimmersNeeded = CalculateGlimmersNeeded();
        
        if(glimmersNeeded < 1)
        {
            Debug.LogError("Glimmers Needed should always be 1 or more, but is " + glimmersNeeded);
        }

        if(newGlimmers < glimmersNeeded)
        {
            characterStats.glimmers += newGlimmers;
            characterStats.totalGlimmersGained += newGlimmers;
        }
        else
        {
            characterStats.totalGlimmersGained += newGlimmers;
            int totalGlimmersAvailable = characterStats.glimmers + newGlimmers;

            //Delusion to glimmer conversion
            int amountOfDelusionsToGain = Mathf.FloorToInt(totalGlimmersAvailable / totalGlimmersNeeded); 
            characterStats.delusions += amountOfDelusionsToGain;
            characterStats.totalDelusions += amountOfDelusionsToGain;
            
            int newGlimmersValue = totalGlimmersAvailable - Mathf.FloorToInt(amountOfDelusionsToGain * totalGlimmersNeeded);
            characterStats.glimmers = newGlimmersValue;



            RefreshStats();

            Sprite stackSprite;
            string additionalStackString;

            if (amountOfDelusionsToGain > 0)
            {
                stackSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemDelusion");
                additionalStackString = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_LEVEL_UP");
            }
            else
            {
                stackSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemGlimmer");
                additionalStackString = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_GLIMMER");
            }

            MonoSingleton<DelusionNote>.Instance.StartNewNote(stackSprite, additionalStackString, popupStacks);

            if (hasAudio)
            {
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.glimmerGet);
            }
        }
    }

    /// <summary>
    /// Raises the base cost by 1 past the first threshold total and by 2 past the second. With base
    /// 1 and thresholds {10, 30}, a lifetime total of 12 costs 2 and 31 costs 3. Returns the
    /// glimmers still missing and refreshes the bar fraction as a side effect.
    /// </summary>
    public int CalculateGlimmersNeeded()
    {
        totalGlimmersNeeded = baseGlimmersNeeded;

        int step1 = delusionThresholds[0] * baseGlimmersNeeded;
        int step2 = delusionThresholds[1] * baseGlimmersNeeded;

        if(characterStats.totalGlimmersGained > step2)
        {
            totalGlimmersNeeded = totalGlimmersNeeded + 2;
        }
        else if (characterStats.totalGlimmersGained > step1)
        {
            totalGlimmersNeeded = totalGlimmersNeeded + 1;
        }

        glimmersAsPercentage = (float)characterStats.glimmers / totalGlimmersNeeded;

        int actualGlimmersNeeded = totalGlimmersNeeded - characterStats.glimmers;

        if (actualGlimmersNeeded < 0)
        {
            Debug.LogError("actualGlimmersNeeded is equal to " + actualGlimmersNeeded);
        }

        return actualGlimmersNeeded;
    }

    /// <summary>
    /// Only reminds the player while the game state is RUNNING and at least one delusion is
    /// unspent.
    /// </summary>
    void CheckSpareDelusions()
    {
        //check if running
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING)
        {
            return;
        }

        if (characterStats.delusions > 0)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemDelusion", "NOTE_DELUSION_WAITING", false);
        }
    }

    public void LevelUpMight()
    {
        LevelUpCoreStat(CoreStats.Might);
    }
    public void LevelUpGuile()
    {
        LevelUpCoreStat(CoreStats.Guile);
    }
    public void LevelUpWisdom()
    {
        LevelUpCoreStat(CoreStats.Wisdom);
    }
    public void LevelUpPersona()
    {
        LevelUpCoreStat(CoreStats.Persona);
    }

    /// <summary>
    /// The order matches indices 0–3 of the core stat arrays used in RefreshStats and
    /// CheckStatsFull.
    /// </summary>
    public enum CoreStats
    {
        Might,
        Guile,
        Wisdom,
        Persona
    }

    /// <summary>
    /// Needs at least one delusion and a base stat below 10. On success it spends exactly one
    /// delusion, warns if Fatigue is active and refreshes the HUD. On failure it only logs, and
    /// nothing is spent.
    /// </summary>
    void LevelUpCoreStat(CoreStats statToIncrease)
    {
        if(characterStats.delusions < 1) //check you have delusions available
        {
            Debug.LogError("Trying to level up but Delusions are " + characterStats.delusions);
            return;
        }
        bool statIncreased = false;

        switch (statToIncrease)
        {
            case CoreStats.Might:
                if(characterStats.might.GetValue(false) < 10)
                {
                    characterStats.might.IncreaseCoreStat();
                    statIncreased = true;
                }
                break;
            case CoreStats.Guile:
                if(characterStats.guile.GetValue(false) < 10)
                {
                    characterStats.guile.IncreaseCoreStat();
                    statIncreased = true;
                }
                break;
            case CoreStats.Wisdom:
                if (characterStats.wisdom.GetValue(false) < 10)
                {
                    characterStats.wisdom.IncreaseCoreStat();
                    statIncreased = true;
                }
                break;
            case CoreStats.Persona:
                if (characterStats.persona.GetValue(false) < 10)
                {
                    characterStats.persona.IncreaseCoreStat();
                    statIncreased = true;
                }
                break;
            default:
                statIncreased = false;
                break;
        }

        if (statIncreased)
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("Stat levelled up: " + statToIncrease.ToString());
            characterStats.delusions -= 1;

            if (MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Fatigue"))
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("debuffFatigue", "NOTE_FATIGUE_LEVEL", false);
            }

            RefreshStats();
        }
        else
        {
            Debug.LogError("Failed to level up " + statToIncrease);
        }
    }
}
