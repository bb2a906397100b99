/*
 * Runs an enemy's melee, bow, spell and taunt actions. The public entry points (Attack,
 * RangedAttack, ReadyHealSpell, ReadyBuffSpell, Taunt) spend stamina, start an animation through
 * EnemyAnimator and mark the enemy busy in SharedAttackStuff. Animation callbacks then turn on
 * weapon colliders, release projectiles after a random delay, or end the action in AttackEndStuff,
 * which clears the busy flag and lets the enemy move again. Ranged actions move rangedState from
 * NotFiring to Readying to Fired and back. With hasComboAttack set, the end of one attack chains
 * into the next while the target stays in reach.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyCombat : MonoBehaviour
{
    /// <summary>
    /// When true, AttackTwo swings with weaponAttack2Clip instead of weaponClip.
    /// </summary>
    public bool hasDiffClipForAtk2;
    
    public GameObject weaponClip, weaponAttack2Clip;
    
    /// <summary>
    /// Cached from weaponClip in Start and refreshed with current damage and poison stats at the
    /// start of each swing.
    /// </summary>
    private EnemyWpnCollider wpnScript;
    private EnemyWpnCollider wpnScriptAttack2;

    public CombatantRangedPool rangedPool;

    /// <summary>
    /// Only bit 0 is set, so the mask covers layer 0 alone.
    /// </summary>
    public int viewLayerMask = 0b00000000000000000000000000000001; 

    [Header("Attack Variables")]
    public bool stopsToAttack;
    public bool hasComboAttack;
    [HideInInspector]
    public bool hasStrongAttack;
    
    [Header("Attack Data")]
    public bool isPerformingAction;
    /// <summary>
    /// Set only by a taunt and cleared by any other action, so the random choosers never pick a
    /// taunt twice in a row.
    /// </summary>
    bool justTaunted;

    [Header("Attack Range")]
    float attackRange = 4f;
    /// <summary>
    /// Vector3.Angle returns 0 to 180 degrees, so 90 accepts any target in the half-space in front
    /// of the enemy.
    /// </summary>
    float attackSpread = 90f;
    /// <summary>
    /// A 30 degree limit either side of forward gives a 60 degree cone for spells.
    /// </summary>
    float rangedSpread = 30f;
    
    // Publics
    
    public RangedFireState rangedState;
    /// <summary>
    /// TriggerSpellCast reads this to decide which spell to cast and at which target.
    /// </summary>
    public SpellType currentSpellType;
    
    // Privates.
    
    private EnemyStats myStats;
    private EnemyController controller;
    private EnemyAnimator animScript;
    
    // Start is called before the first frame update
    void Start()
    {
        myStats = GetComponent<EnemyStats>();
        controller = GetComponent<EnemyController>();
        animScript = GetComponent<EnemyAnimator>();
        
        wpnScript = weaponClip.GetComponent<EnemyWpnCollider>();
        if(wpnScript == null) 
                Debug.LogError(weaponClip.name + " Weapon Clip Script is null!");

        if(weaponAttack2Clip != null)
            wpnScriptAttack2 = weaponAttack2Clip.GetComponent<EnemyWpnCollider>();

        // Only enemies with no ranged attack get the strong melee attack. Without it, AttackStrong
        // returns without acting.
        if (controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_None)
        {
            hasStrongAttack = true;
        }
        else
        {
            hasStrongAttack = false;
        }

        ResetCombat();

    }


    public void ResetCombat()
    {
        rangedState = RangedFireState.NotFiring;
        isPerformingAction = false;
        justTaunted = false;
        animScript.ToggleAttackObjects(false);

    }

    // Update is called once per frame
    void Update()
    {
    }

    bool CheckCombatantIsIdle() // This gonna be a yikes.
    {
        if(myStats.enemyIsDying || isPerformingAction)
        {
            return false;
        }
        return true;
    }

    bool CheckCombatantIsReady(float staminaCost)
    {
        if(!CheckCombatantIsIdle())
        {
            return false;
        }

        if (!myStats.CheckEnoughStamina(staminaCost))
        {
            return false;
        }

        return true;
    }

    public void ReadyHealSpell()
    {
        // Heal and buff spells pay their stamina here, when readying. Bow and missile attacks pay
        // it later, on release.
        if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }

        animScript.OnReadySpell(SpellType.Heal);
        SharedAttackStuff(false, true, false);
        rangedState = RangedFireState.Readying;

    }

    public void ReadyBuffSpell()
    {
        if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }

        animScript.OnReadySpell(SpellType.Buff);
        SharedAttackStuff(false, true, false);

        rangedState = RangedFireState.Readying;

    }

    public void RangedAttack()
    {
        // The stamina check here only tests the amount. ReleaseBow or SpellRelease deducts it
        // after the release delay.
        if (!CheckCombatantIsReady(myStats.attackStaminaCost)) return;
        
        Debug.Log("Enemy is starting ranged attack");

        if(controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_Bow)
        {
            ReadyBow();
        }
        else if (controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_Spell)
        {
            ReadySpellMissile();
        }


    }

    void ReadyBow()
    {
        animScript.OnReadyBow();
        rangedState = RangedFireState.Readying;
        SharedAttackStuff(false, true, false);
        controller.myAudio.EnemyAudioBow(true);

    }

    void ReadySpellMissile()
    {
        animScript.OnReadySpell(SpellType.Missile);
        SharedAttackStuff(false, true, false);
        controller.myAudio.EnemyAudioSpell(true);
        rangedState = RangedFireState.Readying;
    }

    
    void CancelRanged()
    {
        animScript.OnCancelRanged();
    }

    /// <summary>
    /// Called when the draw animation is ready. The arrow leaves after a random 0.1 to 1.9 seconds.
    /// StopAllCoroutines first cancels any pending release, so only one is ever queued.
    /// </summary>
    public void BowIsReady()
    {
        float delay = Random.Range(0.1f, 1.9f);
        StopAllCoroutines(); 
        StartCoroutine(BowReleaseDelay(delay));

    }

    IEnumerator BowReleaseDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ReleaseBow();

    }

    void ReleaseBow()
    {
        // If the enemy started dying during the delay, nothing is fired and no stamina is spent.
        if (myStats.enemyIsDying) { return; }

        myStats.TryReduceStamina(myStats.attackStaminaCost);
        animScript.OnFireBow();
        rangedState = RangedFireState.Fired;
        controller.myAudio.EnemyAudioBow(false);
        ShootArrow();
    }


    

    public void SpellIsReady()
    {
        float delay = Random.Range(0.1f, 1.9f);
        StopAllCoroutines();
        StartCoroutine(SpellReleaseDelay(delay));
    }

    IEnumerator SpellReleaseDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        SpellRelease();

    }

    void SpellRelease()
    {
        if (myStats.enemyIsDying) { return; }

        controller.myAudio.EnemyAudioSpell(false);
        myStats.TryReduceStamina(myStats.attackStaminaCost);
        animScript.OnFireSpell();
    }

    /// <summary>
    /// Checks the target against the ranged cone before casting. A target outside the cone gets
    /// nothing, yet rangedState still becomes Fired.
    /// </summary>
    public void TriggerSpellCast()
    {
        switch (currentSpellType)
        {
            case SpellType.Missile:
                if (CheckTargetInSights(controller.targetEnemyObj))
                {
                    CastMissile();
                }
                break;
            case SpellType.Heal:
                if (CheckTargetInSights(controller.targetLowHealthFriendObj))
                {
                    CastHeal();
                }
                break;
            case SpellType.Buff:
                if (CheckTargetInSights(controller.targetFriendObj))
                {
                    CastBuff();
                }
                break;
        }

        rangedState = RangedFireState.Fired;

    }

    void ShootArrow()
    {
        ItemRarity myRarity = ItemRarity.Poor;
        // Level_2 gives Common arrows and Level_3 gives Fine ones. Every other level keeps the
        // Poor default.
        switch(controller.myLevel)
        {
            case EnemyController.CombatantLevel.Level_2:
                myRarity = ItemRarity.Common;
                break;
            case EnemyController.CombatantLevel.Level_3:
                myRarity = ItemRarity.Fine;
                break;
        }

        rangedPool.ShootArrow(controller.targetEnemyObj, myRarity, myStats.enemyDamage);
    }

    void CastMissile()
    {
        // A missile deals double damage, e.g. enemyDamage 10 gives 20. The base damage is passed
        // separately as well.
        int missileDamage = myStats.enemyDamage * 2;
        
        rangedPool.ShootMissile(controller.targetEnemyObj, missileDamage, myStats.enemyDamage, 0 , 0);
    }

    void CastBuff()
    {
        // The buff applies only when the friendly target carries an EnemyController.
        if (controller.targetFriendObj.GetComponent<EnemyController>() != null)
        {
            controller.targetFriendObj.GetComponent<EnemyController>().Spell_ApplyBuff();

        }
    }

    void CastHeal()
    {
        // A heal restores three times the enemy's damage, e.g. enemyDamage 7 heals 21.
        int healAmount = (int)(myStats.enemyDamage * 3f );

        if(controller.targetLowHealthFriendObj.GetComponent<EnemyController>() != null)
        {
            controller.targetLowHealthFriendObj.GetComponent<EnemyController>().Spell_ApplyHeal(healAmount);
        }
    }

    // MELEE ATTACK.
    // Varied options for different behavior (Attack 1 2 or 3).

    public void Attack()
    {
        // Both the idle state and the stamina are checked before any melee choice. Each attack
        // method also deducts its own stamina.
        if (!CheckCombatantIsReady(myStats.attackStaminaCost)) return;

        if (hasComboAttack)
        {
            DecideAttackCombo();
        }
        else
        {
            DecideAttack();
        }
    }

    void DecideAttack()
    {
        // choose is 0 to 99. Values 0–24 give AttackOne, 25–49 AttackTwo, 50–74 AttackStrong, and
        // 75–99 a taunt, or AttackOne right after a taunt. For example, 60 picks AttackStrong. If
        // the enemy has no strong attack, that roll does nothing.
        int choose = Random.Range(0, 100);
        Debug.Log(choose);

        if (choose < 25){
            AttackOne();
        }
        else if (choose < 50){
            AttackTwo();
        }
        else if (choose < 75){
            AttackStrong();
        }
        else {
            if (!justTaunted){
                Taunt();
            }
            else{
                AttackOne();
            }
        }

    }

    void DecideAttackCombo()
    {
        int choose = Random.Range(0, 100);

        // With integers 0 to 99, values 0–37 (38 of them) give AttackOne and 38–74 give
        // AttackStrong. AttackTwo is never chosen here and is reached only through the combo chain
        // in AttackOneEnded.
        if (choose < 37.5)
        {
            AttackOne();
        }
        else if (choose < 75)
        {
            AttackStrong();
        }
        else
        {
            if (!justTaunted)
            {
                Taunt();
            }
            else
            {
                AttackOne();
            }

        }
    }

    /// <summary>
    /// Shared setup for every action. It sets the busy flag that blocks new actions until
    /// AttackEndStuff runs. It cancels any pending bow or spell release coroutine. It stops
    /// movement when the enemy always stops to attack or the caller forces it. It also applies one
    /// tick of burn damage per action started while burning.
    /// </summary>
    void SharedAttackStuff(bool isTaunt, bool forceStand, bool isMelee)
    {
        isPerformingAction = true;
        controller.AIDebugMessage("isPerformingAction = true");
        StopAllCoroutines();
        animScript.ToggleAttackObjects(true);
        if (stopsToAttack | forceStand)
        {
            controller.StopMoving();
        }
        if (isMelee)
        {
            controller.myAnim.AttackWeaponOutCheck();
        }
        justTaunted = isTaunt;
        if (myStats.isBurned > 0)
        {
            myStats.EnemyTakesBuffDamage(myStats.burnPerSec);
        }
    }

    void AttackOne()
    {
        if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }

        animScript.OnAttack();
        SharedAttackStuff(false, false, true);
        controller.myAudio.EnemyAudioAttack();
    }

    void AttackTwo()
    {
        if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }

        animScript.OnAttackTwo();
        SharedAttackStuff(false, false, true);
        controller.myAudio.EnemyAudioAttack();
    }

    void AttackStrong()
    {
        // Checked before stamina, so an enemy without a strong attack pays nothing.
        if (!hasStrongAttack) { return; }

        // Costs 1.5 times a normal attack, e.g. a base cost of 20 costs 30.
        float staminaCost = myStats.attackStaminaCost * 1.5f;

        if (!myStats.TryReduceStamina(staminaCost)) { return; } // Returns true if enough stamina.

        SharedAttackStuff(false, false, true);
        controller.myAudio.EnemyAudioStrongAttack();
        animScript.OnAttackStrong();

    }

    // Publics after the privates
    public void Taunt()
    {
        // A taunt skips the stamina check and instead restores 50 stamina.
        Debug.Log("Enemy is taunting");
        SharedAttackStuff(true, false, false);
        controller.myAudio.EnemyAudioTaunt();
        animScript.OnAttackTaunt();
        myStats.IncreaseStamina(50f);
        // Recover some stamina after taunt.
    }

    // ANIMATIONS

    public void AttackOneStarted()
    {
        TriggerWeaponDamage();
    }

    public void AttackTwoStarted()
    {
        if (hasDiffClipForAtk2)
        {
            TriggerWeaponDamageAltAttack();
        }
        else
        {
        TriggerWeaponDamage();
        }
    }

    public void AttackStrongStarted()
    {
        TriggerWeaponDamage();
    }

    internal void TauntStarted()
    {
    }

    /// <summary>
    /// Ends any action: clears the busy flag, resumes movement, resets rangedState and hides attack
    /// objects.
    /// </summary>
    void AttackEndStuff()
    {
        isPerformingAction = false;
        controller.StartMoving();
        rangedState = RangedFireState.NotFiring;
        animScript.ToggleAttackObjects(false);

    }

    internal void TauntEnded()
    {
        AttackEndStuff();
    }

    public void AttackOneEnded()
    {
        // A dying enemy returns before AttackEndStuff, so it stays marked as busy.
        if (myStats.enemyIsDying) { return; }

        AttackEndStuff();

        // Combo chain: AttackOne leads to AttackTwo, and AttackTwo leads to AttackStrong. Each
        // link runs only if the target is still in melee reach, and each link pays its own
        // stamina.
        if (hasComboAttack)
        {
            if (CheckTargetInRange())
            {
                AttackTwo();
            }
        }
    }

    public void AttackTwoEnded()
    {
        if (myStats.enemyIsDying) { return; }

        AttackEndStuff();
        if (hasComboAttack)
        {
            if (CheckTargetInRange())
            {
                AttackStrong();
            }

        }
    }

    public void AttackStrongEnded()
    {
        AttackEndStuff();


    }

    public void BowAttackEnded()
    {
        AttackEndStuff();

    }

    public void SpellAttackEnded()
    {
        AttackEndStuff();
        // Spell effects are turned off only when the spell animation ends.
        animScript.DeactivateAllArray(animScript.spellCastFX);

    }


    // For use with animations.
    void TriggerWeaponDamage()
    {
        // Activates the collider and copies the current damage and poison values at each swing, so
        // stat changes since the last swing take effect. The hit list is cleared so the new swing
        // starts fresh.
        weaponClip.SetActive(true);

        wpnScript.damage = myStats.enemyDamage;
        wpnScript.chanceOfPoisonDecimal = myStats.chanceOfPoisonDecimal;
        wpnScript.poisonTimer = myStats.poisonDuration;
        wpnScript.ClearHitList();
    }

    void TriggerWeaponDamageAltAttack()
    {
        if (weaponAttack2Clip == null)
            Debug.LogError("enemy has no alt attack CLIP.");

        weaponAttack2Clip.SetActive(true);
        
        // Mirrors TriggerWeaponDamage for the collider cached from weaponAttack2Clip in Start.
        wpnScriptAttack2.damage = myStats.enemyDamage;
        wpnScriptAttack2.chanceOfPoisonDecimal = myStats.chanceOfPoisonDecimal;
        wpnScriptAttack2.poisonTimer = myStats.poisonDuration;
        wpnScriptAttack2.ClearHitList();
    }

    // Tests weapon range.

    
    bool CheckTargetInRange()
    {
        // Only the enemy target is tested. With no target the check is false.
        GameObject target;

        if (controller.targetEnemyObj != null)
        {
            target = controller.targetEnemyObj;
        }
        else
        {
            return false;
        }

        bool check = false;

        float targetAngle = Vector3.Angle(target.transform.position - transform.position, transform.forward);
        float targetDist = Vector3.Distance(target.transform.position, transform.position);

        // Both limits must hold. A target 3 units away at 45 degrees passes. One 5 units straight
        // ahead fails on distance. The debug line shows only in the editor.
        if (targetAngle <= attackSpread && targetDist <= attackRange)
        {
            Debug.DrawLine(transform.position, target.transform.position, Color.yellow);
            check = true;
        }
        else
        {
            check = false;
        }


        return check;
    }

    // Tests whether the target lies within the ranged spread.


    bool CheckTargetInSights(GameObject obj)
    {
        GameObject target;

        if (obj != null)
        {
            target = obj;
        }
        else
        {
            return false;
        }

        bool check = false;

        // Only the angle is tested here, not distance, so a target at any range inside the cone
        // counts as in sights.
        float targetAngle = Vector3.Angle(target.transform.position - transform.position, transform.forward);

        if (targetAngle <= rangedSpread)
        {
            Debug.DrawLine(transform.position, target.transform.position, Color.yellow);
            check = true;
        }
        else
        {
            check = false;
        }


        return check;
    }


    // ENUMS

    public enum RangedFireState {NotFiring, Readying, Fired }
    /// <summary>
    /// Missile targets the enemy, Heal targets the low-health friend, and Buff targets the friend
    /// object.
    /// </summary>
    public enum SpellType { Missile, Heal, Buff }
}
