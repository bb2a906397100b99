/*
 * Drives an enemy's Animator and the visibility of its equipment and effect objects from the state
 * held by its EnemyController and stats. Awake caches sibling components and the animator, then
 * SetupEquipment shows the melee weapon, bow or spellbook and accessories matching the
 * controller's level and attack types; ResetAnimations runs it again. Each frame Update feeds
 * agent speed into locomotion and, when enabled, blends the combat, passive and holster layers
 * toward their targets. The public On methods set animator triggers, and most of them do nothing
 * once the enemy is dying. Coroutines drop the damage layer after a delay and switch on the idle
 * look after a wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAnimator : MonoBehaviour
{
    /// <summary>
    /// Damping time in seconds passed to SetFloat, so speedPercent eases toward each new value
    /// instead of jumping.
    /// </summary>
    const float locomotionAnimationSmoothTime = 0.1f;
    /// <summary>
    /// Fetched from the same GameObject in Awake; Update reads both controller and agent every
    /// frame.
    /// </summary>
    EnemyController controller;
    UnityEngine.AI.NavMeshAgent agent;
    /// <summary>
    /// Overwritten in Awake: taken from modelOfAnimator when that is set, otherwise the first
    /// Animator found in children.
    /// </summary>
    public Animator animator;
    public GameObject modelOfAnimator;

    [Header("Combat Stance")]
    public bool enemyHasCombatStance;
    /// <summary>
    /// Kept in step with the weaponOut animator bool by WeaponAway and WeaponOut;
    /// AttackWeaponOutCheck reads it.
    /// </summary>
    public bool weaponIsOut;
    public bool hasAlternateIdleLookAnim;
    [Header("Levelled Weapons. [0] = lvl1, [1] = lvl2 etc")]
    public GameObject[] meleeWpnsOut;
    public GameObject[] meleeWpnsHolstered;
    public GameObject[] rangedWpn;
    public GameObject[] spellBook;
    [Header("Spells. [0] = Green, [1] = Blue, [2] = Red")]
    public GameObject[] spellCastFX; 
    [Header("Buffs. [0] = Heal, [1] = Buff")]
    public GameObject[] spellBuffFX;
    public ParticleSystem constantBuffFX;

    [Header("Other levelled accessories")]
    public GameObject[] level1_items;
    public GameObject[] level2_items;
    public GameObject[] level3_items;

    [Header("Gameobjects Active When Attacking")]
    public GameObject[] onWhenAttacking;
    public GameObject[] offWhenAttacking;

    [Header("Other Info")]
    public float onDamageFadeTimer = 0.5f; // how long the DAMAGE layer lasts

    protected EnemyCombat combat;
    protected EnemyStats stats;

    /// <summary>
    /// Current layer weights, each clamped to 0..1; combat and passive move at one unit per second,
    /// holster at five.
    /// </summary>
    private float combatLayerWeight = 0;
    private float passiveLayerWeight = 0;
    private float holsterLayerWeight = 0;
    /// <summary>
    /// True from ActivateHolsterAnim until HolsterComplete, ResetAnimations, death or the
    /// three-second safety stop; while true the holster layer rises.
    /// </summary>
    private bool isHolstering;
    /// <summary>
    /// Builds up while the holster layer weight is above zero and forces isHolstering off once past
    /// three seconds.
    /// </summary>
    private float holsterStopTimer = 0;

    void Awake()
    {
        controller = GetComponent<EnemyController>();
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        if (modelOfAnimator != null)
        { animator = modelOfAnimator.GetComponent<Animator>(); } else
        { animator = GetComponentInChildren<Animator>(); }
        

        combat = GetComponent<EnemyCombat>();
        stats = GetComponent<EnemyStats>();

        // The animator must already be assigned above, both for this call and for SetupEquipment,
        // which also sets animator bools.
        if (hasAlternateIdleLookAnim) { animator.SetBool("altLook", true); }
        SetupEquipment();
    }

    protected virtual void Update()
    {
        // Ratio of actual to maximum agent speed; for example, velocity 1.75 with speed 3.5 gives
        // 0.5, and when not running half of that, 0.25, is sent.
        float speedPercent = agent.velocity.magnitude / agent.speed;
        if (controller.isRunning) { animator.SetFloat("speedPercent", speedPercent, locomotionAnimationSmoothTime, Time.deltaTime); }
        else { animator.SetFloat("speedPercent", speedPercent / 2, locomotionAnimationSmoothTime, Time.deltaTime); }

        if (enemyHasCombatStance) { CalculateCombatStance();}
        // Holster blending runs only for enemies that must unholster before melee; other enemies
        // never touch layer 3.
        if (controller.meleeAttacks == EnemyController.MeleeAttacks.Melee_NeedsUnholster) { CalculateHolsterStance();}
    }

    /// <summary>
    /// Melee starts holstered for Melee_NeedsUnholster enemies and drawn otherwise. At most one of
    /// bow or spellbook is shown, chosen by rangedAttacks; any other ranged setting hides both.
    /// </summary>
    void SetupEquipment()
    {
        // melee
        if (controller.meleeAttacks == EnemyController.MeleeAttacks.Melee_NeedsUnholster)
        {
            WeaponAway();
        }
        else
        {
            WeaponOut();
        }

        // ranged
        bool bowActive = false;
        bool spellActive = false;

        if (controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_Bow) { bowActive = true; }
        else if (controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_Spell) { spellActive = true; }

        ToggleEquipLevel(rangedWpn, bowActive);
        ToggleEquipLevel(spellBook, spellActive);

        // misc items across all levels
        ToggleAccessories();

        // attack objects
        ToggleAttackObjects(false);
}

    /// <summary>
    /// Hides the other two level arrays before showing the current one, so an object listed under
    /// two levels still ends up visible. A level outside these three cases changes nothing.
    /// </summary>
    void ToggleAccessories()
    {
        switch (controller.myLevel)
        {
            case EnemyController.CombatantLevel.Level_1:
                ToggleArray(level2_items, false);
                ToggleArray(level3_items, false);
                ToggleArray(level1_items, true);
                break;
            case EnemyController.CombatantLevel.Level_2:
                ToggleArray(level1_items, false);
                ToggleArray(level3_items, false);
                ToggleArray(level2_items, true);
                break;
            case EnemyController.CombatantLevel.Level_3:
                ToggleArray(level1_items, false);
                ToggleArray(level2_items, false);
                ToggleArray(level3_items, true);
                break;
        }
    }

    /// <summary>
    /// Swaps two sets: true shows onWhenAttacking and hides offWhenAttacking, and false does the
    /// reverse.
    /// </summary>
    public void ToggleAttackObjects(bool isActive)
    {
        foreach (GameObject go in onWhenAttacking)
        {
            go.SetActive(isActive);
        }

        foreach (GameObject go in offWhenAttacking)
        {
            go.SetActive(!isActive);
        }
    }

    /// <summary>
    /// A missing array or an empty slot is skipped.
    /// </summary>
    void ToggleArray(GameObject[] array, bool isActive)
    {
        if (array == null) { return; }

        foreach (GameObject obj in array)
        {
            if (obj != null)
            {
                obj.SetActive(isActive);
            }
        }
    }

    /// <summary>
    /// Shows the entry for the controller's level and hides the rest. Slots 0 to 2 are first all
    /// deactivated; then Level_2 uses slot 1 and Level_3 uses slot 2 when present. Example: Level_3
    /// with a two-element array has no slot 2, so slot 0 takes isActive. Passing false leaves every
    /// slot hidden.
    /// </summary>
    void ToggleEquipLevel(GameObject[] arrayToToggle, bool isActive)
    {
        if (arrayToToggle == null) { return; }
        if (arrayToToggle.Length < 1) { return; }

        // Set only when a level-specific slot was used, which suppresses the slot 0 fallback
        // below.
        bool itemExists = false;

        // disable all items
        if (arrayToToggle[0] != null) { arrayToToggle[0].SetActive(false); }
        if (arrayToToggle.Length > 1 && arrayToToggle[1] != null) { arrayToToggle[1].SetActive(false); }
        if (arrayToToggle.Length > 2 && arrayToToggle[2] != null) { arrayToToggle[2].SetActive(false); }

        // if no items exist beyond level 1, then only level 1 exists
        switch (controller.myLevel)
        {
            case EnemyController.CombatantLevel.Level_2:
                if (arrayToToggle.Length > 1 && arrayToToggle[1] != null)
                {
                    arrayToToggle[1].SetActive(isActive);
                    itemExists = true;
                }
                break;
            case EnemyController.CombatantLevel.Level_3:
                if (arrayToToggle.Length > 2 && arrayToToggle[2] != null)
                {
                    arrayToToggle[2].SetActive(isActive);
                    itemExists = true;
                }
                break;
        }

        // Fallback for Level_1, for any other level, and for levels whose slot is missing or null.
        if (itemExists == false && arrayToToggle[0] != null) { arrayToToggle[0].SetActive(isActive); }
    }

    /// <summary>
    /// Maps the spell type to a fixed slot and shows only that slot in the given array; any other
    /// spell type changes nothing.
    /// </summary>
    public void ActivateSpellEffect(EnemyCombat.SpellType spell, GameObject[] array)
    {
        switch (spell)
        {
            case EnemyCombat.SpellType.Missile:
                ToggleSpellEffect(array, 2);
                break;
            case EnemyCombat.SpellType.Heal:
                ToggleSpellEffect(array, 0);
                break;
            case EnemyCombat.SpellType.Buff:
                ToggleSpellEffect(array, 1);
                break;
        }
    }

    /// <summary>
    /// Walks the whole array: the chosen index is activated and its SpellEffect, if present, is
    /// started, and every other non-null entry is hidden. An index past the end matches nothing, so
    /// everything is hidden.
    /// </summary>
    void ToggleSpellEffect(GameObject[] array, int arrayNum)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (i == arrayNum)
            {
                array[i].SetActive(true);

                // activate any effects
                if (array[i].GetComponent<SpellEffect>() != null)
                {
                    array[i].GetComponent<SpellEffect>().StartEffect();
                }
            }
            else if (array[i] != null)
            {
                array[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides every non-null entry; ResetAnimations uses it for spell effects and OnDeath for
    /// weapons.
    /// </summary>
    public void DeactivateAllArray(GameObject[] array)
    {

        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] != null) { array[i].SetActive(false); }
        }
    }

    /// <summary>
    /// The GameObject is activated before Play and deactivated after Stop, so the particle system
    /// is never left playing on a hidden object.
    /// </summary>
    public void ActivateBuffFX(bool isActive)
    {
        // BUFFS - ALLIES ONLY
        if (constantBuffFX == null) { return; }

        // activate if a buff being applied, or something then disables...
        // .. the aura effect, that we dont want it to disable
        if (isActive == true)
        {
            constantBuffFX.gameObject.SetActive(true);
            constantBuffFX.Play();
        }
        else
        {
            constantBuffFX.Stop();
            constantBuffFX.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves layers 0 and 2 in opposite directions at one unit per second: in combat layer 0 rises
    /// and layer 2 falls, out of combat the reverse, so a full switch takes about a second. While
    /// dying, the weights snap to combat 1 and passive 0.
    /// </summary>
    void CalculateCombatStance()
    {
        if (controller.myStats.enemyIsDying)
        {
            combatLayerWeight = 1;
            passiveLayerWeight = 0;
        }
        else if (controller.ReturnInCombat() == EnemyController.CombatModes.InCombat)
        {
            combatLayerWeight += Time.deltaTime;
            passiveLayerWeight -= Time.deltaTime;
        }
        else
        {
            combatLayerWeight -= Time.deltaTime;
            passiveLayerWeight += Time.deltaTime;
        }

        // clamp layer weight to 0 and 1
        combatLayerWeight = Mathf.Clamp(combatLayerWeight, 0, 1);
        passiveLayerWeight = Mathf.Clamp(passiveLayerWeight, 0, 1);

        // set the new layer weight
        animator.SetLayerWeight(0, combatLayerWeight);
        animator.SetLayerWeight(2, passiveLayerWeight);
    }

   
    /// <summary>
    /// Raises layer 3 at five units per second while holstering and lowers it at the same rate
    /// otherwise, so a full blend takes about 0.2 seconds. Dying zeroes it at once.
    /// </summary>
    void CalculateHolsterStance()
    {
        if (controller.myStats.enemyIsDying)
        {
            holsterLayerWeight = 0;
            isHolstering = false;
        }
        else if (isHolstering) { holsterLayerWeight += Time.deltaTime * 5; }
        else if (holsterLayerWeight > 0) {  holsterLayerWeight -= Time.deltaTime * 5; }

        holsterLayerWeight = Mathf.Clamp(holsterLayerWeight, 0, 1);

        // Attempting to ensure that holster is off
        if (holsterLayerWeight > 0) { holsterStopTimer += Time.deltaTime; }
        // Safety stop: after more than three seconds of accumulated nonzero weight, holstering
        // ends and the layer starts falling next frame. The timer is not cleared when the weight
        // reaches zero; only this reset and ActivateHolsterAnim clear it.
        if (holsterStopTimer > 3)
            {
            isHolstering = false;
            holsterStopTimer = 0;
                }
        animator.SetLayerWeight(3, holsterLayerWeight);
    }
    

    // ANIMATION EVENTS =========================================================

    internal void CombatHolster()
    {
    }

    internal void CombatHolsterComplete()
    {
    }

    /// <summary>
    /// Swaps melee models to their holstered versions and clears the weaponOut animator flag;
    /// WeaponOut also sends passive enemies here.
    /// </summary>
    internal void WeaponAway()
    {
        controller.AIDebugMessage("Enemy Weapon AWAY");
        animator.SetBool("weaponOut", false);
        weaponIsOut = false;
        ToggleEquipLevel(meleeWpnsOut, false);
        ToggleEquipLevel(meleeWpnsHolstered, true);
    }

    /// <summary>
    /// Passive hostile types never draw and go to WeaponAway instead. Melee_None enemies still get
    /// the weaponOut flag, but their melee models are left untouched.
    /// </summary>
    internal void WeaponOut()
    {
        if (controller.hostileType == EnemyController.HostileType.Passive)
        {
            WeaponAway();
            return;
        }

        controller.AIDebugMessage("Enemy Weapon OUT");
        animator.SetBool("weaponOut", true);
        weaponIsOut = true;

        if (controller.meleeAttacks != EnemyController.MeleeAttacks.Melee_None)
        {
            ToggleEquipLevel(meleeWpnsOut, true);
            ToggleEquipLevel(meleeWpnsHolstered, false);
        }
    }

    /// <summary>
    /// Ends the holster state and resumes movement, undoing the StopMoving done in
    /// ActivateHolsterAnim.
    /// </summary>
    internal void HolsterComplete()
    {
        controller.AIDebugMessage("Enemy Holster Complete.");
        isHolstering = false;
        controller.StartMoving();
    }

    /// <summary>
    /// For unholster-type enemies the flag is raised only when weaponIsOut is already true but the
    /// animator flag is still false; for every other enemy the flag is set unconditionally.
    /// </summary>
    public void AttackWeaponOutCheck()
    {
        if (controller.meleeAttacks == EnemyController.MeleeAttacks.Melee_NeedsUnholster)
        {
            // when attacking, this just unholsters the enemies wepaon rather than spinning 260 degrees and
            // clipping through them.
            if (weaponIsOut == true)
            {
                if (animator.GetBool("weaponOut") == false)
                {
                    animator.SetBool("weaponOut", true);
                    return;
                }
            }
        }
        else
        {
            animator.SetBool("weaponOut", true);
        }
    }

    /// <summary>
    /// The isHolstering guard stops a repeat call from refiring the trigger or stopping the agent
    /// again. Clearing the timer makes the three-second safety stop count from this call.
    /// </summary>
    internal void ActivateHolsterAnim()
    {
        if (isHolstering == true) { return; }

        animator.SetTrigger("activateHolster");
        isHolstering = true;
        holsterStopTimer = 0;

        if (controller != null)
        {
            controller.StopMoving(); // interrupt agent for the holster animation
        }
    }

    /// <summary>
    /// Plays Locomotion from its start (layer -1 lets the Animator find the state's layer), clears
    /// the hostile and idle-look flags, hides spell and buff effects, then rebuilds equipment.
    /// </summary>
    public void ResetAnimations()
    {
        animator.Play("Locomotion", -1, 0f);
        animator.SetBool("enemyIsHostile", false);
        animator.SetBool("idleLook", false);
        DeactivateAllArray(spellCastFX);
        DeactivateAllArray(spellBuffFX);

        isHolstering = false;
        SetupEquipment();

    }

    /// <summary>
    /// Stores the spell type on EnemyCombat before showing the matching cast effect, so the combat
    /// component holds the type being prepared.
    /// </summary>
    public void OnReadySpell(EnemyCombat.SpellType spellType)
    {
        if (controller.myStats.enemyIsDying) { return; }

        animator.SetTrigger("spellStart");

        combat.currentSpellType = spellType;

        switch (spellType)
        {
            case EnemyCombat.SpellType.Missile:
                ActivateSpellEffect(EnemyCombat.SpellType.Missile, spellCastFX);
                break;
            case EnemyCombat.SpellType.Heal:
                ActivateSpellEffect(EnemyCombat.SpellType.Heal, spellCastFX);
                break;
                case EnemyCombat.SpellType.Buff:
                ActivateSpellEffect(EnemyCombat.SpellType.Buff, spellCastFX);
                break;
        }
    }

    /// <summary>
    /// Only Heal and Buff have buff visuals; a Missile type is ignored here.
    /// </summary>
    public void ActivateBuffEffect(EnemyCombat.SpellType spellType)
    {
        if (controller.myStats.enemyIsDying) { return; }

        switch (spellType)
        {
            case EnemyCombat.SpellType.Heal:
                ActivateSpellEffect(EnemyCombat.SpellType.Heal, spellBuffFX);
                break;
            case EnemyCombat.SpellType.Buff:
                ActivateSpellEffect(EnemyCombat.SpellType.Buff, spellBuffFX);
                break;
        }
    }

    public void OnReadyBow()
    {
        if (controller.myStats.enemyIsDying) { return; }
        animator.SetTrigger("rangedStart");

    }

    public void OnCancelRanged()
    {
        if (controller.myStats.enemyIsDying) { return; }
        animator.SetTrigger("cancelRanged");
    }


    /// <summary>
    /// Sets the fire trigger and also jumps straight into SpellFire1 with Play.
    /// </summary>
    public void OnFireSpell()
    {
        if (controller.myStats.enemyIsDying)
        { return; }

        animator.SetTrigger("rangedFire");
        animator.Play("SpellFire1");
    }

    /// <summary>
    /// Same pattern as OnFireSpell, but with the RangedFire state.
    /// </summary>
    public void OnFireBow()
    {
        if (controller.myStats.enemyIsDying) { return; }
        animator.SetTrigger("rangedFire");
        animator.Play("RangedFire");
    }

    public void OnAttack()
    {
        if (controller.myStats.enemyIsDying == false)
        {
            animator.SetTrigger("attack");
        }
    }

    public void OnAttackTwo()
    {
        if (controller.myStats.enemyIsDying == false)
        {
            animator.SetTrigger("attack2");
        }
    }

    public void OnAttackStrong()
    {
        if (controller.myStats.enemyIsDying == false)
        {
            animator.SetTrigger("attackStrong");
        }
    }

    public void OnAttackTaunt()
    {
        if (controller.myStats.enemyIsDying == false)
        {
            animator.SetTrigger("taunt");
        }
    }

    
    /// <summary>
    /// Pushes layer 1 to full weight at once, and DamageTimer brings it back to zero after
    /// onDamageFadeTimer. Each hit starts its own timer, so an earlier timer can zero the layer
    /// before a later hit's delay ends.
    /// </summary>
    public void OnDamage()
    {
        if (controller.myStats.enemyIsDying) { return; }

        animator.SetTrigger("takeDamage");
        animator.SetLayerWeight(1, 1);
        StartCoroutine(DamageTimer());
        controller.myAudio.EnemyAudioDamage();
    }

    /// <summary>
    /// Ignores the dying flag. Random.Range(0, 100) returns 0 to 99, so 0 to 49 plays DeathLong and
    /// 50 to 99 plays Death, an even split. All weapon models, drawn and holstered, are then
    /// hidden.
    /// </summary>
    public void OnDeath()
    {
        int rnd = Random.Range(0, 100);
        Debug.Log("Random death decider: <50 is long, >50 short: " + rnd);
        if (rnd < 50)
        { animator.Play("DeathLong"); }
        else
        { animator.Play("Death"); }

        DeactivateAllArray(meleeWpnsOut);
        DeactivateAllArray(meleeWpnsHolstered);
        DeactivateAllArray(rangedWpn);
        DeactivateAllArray(spellBook);
    }

    IEnumerator DamageTimer()
    {
        yield return new WaitForSeconds(onDamageFadeTimer);

        // ensure dying doesnt lose damage animation...
        // ...otherwise when it restands, it'll be looking into the animation which doesnt exist
        if (controller.myStats.enemyIsDying == false)
        {
            animator.SetLayerWeight(1, 0);
        }

    }

    /// <summary>
    /// StopAllCoroutines cancels a pending idle-look timer and also any running DamageTimer, so
    /// layer 1 is zeroed here directly instead.
    /// </summary>
    public void OnIdleEnter(float lookTimer)
    {
        StopAllCoroutines();
        StartCoroutine(IdleAnimationTimer(lookTimer));
        animator.SetLayerWeight(1, 0);
    }

    /// <summary>
    /// Clears idleLook at once and sets it after lookTimer seconds; a new OnIdleEnter restarts the
    /// wait.
    /// </summary>
    IEnumerator IdleAnimationTimer(float lookTimer)
    {
        animator.SetBool("idleLook", false);
        yield return new WaitForSeconds(lookTimer);
        animator.SetBool("idleLook", true);
    }
}
