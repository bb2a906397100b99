/*
 * Holds an enemy's health, stamina, damage and timed status effects, and drives its death fade.
 * Awake stores the inspector values as bases, and Start (or ResetStatsOnSpawn) scales them by the
 * controller's level. A once-per-second CalculateBuffs tick counts down the poison, slow, buff and
 * burn counters, applies poison damage and swaps buffed stats in and out. Damage enters through
 * EnemyTakesDamage or EnemyTakesBuffDamage, and either one calls Die when health reaches zero.
 * StartDeath then fades the meshes and hands off to the controller's OnDeath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyStats : MonoBehaviour
{
    [Header("Health. Most stats: Lvl2 150%, lvl3 200%")]
    public int maxHealth = 100;
    public int currentHealth { get; private set; }
    /// <summary>
    /// Levelled max health before any buff. BuffCombatantStats scales from this value and restores
    /// it.
    /// </summary>
    private int defaultMaxHealth;


    [Header("Damage")]
    public int enemyDamage = 8;
    /// <summary>
    /// Levelled damage before any buff. It is the reference for the buffed damage and for restoring
    /// it.
    /// </summary>
    private int defaultDamage;
    /// <summary>
    /// These keep the unlevelled inspector values, so levelling again on respawn starts from them
    /// and multipliers never stack.
    /// </summary>
    private int baseMaxHealth, baseMaxStamina, baseDamage;
    private float baseStamRegen;

    [Header("Stamina")]
    public int maxStamina = 100;
    public float stamRegenPerSec = 20;
    public float currentStamina;
    public float attackStaminaCost = 30;

    [Header("Poison (0.3 = 30% chance of poison")]
    public float chanceOfPoisonDecimal = 0;
    public int poisonDuration = 10;

    [Header("Debuffs")]
    public int isPoisoned = 0;
    public int isSlowed = 0;
    public int isBurned = 0;
    public int isBuffed;
    [HideInInspector]
    public int poisonPerSec;
    [HideInInspector]
    public int burnPerSec;
    [HideInInspector]
    public float speedMultiplier = 0.6f;
    /// <summary>
    /// Set after each buff or unbuff is applied. The buff branch clears it again every tick, so the
    /// unbuff step runs only once after a buff ends.
    /// </summary>
    bool buffJustChanged = false;

    [Header("Other")]
    public float deathTime = 1;
    public GameObject particleBlood;
    int statInt;

    public bool enemyIsDying = false;


    EnemyController controller;
    EnemyAnimator animator;

    private string noteText;
    private Sprite noteSprite;

    private void Awake()
    {
        // Awake runs before Start, so the bases are captured before CalculateLevelledStats
        // overwrites the public fields.
        baseMaxHealth = maxHealth;
        baseMaxStamina = maxStamina;
        baseDamage = enemyDamage;
        baseStamRegen = stamRegenPerSec;
    }

    private void Start()
    {
        controller = GetComponent<EnemyController>();
        animator = GetComponent<EnemyAnimator>();

        // controller must already be assigned, because LevelMultiplier reads controller.myLevel.
        CalculateLevelledStats();


    }

    void Update()
    {
        // While the game is paused, stamina does not regenerate.
        if (Time.timeScale == 0)
            return;

        CalculateStaminaRegen();
    }

    private void OnEnable()
    {
        // Any running fade or death timer is cancelled, and the enemy fades back to full alpha
        // over one second.
        StopAllCoroutines();
        StartCoroutine(FadeMaterialAlpha(1, 1));
        // The status tick starts one second after enabling and repeats every second. OnDisable
        // cancels it, so re-enabling never leaves two repeats running.
        InvokeRepeating("CalculateBuffs", 1, 1);
        
    }


    void OnDisable()
    {
        CancelInvoke("CalculateBuffs");
    }

    /// <summary>
    /// Needs Start to have run first so that controller is set. It refills health and stamina and
    /// clears every status counter and the dying flag.
    /// </summary>
    public void ResetStatsOnSpawn()
    {
        enemyIsDying = false;
        CalculateLevelledStats();
        currentHealth = maxHealth;
        currentStamina = maxStamina;
        isPoisoned = 0;
        isSlowed = 0;
        isBurned = 0;
        isBuffed = 0;
        buffJustChanged = false;
    }

    private void CalculateLevelledStats()
    {
        // Example: a base max health of 100 becomes 150 at Level_2 and 200 at Level_3. Any other
        // level keeps 100.
        maxHealth = (int)LevelMultiplier(baseMaxHealth, 1.5f, 2.0f);
        maxStamina = (int)LevelMultiplier(baseMaxStamina, 1.5f, 2.0f);
        enemyDamage = (int)LevelMultiplier(baseDamage, 1.5f, 2.0f);
        // The regen multipliers are gentler. A base of 20 per second gives 24 at Level_2 and 26 at
        // Level_3.
        stamRegenPerSec = LevelMultiplier(baseStamRegen, 1.2f, 1.3f);
        LevelMultiplier(maxStamina, 1.2f, 1.3f);

        currentHealth = maxHealth;
        currentStamina = maxStamina;

        // The defaults are taken after levelling, so buffs scale the levelled values.
        defaultDamage = enemyDamage;
        defaultMaxHealth = maxHealth;
    }

    public float LevelMultiplier(float num, float mult2, float mult3)
    {
        switch (controller.myLevel)
        {
            case EnemyController.CombatantLevel.Level_2:
                num *= mult2;
                break;

            case EnemyController.CombatantLevel.Level_3:
                num *= mult3;
                break;
        }

        return num;
    }

    /// <summary>
    /// The int overload truncates its result. A damage of 9 at Level_2 gives 13.5, which becomes
    /// 13.
    /// </summary>
    public float LevelMultiplier(int num, float mult2, float mult3)
    {
        float tempNum = num;
        switch (controller.myLevel)
        {
            case EnemyController.CombatantLevel.Level_2:
                tempNum *= mult2;
                break;

            case EnemyController.CombatantLevel.Level_3:
                tempNum *= mult3;
                break;
        }

        return (int)tempNum;
        
    }


    void CalculateStaminaRegen()
    {
        // Once stamina is at max it is not touched. Otherwise regen is scaled per frame, for
        // example 20 per second at 60 fps adds about 0.33 each frame.
        if (currentStamina >= maxStamina)
            return;

        float amount = Time.deltaTime * stamRegenPerSec;
        currentStamina += amount;
        currentStamina = Mathf.Clamp(currentStamina, 0, maxStamina);
    }

    void CalculatePoisonPerSec(int timer)
    {
        // Integer math spreads one fifth of max health over the timer. Health 100 with a timer of
        // 10 gives 2 per second, and a timer of 30 gives 0. The timer must not be zero.
        int totalPoisonDamage = maxHealth / 5;
        poisonPerSec = totalPoisonDamage / timer;
    }

    void CalculateBurnPerSec()
    {
        // Example: max health 100 gives 5 per second.
        burnPerSec = maxHealth / 20;
    }

    /// <summary>
    /// Runs once per second through InvokeRepeating. Poison damage lands before its counter drops,
    /// so a timer of 10 deals 10 ticks of damage.
    /// </summary>
    void CalculateBuffs()
    {
        if (isPoisoned > 0)
        {
            EnemyTakesBuffDamage(poisonPerSec);
            isPoisoned--;
            // The clamp caps long timers: a counter set to 80 drops to 79 and is then cut to 50.
            isPoisoned = Mathf.Clamp(isPoisoned, 0, 50);
        }

        if (isSlowed > 0)
        {
            isSlowed--;
            isSlowed = Mathf.Clamp(isSlowed, 0, 50);
        }

        // While the counter is positive the buff is reapplied every tick, and clearing the flag
        // lets the next tick apply it again. The first tick at zero restores the defaults once.
        if (isBuffed > 0)
        {
            isBuffed--;
            isBuffed = Mathf.Clamp(isBuffed, 0, 50);
            BuffCombatantStats(true);
            buffJustChanged = false;
        }
        else
        {
            BuffCombatantStats(false);
            
        }

        if (isBurned > 0)
        {
            isBurned--;
            isBurned = Mathf.Clamp(isBurned, 0, 50);
            // Burn only counts down and logs here; no burn damage is applied in this tick.
            controller.AIDebugMessage("isBurned: " + isBurned);
        }


    }

    void BuffCombatantStats(bool isActive)
    {
        
        // Blocks repeated unbuffing. The buff path resets this flag from CalculateBuffs.
        if (buffJustChanged) //only activate buff once per run
            return;
        
        //Buff or not based on bool
        if (isActive)
        {
            // Example: a default of 100 health and 8 damage becomes 130 health and 12 damage.
            float tempNum = defaultMaxHealth * 1.3f;
            maxHealth = (int)tempNum;
            tempNum = defaultDamage * 1.5f;
            enemyDamage = (int)tempNum;
            animator.ActivateBuffFX(true);
        }
        else
        {
            maxHealth = defaultMaxHealth;
            enemyDamage = defaultDamage;

            // After unbuffing, health above the restored max is cut down, for example from 125 to
            // 100.
            if (currentHealth > defaultMaxHealth)
            {
                
                currentHealth = Mathf.Clamp(currentHealth, 0, defaultMaxHealth);
            }

            animator.ActivateBuffFX(false);
        }

        buffJustChanged = true;

        
        
        
    }



    public float ReturnHalfStamina()
    {
        // maxStamina is an int, so this divides before converting: 101 gives 50.
        return maxStamina / 2;
    }

    public float ReturnMostOfStamina()
    {
        return maxStamina * .75f;
    }

    public bool CheckEnoughStamina(float staminaCost)
    {
        
        
        // The check is strict, so 30 stamina against a cost of 30 fails.
        if (currentStamina > staminaCost)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stamina is spent only if the check passes. Otherwise nothing changes and false is returned.
    /// </summary>
    public bool TryReduceStamina(float staminaCost)
    {

        if (CheckEnoughStamina(staminaCost))
        {
            ReduceStamina(staminaCost);
            return true;
        }

        return false;
    }


    void ReduceStamina(float amount)
    {
        currentStamina -= amount;

        currentStamina = Mathf.Clamp(currentStamina, 0, maxStamina);
    }

    public void IncreaseStamina(float amount)
    {
        currentStamina += amount;
        currentStamina = Mathf.Clamp(currentStamina, 0, maxStamina);
    }

    public bool CanTakeDamage()
    {
        // Enemies of the CannotFight type and dying enemies ignore all damage and debuffs.
        if (controller.hostileType == EnemyController.HostileType.CannotFight)
            return false;

        if (enemyIsDying)
            return false;

        return true;
    }


    public void ApplyPoison(int timer)
    {
        if(CanTakeDamage() == false)
            return;

        // A running poison is not refreshed or stacked. A new one starts only after the counter
        // reaches zero.
        if (isPoisoned <= 0)
        {
            Debug.Log("ENEMY DEBUFF: POISON. Timer value:" + timer);
            CalculatePoisonPerSec(timer);
            isPoisoned = timer;
        }
    }


    public void ApplySlow(float multiplier)
    {
        Debug.Log("isSlowed: " + isSlowed + "multiplier:" + multiplier + "CanTakeDamage():" + CanTakeDamage());
        if (CanTakeDamage() == false)
            return;
        
        if (isSlowed <= 0)
        {
            Debug.Log("ENEMY DEBUFF: SLOW"); 
            isSlowed = 6;
            // The slow always lasts 6 ticks, and the multiplier is kept between 0.3 and 0.6, so
            // 0.1 becomes 0.3.
            multiplier = Mathf.Clamp(multiplier, .3f, .6f);
            speedMultiplier = multiplier;
        }
    }

    public void ApplyBurn(int timer)
    {
        if(CanTakeDamage() == false)
            return;

        if (isBurned <= 0)
        {
            Debug.Log("ENEMY DEBUFF: BURN:" + timer);
            CalculateBurnPerSec();
            isBurned = timer;
        }
    }

    public void ApplyBuff(int timer)
    {
        
        // Unlike the debuffs, this does not check CanTakeDamage. A running buff is not extended.
        if (isBuffed <= 0)
        {
            Debug.Log("ENEMY BUFF");
            isBuffed = timer;
        }
    }

    public void ApplyHeal(int amount)
    {
        
        currentHealth += amount;
        // The lower bound of 1 means a heal never leaves health below 1, even when the amount is
        // negative.
        currentHealth = Mathf.Clamp(currentHealth, 1, maxHealth);
        Debug.Log(transform.name + " takes " + amount + " HEALING");

        
    }

    public void EnemyTakesBuffDamage(int damage)
    {
        if (CanTakeDamage() == false)
            return;
        

        Debug.Log("enemy takes buff damage");
        currentHealth -= damage;
        Debug.Log(transform.name + " takes " + damage + " BUFF damage.");
        // Refreshes the health display for tick damage on every tick, whatever displayUI would be.
        MonoSingleton<DelusionGUI>.Instance.DisplayEnemyHealth_BuffDamage(this);

        if (currentHealth <= 0)
        {
            
            Die(false);
        }
    }

    /// <summary>
    /// Returns false only when the enemy cannot take damage. Otherwise it applies the damage and
    /// returns true, even if the enemy dies.
    /// </summary>
    public bool EnemyTakesDamage(int damage, bool displayUI, bool isPlayer, EnemyController agressorController)
    {
        if (CanTakeDamage() == false)
            return false;

        // The blood effect spawns before any damage scaling, so it appears even when the damage is
        // 0.
        Instantiate(particleBlood, transform.position, Quaternion.identity);

        //Enemy takes extra damage if player is attacking unaware
        if(controller.ReturnInCombat() != EnemyController.CombatModes.InCombat)
        {

            // An enemy that is not in combat takes double damage, or four times the damage from
            // the player with a dagger equipped. Example: 10 becomes 20 or 40.
            if (MonoSingleton<DelusionPlayerWeapons>.Instance.CheckDaggerEquipped() && isPlayer)
            {
                damage *= 4;
            }
            else
            {
                damage *= 2;
            }

        }

       





        currentHealth -= damage;
        Debug.Log(transform.name + " takes " + damage + " damage.");

        // Hostility turns on the attacker: the player, or the aggressor controller when one is
        // passed.
        if (isPlayer)
        {
            controller.myDetector.ForceHostileToPlayer();
        }
        else if (agressorController != null)
        {
            controller.myDetector.ForceHostileToAggressor(agressorController);
        }

        //If passive, become aggressive.
        if (controller.hostileType == EnemyController.HostileType.Passive)
        {
            // A Passive enemy that is hit enters combat and stays Aggressive from then on.
            controller.CombatMode(EnemyController.CombatModes.InCombat);
            controller.ChangeHostileType(EnemyController.HostileType.Aggressive);
        }

        if (currentHealth <= 0)
        {
            Die(isPlayer);
        }
        else if (damage != 0)
        {
            // The hurt animation plays only on a non-lethal hit that deals damage.
            animator.OnDamage();
        }

        Debug.Log("[ENEMY TAKING DAMAGE]. DisplayUI = " + displayUI);
        if (displayUI)
            MonoSingleton<DelusionGUI>.Instance.DisplayEnemyHealth(this);


        return true;
    }

    /// <summary>
    /// The enemyIsDying check makes this run once per life. Only ResetStatsOnSpawn clears the flag
    /// again.
    /// </summary>
    public virtual void Die(bool killedByPlayer)
    {
        // return if enemy is already dying
        if (enemyIsDying) return;

        animator.OnDeath();
        controller.myAudio.EnemyAudioDie();


        Debug.Log(transform.name + "died. Killed by player: " + killedByPlayer);
        MonoSingleton<DelusionNote>.Instance.ConsoleLine(transform.name + "died. Killed by player: " + killedByPlayer);

        // Setting the flag here makes CanTakeDamage reject all further hits and debuffs.
        enemyIsDying = true;

        //Change faction works if killed by player
        if (killedByPlayer && controller.deathGivesReputation)
        {
            // A player kill lowers the standing with this enemy's own faction by 1 and raises it
            // by 1 with each listed enemy faction.
            MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(controller.myFaction, -1);
            if (controller.enemyFactions != null)
            {
                foreach (Factions f in controller.enemyFactions)
                {
                    MonoSingleton<DelusionRegions>.Instance.ChangeFactionAllegiance(f, 1);
                }
            }

        }

    }


    /// <summary>
    /// Runs the fade to invisible and a shorter timer in parallel. Each one calls
    /// controller.OnDeath while the enemy is still dying.
    /// </summary>
    public void StartDeath()
    {

        StartCoroutine(FadeMaterialAlpha(0, deathTime));
        StartCoroutine(DeathTimer());

    }


    IEnumerator DeathTimer()
    {
        // Example: a deathTime of 1 calls OnDeath after about 0.33 seconds, before the fade ends.
        float waitTime = deathTime / 3;
        yield return new WaitForSeconds(waitTime);
        if (enemyIsDying)
        {
            controller.OnDeath();
        }
        
        
    }

    IEnumerator FadeMaterialAlpha(float aValue, float aTime)
    {
        SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();


        float elapsedTime = 0;
        // elapsedTime runs from 0 to 1 over about aTime seconds.
        while (elapsedTime < 1)
        {
            foreach (SkinnedMeshRenderer rend in renderers)
            {

                // Each frame lerps from the current alpha rather than the starting one, so the
                // fade eases toward the target. The RGB is reset to white.
                float currentAlpha = (rend.material.color.a);
                Color color = new Color(1, 1, 1, Mathf.Lerp(currentAlpha, aValue, elapsedTime));
                rend.material.color = color;
            }

            elapsedTime += Time.deltaTime / aTime;
            yield return null;
        }

        // The fade started by OnEnable also ends here, so it calls OnDeath too if the enemy is
        // dying by then.
        if (enemyIsDying)
        {
            controller.OnDeath();
        }
    }
}
