/*
 * Runs an NPC's combat and movement AI on a NavMeshAgent. Every 0.2 s, SlowUpdate reads the
 * targets that the detector last passed to CombatantsRefreshed. It picks one behaviour: support a
 * friend, attack, follow, flee or patrol. Then it sets agent speed, the running animator flag and
 * walk audio. Update runs every frame to turn the body smoothly toward a stored direction or back
 * to the start rotation, and to restart a patrol that has stalled. The shared combatMode field is
 * changed only through CombatMode(), which also alerts other enemies, holsters weapons, resets
 * hostility and toggles dialogue. Patrol state lives in PatrolData and is shared with a pause
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(EnemyStats))]
[RequireComponent(typeof(EnemyCombat))]
[RequireComponent(typeof(EnemyAnimator))]
[RequireComponent(typeof(EnemySpawner))]
public class EnemyController : MonoBehaviour
{
    public enum FollowType
    {
        NeverFollows,
        PlayerOnly,
        FollowsFriends,
    }

    public enum HostileType
    {
        Aggressive,
        Passive,
        CannotFight
    }

    public enum MeleeAttacks
    {
        Melee_Fists,
        Melee_NeedsUnholster,
        Melee_None,
    }

    public enum RangedAttacks
    {
        Ranged_None,
        Ranged_Bow,
        Ranged_Spell
    }

    public enum CombatantLevel
    {
        Level_1,
        Level_2,
        Level_3,
    }

    public enum CombatModes
    {
        InCombat,
        FollowingFriend,
        Patrolling
    }

    public enum CombatEngagementMode
    {
        None,
        EnemyEngaged,
        Support,
        Evasive
    }

    [Header("Dialogue")]
    public bool canSpeakToPlayer;
    public GameObject npcDialogueObj;

    [Header("Factions and Alliances.")]
    public CombatantTypes myCombatantType;
    public Factions myFaction;
    public Factions[] friendlyFactions;
    public bool alwaysFriendlyToPlayer;
    [Header("Enemy factions get +1 rep if killed.")]
    public Factions[] enemyFactions;
    public bool deathGivesReputation;
    public FollowType followType;
    FollowType defaultFollowType;

    [Header("Aggro on sight, or when attacked?")]
    public HostileType hostileType;
    HostileType defaultHostileType;

    [Header("Combat Type")]
    public CombatantLevel myLevel;
    public MeleeAttacks meleeAttacks;
    public RangedAttacks rangedAttacks;
    public CombatTypes combatTypes;

    [Header("Combat Variables")]
    public CombatModes combatMode;
    CombatEngagementMode combatEngagementMode;
    [HideInInspector]
    public bool isSpeakingToPlayer;
    public bool enemyIsStealthy;
    [HideInInspector]
    public bool isRunning;

    [Header("Patrol")]
    public Transform[] patrolPoints;
    int destPoint = 0;
    public PatrolData patrolData;

    [Header("Attack Data")]
    [HideInInspector]
    public GameObject player;
    [HideInInspector]
    public GameObject targetEnemyObj;
    [HideInInspector]
    public GameObject targetFriendObj;
    [HideInInspector]
    public GameObject targetLowHealthFriendObj;
    private EnemyController targetEnemyController;
    Vector3 enemyStartPos;
    Quaternion enemyStartRotation;

    [Header("Assignments")]
    NavMeshAgent agent;
    [HideInInspector]
    public EnemyCombat combat;
    [HideInInspector]
    public EnemyStats myStats;
    [HideInInspector]
    public EnemyAnimator myAnim;
    public EnemyDetector myDetector;
    public EnemyAudio myAudio;
    public EnemySpawner mySpawner;
    public CapsuleCollider myCollider;

    float enemyWalkSpeed;
    float enemyRunSpeed;
    bool movementSlowed;
    bool movementStopped;
    float notMovingTimer;
    Vector3 faceTargetDirection;
    bool isFacingTarget;
    bool isFacingDefault;

    /// <summary>
    /// Captures the inspector follow and hostility settings before anything can change them, so
    /// FollowPlayerStop and leaving combat can restore them.
    /// </summary>
    public void Awake()
    {
        defaultFollowType = followType;
        defaultHostileType = hostileType;
    }
    void Start()
    {
        EnemyAssignments();
    }
    /// <summary>
    /// Unity calls OnEnable before Start on first activation, so agent is still null here;
    /// GoToNextPoint's null check keeps this first call from touching the NavMesh.
    /// </summary>
    private void OnEnable()
    {
        InvokeRepeating("SlowUpdate", 0.2f, 0.2f);
        GoToNextPoint();
        // Subscribe to player death events
        MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath += OnPlayerDeath;
    }
    private void OnDisable()
    {
        CancelInvoke();
        StopAllCoroutines();
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            // Unsubscribe when this object is disabled
            MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath -= OnPlayerDeath;
        }
    }
    /// <summary>
    /// Caches components and start pose; Respawn also calls this when agent is still null.
    /// </summary>
    void EnemyAssignments() 
    {
        player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
        enemyStartPos = gameObject.transform.position;
        enemyStartRotation = transform.rotation;
        agent = GetComponent<NavMeshAgent>();
        combat = GetComponent<EnemyCombat>();
        myStats = GetComponent<EnemyStats>();
        myAnim = GetComponent<EnemyAnimator>();
        myDetector = GetComponentInChildren<EnemyDetector>();
        // CombatMode returns early if the serialized combatMode is already Patrolling, so this may
        // have no side effects.
        CombatMode(CombatModes.Patrolling);

        // collider
        if (myCollider == null) 
        {
            myCollider = GetComponentInChildren<CapsuleCollider>();
        }

        // flag setup
        isFacingTarget = false;
        enemyRunSpeed = agent.speed;
        // Walk speed is the agent's inspector speed divided by walkMultiplier, e.g. speed 3.5 with
        // the default multiplier 2 gives 1.75 while running stays 3.5.
        enemyWalkSpeed = agent.speed / patrolData.walkMultiplier;
        movementStopped = false;

        if (myDetector == null) 
        { 
            Debug.LogError(gameObject.name + "Is missing an EnemyDetector.");
        }

        // audio
        if (myAudio == null) 
        {
            Debug.LogError(gameObject.name + "Is missing an EnemyAudio.");
        }

        // Overwrites any inspector value with the mask for the layer named "IgnoreRaycast".
        patrolData.viewLayerMask = LayerMask.GetMask("IgnoreRaycast");

        // npc dialogue set
        SetDialogueObject();
    }

    public void AIDebugMessage(string message)
    {
        // Matches any name containing "Debug" or "debug", so logging is switched on per object by
        // renaming it.
        if (gameObject.name.Contains("ebug")) 
        {
            Debug.Log("[AI DEBUG]" + gameObject.name + ": " + message);
        }
    }
    /// <summary>
    /// Clears the detector's lists first, so the next SlowUpdate finds no enemy and falls back to
    /// patrolling.
    /// </summary>
    void OnPlayerDeath()
    {
        myDetector.ResetDetectionLists();
        CombatMode(CombatModes.Patrolling);
        myAnim.ResetAnimations();
        combat.ResetCombat();
    }
    /// <summary>
    /// alwaysFriendlyToPlayer wins over the faction lookup, and this ignores the hostileType field
    /// entirely.
    /// </summary>
    public HostileType IsHostileToPlayer() 
    {
        if (alwaysFriendlyToPlayer) 
        { 
            return HostileType.CannotFight; 
        }
        if (MonoSingleton<DelusionRegions>.Instance.CheckHostileToPlayer(myFaction))
        { 
            return HostileType.Aggressive; 
        }
        else
        { 
            return HostileType.Passive; 
        }
    }
    bool FactionAllianceCheck(string factionString, string buffString) 
    {
        return false;
    }
    /// <summary>
    /// movementStopped only takes effect as agent.isStopped on the next SlowUpdate tick;
    /// isSpeakingToPlayer also suspends the idle-restart timer.
    /// </summary>
    internal void StartedTalking()
    {
        isSpeakingToPlayer = true;
        movementStopped = true;
    }
    internal void FinishedTalking()
    {        
        isSpeakingToPlayer = false;
        movementStopped = false;
    }

    public void FollowPlayerStart()
    {
        Debug.Log(gameObject.name + " has been told to FOLLOW PLAYER.");
        EnableFollowingFriends(FollowType.PlayerOnly);
    }
    public void FollowPlayerStop()
    {
        EnableFollowingFriends(defaultFollowType);
    }
    public void EnableFollowingFriends(EnemyController.FollowType newFollowType)
    {
        followType = newFollowType;
    }
    /// <summary>
    /// An NPC whose inspector default is CannotFight keeps that value whatever is requested.
    /// </summary>
    public void ChangeHostileType(EnemyController.HostileType newHostileType) 
    {
        // cancel if default is passive
        if (defaultHostileType == EnemyController.HostileType.CannotFight) 
        {
            return;
        }
        hostileType = newHostileType;
    }
    /// <summary>
    /// ConstantUpdateTargets calls this every tick, so the early return keeps the alert, holster
    /// animation and dialogue toggles from repeating while the mode is unchanged.
    /// </summary>
    public void CombatMode(CombatModes newMode) 
    {
        // do not change flags if already in respective mode.
        if (combatMode == newMode) 
        {
            return;
        }

        combatMode = newMode;

        if (newMode == CombatModes.InCombat)
        {
            myDetector.AlertOtherEnemies();
        }

        CalculateHolsterByWeaponType(newMode);

        // Leaving combat restores the inspector hostility, so a Passive NPC that was switched to
        // Aggressive calms down once it patrols or follows again.
        if (combatMode != CombatModes.InCombat)
        {
            ChangeHostileType(defaultHostileType);
        }

        SetDialogueObject();
    }

    /// <summary>
    /// Only units with Melee_NeedsUnholster handle weapons here. Melee-only ones call
    /// ActivateHolsterAnim on every mode change, whatever weaponIsOut is. Units with a ranged
    /// option only put weapons away when leaving combat with a weapon out.
    /// </summary>
    void CalculateHolsterByWeaponType(CombatModes newMode)
    {
        if (meleeAttacks != MeleeAttacks.Melee_NeedsUnholster)
        {
            return;
        }
        AIDebugMessage("Holstering called.");

        if (rangedAttacks == RangedAttacks.Ranged_None)
        {
            // If only melee and weapons are unstowed
            myAnim.ActivateHolsterAnim();
            return;
        }

        if (newMode != CombatModes.InCombat && myAnim.weaponIsOut)
        {
            // If we have a ranged option and weapons are unstowed, place them back.
            myAnim.ActivateHolsterAnim();
        }
    }
    /// <summary>
    /// The dialogue object is active only when canSpeakToPlayer is set and the NPC is not in
    /// combat; the tag is refreshed either way.
    /// </summary>
    void SetDialogueObject() 
    {
        if (npcDialogueObj == null) 
        {
            return;
        }
        if (canSpeakToPlayer) 
        {
            if (combatMode == CombatModes.InCombat)
            {
                npcDialogueObj.SetActive(false);
            }
            else
            {
                npcDialogueObj.SetActive(true);
            }
        }
        else 
        {
            npcDialogueObj.SetActive(false);
        }
        SetDialogueByFaction();
    }
    /// <summary>
    /// Both Passive and CannotFight NPCs get the "RayTrigTalk" tag; only Aggressive ones are left
    /// untagged.
    /// </summary>
    void SetDialogueByFaction() 
    {
        HostileType hostileCheck = IsHostileToPlayer();
        if (hostileCheck == HostileType.Aggressive)
        {
            npcDialogueObj.tag = "Untagged";
        }
        else
        {
            npcDialogueObj.tag = "RayTrigTalk";
        }
        
    }
    public EnemyController.CombatModes ReturnInCombat() 
    {
        return combatMode;
    }
    /// <summary>
    /// Facing the target takes precedence: FaceTargetLogic clears isFacingDefault, and
    /// FaceDefaultLogic returns while isFacingTarget is set.
    /// </summary>
    void Update()
    {
        if (myStats.enemyIsDying)
        {
            agent.isStopped = true;
            return;
        }
        if (isFacingTarget)
        {
            FaceTargetLogic();
        }
        if (isFacingDefault) 
        {
            FaceDefaultLogic();
        }
        CheckNotMoving();
    }
    /// <summary>
    /// Time is only counted while patrolling, not talking, and agent velocity is exactly zero.
    /// </summary>
    void CheckNotMoving() 
    {
        if (combatMode != CombatModes.Patrolling || isSpeakingToPlayer) 
        {
            return;
        }

        if (agent.velocity == Vector3.zero)
        {
            notMovingTimer += Time.deltaTime;
        }

        // The timer is reset only here, so stationary time adds up across separate stops until it
        // passes 8 s. StartMoving then clears movementStopped and patrolPaused.
        if (notMovingTimer > 8) 
        {
            notMovingTimer = 0;
            StartMoving();
        }
    }
    void SlowUpdate() 
    {
        ConstantUpdateTargets();
        EnemySpeedCalculation();
    }
    #region TARGETING ENEMY AND FRIENDLIES
    /// <summary>
    /// Taunts when a previously held enemy target disappears, provided the NPC is neither
    /// mid-action nor dying.
    /// </summary>
    public void CombatantsRefreshed(GameObject nearestEnemy, GameObject nearestFriend, GameObject lowHealthFriend) 
    {
        if (targetEnemyObj != null && nearestEnemy == null && !combat.isPerformingAction && !myStats.enemyIsDying) 
        {
            combat.Taunt();
        }
        targetEnemyObj = nearestEnemy;
        targetFriendObj = nearestFriend;
        targetLowHealthFriendObj = lowHealthFriend;

        TryGetEnemyController();
    }
    /// <summary>
    /// The target's controller is reached through its CombatantTrigger; targets without one leave
    /// targetEnemyController null, which gives them no extra reach in Combat_MoveCloseAndAttack.
    /// </summary>
    void TryGetEnemyController() 
    {
        if (targetEnemyObj == null) 
        {
            targetEnemyController = null;
            return;
        }
        if (targetEnemyObj.TryGetComponent(out CombatantTrigger combatantTrigger)) 
        {
            targetEnemyController = combatantTrigger.enemycontroller;
            return;
        }
        targetEnemyController = null;
    }
    /// <summary>
    /// Any inactive object passed in, friend targets included, is asked to be removed from the
    /// detector's detected enemies.
    /// </summary>
    bool CheckTargetActive(GameObject targetToCheck) 
    {
        if (targetToCheck != null) 
        {            
            if (targetToCheck.activeInHierarchy)
            {
                return true;
            }
            myDetector.RemoveCombatantFromDetectedEnemies(targetToCheck);
        }
        return false;
    }
    /// <summary>
    /// Priority order is support override, attacking, supporting or following a friend, fleeing,
    /// then patrolling; the first branch that acts sets combatEngagementMode and ends the tick.
    /// </summary>
    void ConstantUpdateTargets() 
    {
        // determines if opponent should be attacked
        bool enemyIsCombattable = true;
        bool enemyIsHostile = false;

        if (hostileType == HostileType.CannotFight) { enemyIsCombattable = false; }
        // A Passive NPC only engages once something else has already put it InCombat.
        if (hostileType == HostileType.Passive && combatMode != CombatModes.InCombat) { enemyIsCombattable = false; } 

        if (CheckTargetActive(targetEnemyObj) && enemyIsCombattable) 
        {
            // Combat mode is entered before the action is chosen, so even an NPC that ends up
            // fleeing is InCombat and runs.
            CombatMode(CombatModes.InCombat);
            enemyIsHostile = true;
        }

        // Override - has friends, has healing or buff, is not in combat
        if (combatTypes.prioritisesFriends && TryAndHealOrBuff()) 
        {
            combatEngagementMode = CombatEngagementMode.Support;
            return;
        }

        // Root to see which option is next.
        if (enemyIsHostile && Root_EnemyTarget())
        {
            combatEngagementMode = CombatEngagementMode.EnemyEngaged;
            return;
        }

        if (CheckTargetActive(targetFriendObj) && Root_FriendlyTarget())
        {
            combatEngagementMode = CombatEngagementMode.Support;
            return;
        }

        // Fear causes evasion
        if (enemyIsHostile) 
        {
            Combat_FleeNearestEnemy();
            combatEngagementMode = CombatEngagementMode.Evasive;
            return;
        }

        // Root to patrol path or standInPlace
        NonCombat_Pathfinding();
        combatEngagementMode = CombatEngagementMode.None;
    }

    /// <summary>
    /// Support needs no live enemy target and enough stamina to pass the check for half stamina;
    /// healing a low-health friend is tried before buffing.
    /// </summary>
    bool TryAndHealOrBuff() 
    { 
        if (CheckTargetActive(targetEnemyObj))
        {
            // cannot palm up if have enemy
            return false;
        }
        if (!myStats.CheckEnoughStamina(myStats.ReturnHalfStamina())) 
        {
            // cannot support if we do not have the juice
            return false;
        }
        if (CanHealFriends() && CheckTargetActive(targetLowHealthFriendObj))
        {
            Combat_StopAndHealFriend();
            return true;
        }

        if (CanBuffNearestFriend())
        {
            Combat_StopAndBuffFriend();
            return true;
        }
        return false;
    }
    bool CanHealFriends() 
    {
        if (rangedAttacks == RangedAttacks.Ranged_Spell && combatTypes.spellHeal) 
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// An NPC friend counts as unbuffed when its isBuffed value is 0.1 or less. The player counts
    /// as unbuffed when no "AllyBuff" is present. A friend that is neither an NPC nor the player
    /// gets false.
    /// </summary>
    bool CanBuffNearestFriend() 
    {
        if (rangedAttacks != RangedAttacks.Ranged_Spell || !combatTypes.spellBuff) { 
            return false; 
        }
        if (targetFriendObj == null)
        {
            return false;
        }

        // VALIDATE FOR NPC
        if (targetFriendObj.GetComponent<EnemyController>() != null)
        {
            bool isBuffed = false;
            if (targetFriendObj.GetComponent<EnemyController>().myStats.isBuffed > 0.1)
            {
                isBuffed = true;
            }
            return !isBuffed;
        }

        // VALIDATE FOR PLAYER
        return TargetIsPlayer(targetFriendObj) && !MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("AllyBuff");
    }
    /// <summary>
    /// With onlyShootsAtRange off, any ranged unit always stands and fires and never melees. With
    /// it on, it fires when beyond the near distance and melees when inside it. At exactly the near
    /// distance it drops to the plain melee branch below.
    /// </summary>
    bool Root_EnemyTarget() 
    {
        // ranger logic
        if (rangedAttacks != RangedAttacks.Ranged_None)
        {
            // far away uses ranged attack if available
            if (IsFarFromTarget(targetEnemyObj) && combatTypes.onlyShootsAtRange)
            {
                Combat_StopAndFireRanged();
                return true;
            }

            // if not only attacking at range, attack.
            if (!combatTypes.onlyShootsAtRange)
            {
                Combat_StopAndFireRanged();
                return true;
            }

            // close by uses melee attack
            if (IsNearToTarget(targetEnemyObj) && meleeAttacks != MeleeAttacks.Melee_None)
            {
                Combat_RangedEngageWithMelee();
                return true;
            }
        }

        // melee attacker
        if (meleeAttacks != MeleeAttacks.Melee_None)
        {
            Combat_MoveCloseAndAttack();
            return true;
        }
        return false;
    }
    /// <summary>
    /// With FollowType.NeverFollows this returns false, letting ConstantUpdateTargets fall through
    /// to flee or patrol.
    /// </summary>
    bool Root_FriendlyTarget() 
    {
        // checks enemy attacks are possible before going into support mode.
        if (TryAndHealOrBuff())
        {
            return true;
        }

        // otherwise NPC just follows friends.
        if (followType == FollowType.FollowsFriends) 
        {
            NonCombat_FollowFriend();
            return true;
        }
        if (followType == FollowType.PlayerOnly) 
        {
            NonCombat_FollowPlayer();
            return true;
        }
        return false; 
    }
    #endregion

    #region NPC COMBAT & NAVIGATION LOGIC
    /// <summary>
    /// The destination is refreshed every tick, so the agent keeps tracking a moving target.
    /// </summary>
    void Combat_MoveCloseAndAttack() 
    {
        agent.SetDestination(targetEnemyObj.transform.position);

        // Applies a bit of grace if we have a big target
        float enemyRadius = 0;
        // Extra reach is radius + 0.3 × height − 1, clamped to 1..10, e.g. radius 0.5, height 2
        // gives 0.1 and clamps to 1; radius 1.5, height 6 gives 2.3.
        if (targetEnemyController != null)
        {
            AIDebugMessage("[EnemyColliderRadius]:" + enemyRadius);
            enemyRadius = targetEnemyController.myCollider.radius;
            float enemyBodyLength = targetEnemyController.myCollider.height * 0.3f;
            enemyRadius += enemyBodyLength;
            enemyRadius--;
            enemyRadius = Mathf.Clamp(enemyRadius, 1, 10);
            AIDebugMessage("[EnemyColliderRadius] - modified:" + enemyRadius);
        }        

        // Determine if we are near enough to attack
        float distanceToEnemy = CalculateDistance(targetEnemyObj);
        float checkDistance = agent.stoppingDistance;
        checkDistance += enemyRadius;
        AIDebugMessage("[AGENT STOPPING DISTANCE]:" + agent.stoppingDistance + " plus collider radius: " + enemyRadius);
        // Attack range is stoppingDistance plus that extra reach; combat.Attack is called on every
        // tick the target is in range.
        if (distanceToEnemy <= checkDistance)
        {
            // close enough to attack, attack.
            combat.Attack();
            // Face attack
            FaceTarget(targetEnemyObj.transform);
        }
        else
        {
            // not close enough to attack, disable facing logic
            isFacingTarget = false;
        }
    }

    /// <summary>
    /// Skipped while stopped or mid-action, so an attack or cast finishes before fleeing.
    /// </summary>
    void Combat_FleeNearestEnemy() 
    {
        if (movementStopped || combat.isPerformingAction)
        {
            return;
        }

        // run away from nearest enemy
        Vector3 fleeDirection = transform.position - targetEnemyObj.transform.position;
        // Mirrors the enemy's position through this NPC, e.g. self at (0,0,0) and enemy at (3,0,4)
        // gives a destination of (-3,0,-4), the same distance away on the far side.
        Vector3 fleeTargetPos = transform.position + fleeDirection;

        // Move away and face the flee direction
        agent.SetDestination(fleeTargetPos);
        FaceTarget(fleeTargetPos);
    }
    /// <summary>
    /// Setting the destination to the current position halts the agent before shooting.
    /// </summary>
    void Combat_StopAndFireRanged()
    {
        // stops and sends arrow in their direction, useful for guards etc.
        agent.SetDestination(transform.position);
        FaceTarget(targetEnemyObj.transform);
        combat.RangedAttack();
    }
    /// <summary>
    /// Fists go straight to closing in. An unholster unit first draws its weapon when it is not
    /// busy; if the weapon is already out or the unit is busy, it closes in and attacks. Any other
    /// melee type flees when idle.
    /// </summary>
    void Combat_RangedEngageWithMelee() 
    {
        // Close quarters combat with melee.
        if (meleeAttacks == MeleeAttacks.Melee_Fists)
        {
            Combat_MoveCloseAndAttack();
            return;
        }

        if (meleeAttacks == MeleeAttacks.Melee_NeedsUnholster)
        {
            // Unholster weapons
            if (!myAnim.weaponIsOut && !combat.isPerformingAction)
            {
                myAnim.ActivateHolsterAnim();
            }
            else 
            {            
                Combat_MoveCloseAndAttack();
            }
            return;
        }

        // unholstered, not performing attack.
        if (!combat.isPerformingAction)
        {
            Combat_FleeNearestEnemy();
        }
    }
    /// <summary>
    /// Heals are cast through combat.RangedAttack, the same call used for shooting, after halting
    /// and facing the friend.
    /// </summary>
    void Combat_StopAndHealFriend() 
    {
        // stops to cast healing spell on friend. 
        if (combat.isPerformingAction)
        {
            return;
        }
        agent.SetDestination(transform.position);
        FaceTarget(targetLowHealthFriendObj.transform);
        combat.RangedAttack();
    }
    void Combat_StopAndBuffFriend() 
    {
        // stops to cast buff assist spell on friend. 
        if (combat.isPerformingAction)
        {
            return;
        }
        agent.SetDestination(transform.position);
        FaceTarget(targetFriendObj.transform);
        combat.RangedAttack();
    }

    void Combat_SwitchWeapon(bool isHolstering)
    {
    }

    #endregion

    #region NPC NON-COMBAT
    /// <summary>
    /// Switches the mode to FollowingFriend, which CombatantIsRunning uses to decide whether to run
    /// to catch up.
    /// </summary>
    void NonCombat_FollowFriend() 
    {
        CombatMode(CombatModes.FollowingFriend);
        agent.SetDestination(targetFriendObj.transform.position);

        float distance = CalculateDistance(targetFriendObj);
        if (distance <= agent.stoppingDistance)
        {
            FaceTarget(targetFriendObj.transform);
        }
        else
        {
            // do not face, not close enough to assist
            isFacingTarget = false;
        }
    }
    void NonCombat_FollowPlayer()
    {
        // Re-fetches the player in case the cached reference was lost.
        if (player == null)
        {
            player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
        }
        CombatMode(CombatModes.FollowingFriend);
        agent.SetDestination(player.transform.position);

        float distance = CalculateDistance(player);
        if (distance <= agent.stoppingDistance)
        {
            FaceTarget(player.transform);
        }
        else
        {
            // do not face, not close enough to assist
            isFacingTarget = false;
        }
    }
    /// <summary>
    /// With no patrol points the NPC heads back to its start position and, once there, turns to its
    /// start rotation.
    /// </summary>
    void NonCombat_Pathfinding() 
    {
        CombatMode(CombatModes.Patrolling);
        isFacingTarget = false;
        // Passive Activities
        if (patrolPoints.Length == 0)
        {
            agent.SetDestination(enemyStartPos);
        }
        EnemyPassivePathfinding();
    }
    #endregion

    #region SPELL & ENEMY ANIMATIONS
    public void Spell_ApplyBuff() 
    {
        myStats.ApplyBuff(15);
        myAnim.ActivateSpellEffect(EnemyCombat.SpellType.Buff, myAnim.spellBuffFX);
    }
    public void Spell_ApplyHeal(int amount)
    {
        myStats.ApplyHeal(amount);
        myAnim.ActivateSpellEffect(EnemyCombat.SpellType.Heal, myAnim.spellBuffFX);
    }
    #endregion

    #region DISTANCE CALCULATION
    bool TargetIsPlayer(GameObject targetToCheck)
    {
        return myDetector.CombatantIsPlayer(targetToCheck);
    }
    /// <summary>
    /// Far means strictly beyond the near distance and near means strictly inside it; exactly at
    /// it, both return false.
    /// </summary>
    public bool IsFarFromTarget(GameObject targetToCheck)
    { 
        float distance = CalculateDistance(targetToCheck);
        float nearDistance = CalculateNearDistance(targetToCheck, distance);
        if (distance > nearDistance)
        {
            return true;
        }
        return false;
    }
    public bool IsNearToTarget(GameObject targetToCheck) 
    {   
        float distance = CalculateDistance(targetToCheck);
        float nearDistance = CalculateNearDistance(targetToCheck, distance);
        if (distance < nearDistance) 
        {
            return true;
        }
        return false;
    }
    public float CalculateDistance(GameObject targetToCheck)
    { 
        return Vector3.Distance(targetToCheck.transform.position, transform.position); 
    }

    /// <summary>
    /// Depends only on the detector sphere radius, e.g. radius 20 gives a near distance of 5.
    /// </summary>
    public float CalculateNearDistance(GameObject targetToCheck, float distance)
    {
        return myDetector.sphereCollider.radius / 4;
    }
    /// <summary>
    /// Half the detector sphere radius, e.g. 10 for radius 20.
    /// </summary>
    public float CalculateFarDistance(GameObject targetToCheck)
    {
        return myDetector.sphereCollider.radius / 2;
    }
    #endregion

    #region NON-COMBAT PATHFINDING
    /// <summary>
    /// Arrival means no path is pending, remaining distance is within stoppingDistance, and the
    /// agent either has no path or has stopped.
    /// </summary>
    void EnemyPassivePathfinding()
    {              
        if (!agent.isOnNavMesh)
        {            
            Debug.LogWarning(gameObject.transform.parent.name + " is not on a valid NavMesh. Parent: " + gameObject.transform.parent.transform.parent.name);
            return;
        }
        if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
            {
                // pause before moving to next point
                if (patrolPoints.Length == 0)
                {
                    isFacingDefault = true;
                }
                else 
                {
                    isFacingDefault = false;
                }

                // patrolPaused keeps a second pause coroutine from starting while one is already
                // waiting.
                if (!patrolData.patrolPaused) 
                {
                    StartCoroutine(PauseBeforeNextPoint());
                }
            }
        }
    }
    #endregion

    #region FACING TARGET IN COMBAT
    /// <summary>
    /// Only stores the direction; Update turns the body toward it a little each frame.
    /// </summary>
    void FaceTarget(Transform targetPos)
    {
        Vector3 faceDirection = (targetPos.position - transform.position).normalized;        
        // rather than ease into facing the targetPos, assign flag to apply rotation in update.
        faceTargetDirection = faceDirection;
        isFacingTarget = true;
    }
    void FaceTarget(Vector3 targetPos)
    {
        Vector3 faceDirection = (targetPos - transform.position).normalized;
        // rather than ease into facing the targetPos, assign flag to apply rotation in update.
        faceTargetDirection = faceDirection;
        isFacingTarget = true;
    }
    void FaceTargetLogic()
    {
        if (!isFacingTarget) { return; }
        isFacingDefault = false;
        // The vertical component is dropped so the NPC only turns around its up axis.
        Quaternion lookRotation = Quaternion.LookRotation(new Vector3(faceTargetDirection.x, 0, faceTargetDirection.z));
        // Each frame closes about 8 × deltaTime of the remaining angle, roughly 13% at 60 fps.
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 8f);
    }

    void FaceDefaultLogic() 
    {
        if (isFacingTarget) 
        {
            return;
        }

        if (transform.rotation != enemyStartRotation) 
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, enemyStartRotation, Time.deltaTime * 8f);
        }
    }
    #endregion

    #region MOVEMENT
    /// <summary>
    /// While the flag is set, CombatantIsRunning returns false, so the NPC walks even in combat.
    /// </summary>
    public IEnumerator SlowMovement(float time)
    {
        movementSlowed = true;
        yield return new WaitForSeconds(time);
        movementSlowed = false;
    }

    public void StopMoving()
    {
        AIDebugMessage(" has stopped moving");
        movementStopped = true;
    }
    public void StartMoving()
    {
        AIDebugMessage(" has started moving");
        movementStopped = false;
        patrolData.patrolPaused = false;
    }
    /// <summary>
    /// Order matters: a slow always forces walking, combat always runs, and following runs only
    /// while not near the followed target.
    /// </summary>
    public bool CombatantIsRunning() 
    {
        if (movementSlowed) 
        {            
            return false;
        }

        // combat mode always runs.
        if (combatMode == CombatModes.InCombat)
        {
            return true;
        }

        if (combatMode == CombatModes.FollowingFriend) 
        {
            if (followType == FollowType.FollowsFriends)
            {
                // follows and too far away
                if (!IsNearToTarget(targetFriendObj)) 
                {
                    return true;
                }
            }

            if (player != null && followType == FollowType.PlayerOnly)
            {
                // CANNOT FIGHT TO FOLLOW PLAYER
                // follows and too far away
                if (!IsNearToTarget(player))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// The animator's "enemyIsHostile" bool is set from isRunning, not from hostility.
    /// </summary>
    void EnemySpeedCalculation() 
    {
        isRunning = CombatantIsRunning();

        // apply speed and animation
        if (isRunning)
        {
            agent.speed = enemyRunSpeed;
            myAnim.animator.SetBool("enemyIsHostile", true);
        }
        else 
        {
            agent.speed = enemyWalkSpeed;
            myAnim.animator.SetBool("enemyIsHostile", false);
        }

        // impairment debuffs get applied here
        if (myStats.isSlowed > 0)
        {
            agent.speed = agent.speed * myStats.speedMultiplier;
        }

        EnemyWalkSounds();

        // never move when dying
        if (movementStopped || myStats.enemyIsDying)
        {
            agent.isStopped = true;
            return;
        }
        agent.isStopped = false;
    }
    /// <summary>
    /// Keyed to the configured agent.speed rather than the agent's actual velocity.
    /// </summary>
    void EnemyWalkSounds() 
    {
        // walk sounds
        if (agent.speed > 0.1)
        {
            myAudio.ToggleConstantAudio(true, true);
        }
        else
        {
            myAudio.ToggleConstantAudio(false, true);
        }
    }    
    /// <summary>
    /// After patrolPauseTime seconds the pause ends and the next patrol point is chosen.
    /// </summary>
    IEnumerator PauseBeforeNextPoint() 
    {
        patrolData.patrolPaused = true;
        yield return new WaitForSeconds(patrolData.patrolPauseTime);
        patrolData.patrolPaused = false;
        GoToNextPoint();
    }
    void GoToNextPoint()
    {
        patrolData.patrolPaused = false;

        // only navigates when patrolling
        if (combatMode == CombatModes.Patrolling && patrolPoints.Length > 0) 
        {
            if (agent == null) { return; } 
            // set agent destination
            agent.destination = patrolPoints[destPoint].position;

            // incrimentally add to this point until we loop to the original point, again.
            destPoint = (destPoint + 1) % patrolPoints.Length;

            // resume moving
            StartMoving();
        }
    }
    #endregion

    public void Respawn() 
    {
        // Unity's overloaded null check returns early if this component has already been
        // destroyed.
        if (this == null) { return; }
        // A null agent means Start has not run yet, so components and start pose are gathered
        // first.
        if (agent == null)
        {
            EnemyAssignments();
        }
        // Warp moves the agent straight to its start position without pathing.
        agent.Warp(enemyStartPos);
        // set back to patrol
        CombatMode(CombatModes.Patrolling);
    }

    public void OnDeath() 
    {
        mySpawner.EnemyKilled(true);
    }
}
/// <summary>
/// Combat flags read by EnemyController to choose between shooting, melee and support spells.
/// </summary>
[System.Serializable]
public class CombatTypes
{
    public bool onlyShootsAtRange;
    public bool prioritisesFriends;
    public bool spellHeal;
    public bool spellBuff;
    public bool spellMissile = true;
}
/// <summary>
/// Patrol settings and state; patrolPaused is shared by the pause coroutine, StartMoving and
/// GoToNextPoint.
/// </summary>
[System.Serializable]
public class PatrolData
{    public int viewLayerMask;
    public bool patrolPaused;
    public float walkMultiplier = 2;
    public float patrolPauseTime = 3;
}
