/*
 * Drives a first-person player through a CharacterController. Input events from the DelusionInput
 * singleton trigger jumps, dodges, crouches and sprint sounds. Each frame, Update applies walking
 * or a decaying dodge, then gravity, stamina regeneration, movement tracking and the grounded
 * check. Speed and jump height scale with agility and crouch speed with guile, and landing after a
 * long fall deals damage. Crouch, dodge and move-state flags live in the DelusionPlayerActions
 * singleton, stamina and damage go through DelusionStats, and at start the player is moved to the
 * starting transform with the controller switched off for a tenth of a second.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerMove : MonoBehaviour
{
    public CharacterController controller;

    [Header("Player Move Stats")]
    public float speed = 8f;
    public float sprintMultiplier = 1.5f;
    public float gravity = -18f;
    
    /// <summary>
    /// GravityCalculation clamps vertical velocity into maxGravity..maxJump, which is -60 to 30
    /// with these defaults.
    /// </summary>
    public float maxGravity = -60f;
    public float maxJump = 30f;
    
    public float jumpHeight = 1.2f;
    public float dodgeForce = 25f;
    public float dodgeDecay = 6f;

    /// <summary>
    /// Safe fall time after JustLanded has scaled timeUntilFallDamage by agility.
    /// </summary>
    private float modifiedTimeUntilDamage;
    public float timeUntilFallDamage = 1.2f;

    /// <summary>
    /// A negative stamina change, charged only when a dodge has a direction.
    /// </summary>
    public int dodgeStaminaCost = -20;
    public float timeBeforeStaminaCost = 15f;
    private float staminaCostCounter;
    
    private float finalSpeed;

    [Header("Crouch")]
    public bool isCrouched;
    private float controllerHeight;
    private Vector3 controllerCentre;
    public PlayerLook playerLook;
    public Transform head_crouchedPos;
    public Transform head_raisedPos;
    /// <summary>
    /// These are static, so every PlayerMove instance shares the values set by the most recent
    /// Awake.
    /// </summary>
    private static Vector3 uncrouchTestOrigin;
    private static float uncrouchTestDist;
    private static float uncrouchTestRadius;
    private int playerLayerMask;
    private RaycastHit[] raycastResults = new RaycastHit[4];

    private float vertInput;
    private float horizInput;
    private float debugFlyInput;
    private Vector3 velocity;
    public bool isGrounded;
    public Vector3 moveDirection; 
    private Vector3 lastPosition;
    public bool isMoving;
    public float moveSpeed;
    private bool previouslyWasGrounded;
    private float timeSpentFalling;
    private Vector3 dodgeVector;
    
    // controls
    private Vector2 moveVector;
    private Vector2 moveVectorConstant;
    private DelusionInputAsset delusionControls;
    private Transform tr;

    private void Awake()
    {
        tr = transform;
        delusionControls = new DelusionInputAsset();
        delusionControls.Player.Move.performed += ctx => moveVectorConstant = ctx.ReadValue<Vector2>();

        controllerHeight = controller.height;
        controllerCentre = controller.center;

        // The probe sphere is narrowed by the skin width. It starts one radius below the transform
        // and sweeps upward half the standing height plus that radius.
        uncrouchTestRadius = controller.radius - controller.skinWidth;
        uncrouchTestOrigin = new Vector3(0f, -uncrouchTestRadius, 0f);
        uncrouchTestDist = (controllerHeight / 2f) + uncrouchTestRadius;
        playerLayerMask = GetLayerMask();
    }

    private void Start()
    {
        if (!MonoSingleton<DelusionManager>.Instance.debugMode)
        {
            StartCoroutine(DelayedSpawn());
        }
    }

    /// <summary>
    /// Waits one frame, then moves the player to the starting transform.
    /// </summary>
    private System.Collections.IEnumerator DelayedSpawn()
    {
        yield return 0;
        PlayerPositionAtStart();
    }
    
    private void PlayerPositionAtStart()
    {
        // CharacterController overwrites transform changes made while it is enabled, so it is
        // switched off before the position and rotation are set. Update returns early until
        // DelayedMove turns it back on.
        controller.enabled = false;
        Transform pos = MonoSingleton<DelusionPlayerActions>.Instance.GetPlayerStartingPos();
        tr.position = pos.position;
        tr.rotation = pos.rotation;
        StartCoroutine(DelayedMove());
    }
    
    private System.Collections.IEnumerator DelayedMove()
    {
        yield return new WaitForSeconds(0.1f);
        Debug.Log("[MOVEMENT ENABLED");
        // Clears dodge motion and fall time before the controller resumes.
        NullifyPlayerMovement();
        controller.enabled = true;
    }

    private void OnEnable()
    {
        delusionControls.Enable();
        dodgeVector = Vector3.zero;
        // The stamina threshold drops by 2 every 60 seconds while the component is enabled, first
        // 60 seconds after enabling.
        InvokeRepeating(nameof(VerySlowUpdate), 60f, 60f);
        // Without the input singleton, none of the action handlers are attached.
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.Move += MovePlayer;
            MonoSingleton<DelusionInput>.Instance.Jump += Jump;
            MonoSingleton<DelusionInput>.Instance.Sprint += Sprint;
            MonoSingleton<DelusionInput>.Instance.Dodge += Dodge;
            MonoSingleton<DelusionInput>.Instance.Crouch += Crouch;
        }
        else
        {
            Debug.LogError("PlayerMove Cannot access DelusionInput because it is NULL.");
        }
    }
    
    private void OnDisable()
    {
        delusionControls.Disable();
        CancelInvoke(nameof(VerySlowUpdate));
        OnDestroy(); // the input handlers go as well; OnEnable adds them again
    }

    private void OnDestroy()
    {
        if (MonoSingleton<DelusionInput>.Instance == null) { return; }
        MonoSingleton<DelusionInput>.Instance.Move -= MovePlayer;
        MonoSingleton<DelusionInput>.Instance.Jump -= Jump;
        MonoSingleton<DelusionInput>.Instance.Sprint -= Sprint;
        MonoSingleton<DelusionInput>.Instance.Dodge -= Dodge;
        MonoSingleton<DelusionInput>.Instance.Crouch -= Crouch;
    }
    
    private void Update()
    {
        if (!controller.enabled) { return; }
        // Order matters here. The walk or dodge move comes first, then gravity, and GroundedCheck
        // runs last, so isGrounded reflects both moves and is the value the Jump, Sprint and Dodge
        // handlers read until the next check.
        MoveCalculation();
        if (!MonoSingleton<DelusionManager>.Instance.noGravityCheat) { GravityCalculation(); }
        MonoSingleton<DelusionStats>.Instance.CalculateRegen();
        CheckIsMoving();
        GroundedCheck();
    }

    private void VerySlowUpdate()
    {
        ReduceStaminaThreshold();
    }

    private void ReduceStaminaThreshold()
    {
        if (MonoSingleton<DelusionStats>.Instance != null && MonoSingleton<DelusionStats>.Instance.characterStats != null)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeStaminaThreshold(-2);
        }
    }

    /// <summary>
    /// Resets the dodge and the fall timer and marks the player grounded; the zero-length Move does
    /// not displace the controller.
    /// </summary>
    public void NullifyPlayerMovement()
    {
        dodgeVector = Vector3.zero;
        controller.Move(Vector3.zero);
        isGrounded = true;
        timeSpentFalling = 0;
    }

    /// <summary>
    /// isMoving is true whenever the transform changed since the previous Update, whatever the
    /// cause: walking, dodging, gravity or placement.
    /// </summary>
    private void CheckIsMoving()
    {
        if (lastPosition != tr.position) { isMoving = true; }
        else { isMoving = false; }
        lastPosition = tr.position;
    }
    
    private void MovePlayer()
    {
    }

    /// <summary>
    /// Toggles crouch using the flag held in DelusionPlayerActions. Standing up happens only when
    /// HeadroomIsClear finds nothing overhead; otherwise the player stays crouched. The controller
    /// is disabled while its height and center change.
    /// </summary>
    public void Crouch()
    {
        controller.enabled = false;
        bool crouchCheck = MonoSingleton<DelusionPlayerActions>.Instance.isCrouched;
        if (!crouchCheck) { CrouchDown(); }
        else if (crouchCheck && HeadroomIsClear()) { CrouchReturn(); }
        controller.enabled = true;
    }
    
    private void CrouchDown()
    {
        // The standing size is captured on every crouch, so CrouchReturn restores whatever height
        // and center the controller had just before.
        controllerHeight = controller.height;
        controllerCentre = controller.center;
        
        controller.height = 1f;
        controller.center = new Vector3(0f, -0.5f, 0f);
        
        // PlayerLook.Crouch is called the same way for crouching and standing.
        playerLook.Crouch();

        MonoSingleton<DelusionPlayerActions>.Instance.isCrouched = true;
    }

    private void CrouchReturn()
    {
        controller.height = controllerHeight;
        controller.center = controllerCentre;
        
        playerLook.Crouch();
        
        MonoSingleton<DelusionPlayerActions>.Instance.isCrouched = false;
    }

    private float CalculateCrouchMultiplier()
    {
        // crouchMultiplier in the formula is the base multiplier.  It can be adjusted here.
        float crouchMultiplier = 0.4f;
        float agilityDiff = (MonoSingleton<DelusionStats>.Instance.characterStats.guile.GetValue(true) / 10); // 10 -> 100.
        agilityDiff /= 3;

        // The factor starts at 0.4 and gains a third of guile/10, clamped to 0.4..0.7, so crouched
        // speed is never above 70% of the uncrouched speed.
        return Mathf.Clamp(crouchMultiplier + agilityDiff, crouchMultiplier, 0.7f);
    }

    private bool HeadroomIsClear()
    {
        Vector3 crouchCheckOrigin = tr.position + uncrouchTestOrigin;
        Debug.DrawRay(crouchCheckOrigin, new Vector3(0f, uncrouchTestDist, 0f), Color.magenta);
        // Any non-trigger hit on a layer the player collides with blocks standing; only the first
        // hit is named in the log.
        if (Physics.SphereCastNonAlloc(crouchCheckOrigin, uncrouchTestRadius, Vector3.up, raycastResults, uncrouchTestDist, playerLayerMask, QueryTriggerInteraction.Ignore) > 0)
        {
            Debug.Log("Head is obstructed by" + raycastResults[0].collider.name);
            return false;
        }
        return true;
    }
    
    private void Jump()
    {
        if (!isGrounded || !controller.enabled) { return; }
        float agilityMod = (MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() / 50) + 1;
        float jumpHeightFinal = jumpHeight * agilityMod;
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.jump);
        // Uses v = sqrt(2·|g|·h) for the launch speed. With agilityMod 1, jumpHeight 1.2 and
        // gravity -18, that is sqrt(43.2) ≈ 6.57 upward, which GravityCalculation then wears down.
        velocity.y = Mathf.Sqrt(jumpHeightFinal * -2f * gravity);
    }

    private void Sprint()
    {
        // Only a sound is played here; the speed boost comes from SpeedCalculation reading
        // sprintHeld every frame.
        if (!isGrounded || !controller.enabled || MonoSingleton<DelusionPlayerActions>.Instance.isCrouched) { return; }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.sprint);
    }
    
    private void Dodge()
    {
        // A dodge needs ground contact, no dodge already running, an active controller and a
        // standing posture.
        if (!isGrounded || MonoSingleton<DelusionPlayerActions>.Instance.isDodging || !controller.enabled || MonoSingleton<DelusionPlayerActions>.Instance.isCrouched) { return; }
        dodgeVector = DirectionCalculation(dodgeForce);
        
        // The dodge is the current input direction scaled by dodgeForce, so with no movement input
        // it is zero and nothing is charged.
        if (dodgeVector.magnitude == 0) { return; }

        // If ChangeStamina reports false, the vector is cleared and the dodge never starts.
        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(dodgeStaminaCost, true))
        {
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.sprint);
            Debug.Log("dodgeVector = DirectionCalculation(dodgeForce) = " + dodgeVector);
        }  
        else { dodgeVector = Vector3.zero; }
    }
    
    /// <summary>
    /// Speed is base speed times agilityMod, times sprintMultiplier when sprint is held and not
    /// crouched, times the crouch factor when crouched. With agilityMod 1 the defaults give 8
    /// walking, 12 sprinting and 3.2 to 5.6 crouched.
    /// </summary>
    public float SpeedCalculation()
    {
        float agilityMod = (MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() / 50f) + 1;
        bool crouchCheck = MonoSingleton<DelusionPlayerActions>.Instance.isCrouched;
        if (MonoSingleton<DelusionInput>.Instance.sprintHeld && !crouchCheck)
        {
            finalSpeed = speed * sprintMultiplier * agilityMod;
        }
        else
        {
            finalSpeed = speed * agilityMod;
        }

        if (crouchCheck)
        {
            finalSpeed *= CalculateCrouchMultiplier();
        }

        return finalSpeed;
    }

    /// <summary>
    /// Builds (x, fly, y) from the move input scaled by multiplier and rotates it by the player's
    /// rotation into world space. The vertical fly part is nonzero only in debug cheat mode, and
    /// the input is not normalized.
    /// </summary>
    public Vector3 DirectionCalculation(float multiplier)
    {
        if (MonoSingleton<DelusionManager>.Instance.debugCheatMode)
        {
            debugFlyInput = MonoSingleton<DelusionInput>.Instance.debugFlyValue * multiplier;
        }
        else
        {
            debugFlyInput = 0f;
        }
        vertInput = MonoSingleton<DelusionInput>.Instance.moveInput.y *  multiplier; // forward/backward
        horizInput = MonoSingleton<DelusionInput>.Instance.moveInput.x * multiplier; // left/right

        return tr.rotation * new Vector3(horizInput, debugFlyInput, vertInput); 
    }


    private void MoveCalculation()
    {
        // Outside RUNNING, no walk or dodge is applied and moveState stays as it was, though
        // Update still applies gravity.
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING) { return; }
        
        // A dodge vector longer than 3.2 replaces walking. Each frame Lerp removes
        // dodgeDecay·deltaTime of it: with force 25, decay 6 and 60 fps that is 10% a frame, so it
        // falls under 3.2 after about 20 frames, roughly a third of a second.
        if (dodgeVector.magnitude > 3.2f)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.isDodging = true;
            controller.Move(dodgeVector * Time.deltaTime);
            dodgeVector = Vector3.Lerp(dodgeVector, Vector3.zero, dodgeDecay * Time.deltaTime); 
        }
        else
        {
            MonoSingleton<DelusionPlayerActions>.Instance.isDodging = false;
            moveDirection = DirectionCalculation(1f);
            moveSpeed = SpeedCalculation();
            controller.Move(moveSpeed * Time.deltaTime * moveDirection);

            // This flag follows input length, while the local isMoving follows actual
            // displacement.
            if (moveDirection.magnitude > 0.1)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.isMoving = true;
            }
            else { MonoSingleton<DelusionPlayerActions>.Instance.isMoving = false; }
        }
        
        
        // Airborne wins first, then forward input above 0.5, then backward below -0.5.
        // Sideways-only or weak input counts as still, and isGrounded here is still from the
        // previous frame's GroundedCheck.
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            // AIRBORNE
            if (!isGrounded) { MonoSingleton<DelusionPlayerActions>.Instance.moveState = DelusionPlayerActions.MoveState.airborne; return;}
        
            // MOVING FORWARDS
            if (MonoSingleton<DelusionInput>.Instance.moveInput.y > 0.5)  { MonoSingleton<DelusionPlayerActions>.Instance.moveState = DelusionPlayerActions.MoveState.movingForwards; return; }
        
            // MOVING BACKWARDS
            if (MonoSingleton<DelusionInput>.Instance.moveInput.y < -0.5) { MonoSingleton<DelusionPlayerActions>.Instance.moveState = DelusionPlayerActions.MoveState.movingBackwards; return; }
            
            // STILL
            MonoSingleton<DelusionPlayerActions>.Instance.moveState = DelusionPlayerActions.MoveState.still;
        }        
    }

    /// <summary>
    /// Gains one unit per second, two while sprint is held. Each time it reaches
    /// timeBeforeStaminaCost (15), the threshold drops by 1 and the counter restarts: every 15 s
    /// walking or 7.5 s sprinting.
    /// </summary>
    private void CheckStaminaCounter()
    {
        if (MonoSingleton<DelusionInput>.Instance.sprintHeld)
        {
            staminaCostCounter += Time.deltaTime * 2; // When sprinting the base reduction is +1.  A total of 2 per second.
        }
        else
        {
            staminaCostCounter += Time.deltaTime;
        }
        if (staminaCostCounter >= timeBeforeStaminaCost)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeStaminaThreshold(-1);
            staminaCostCounter = 0;
        }
    }
    
    private void GroundedCheck()
    {
        // With the no-gravity cheat the player counts as grounded and fall time never builds up.
        if (MonoSingleton<DelusionManager>.Instance.noGravityCheat) { timeSpentFalling = 0f; isGrounded = true; return; }
        
        isGrounded = controller.isGrounded;
        if (!isGrounded) { timeSpentFalling += Time.deltaTime; }
        // Landing is detected on the change from not grounded at the previous check to grounded
        // now, so JustLanded runs once per landing.
        if (!previouslyWasGrounded && isGrounded)
        {
            // Just landed
            JustLanded();
        }

        previouslyWasGrounded = isGrounded;
    }

    private void JustLanded()
    {
        float agilityMod = (MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() / 50) + 1;
        // With agilityMod 1 the safe fall time stays at 1.2 seconds; a higher agility lengthens
        // it.
        modifiedTimeUntilDamage = timeUntilFallDamage;
        modifiedTimeUntilDamage *= agilityMod;

        // The ringFeather item buff cancels fall damage entirely.
        bool featherRing = MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringFeather");

        if (timeSpentFalling > modifiedTimeUntilDamage && !featherRing)
        {
            // Only the time beyond the safe limit counts, clamped to 1..20 s, so a damaging fall
            // deals 30 to 505. For example, 2.5 s of falling at agilityMod 1 leaves 1.3 s, giving
            // 5 + 32 = 37.
            timeSpentFalling -= modifiedTimeUntilDamage;
            timeSpentFalling = Mathf.Clamp(timeSpentFalling, 1, 20);
            
            float extraTimeDamage = timeSpentFalling * 25; // 40 seems a bit high on long drops, it don't feel great.
            float baseFallDamage = 5;
            int finalDamage = (int)baseFallDamage + (int)extraTimeDamage;
            
            Debug.Log("Fell for " + finalDamage + " damage.  extraHealthDamage = timeSpentFalling * 40: " + (int)extraTimeDamage);
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.boneCrunch);
            
            // With the Speed Spell buff, TakeDamage gets false instead of true as its second
            // argument.
            if (MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Speed Spell"))
            {
                MonoSingleton<DelusionStats>.Instance.TakeDamage(finalDamage, false, false);
            }
            else
            {
                MonoSingleton<DelusionStats>.Instance.TakeDamage(finalDamage, true, false);
            }
            
            Debug.Log("[FALL CALC] timeUntilFallDamage: " + timeUntilFallDamage + " modifiedTimeUntilDamage: " + modifiedTimeUntilDamage + " timeSpentFalling: " + timeSpentFalling + " finalDamage: " + finalDamage);
        }
        // Fall time resets on every landing, whether or not it hurt.
        timeSpentFalling = 0f;
    }

    /// <summary>
    /// While grounded and moving down, the velocity is reset to gravity·0.2 (-3.6) before this
    /// frame's gravity is added, so standing keeps a small steady downward push instead of an
    /// ever-growing one. This vertical move is a second Move call per frame, separate from
    /// MoveCalculation.
    /// </summary>
    private void GravityCalculation()
    {
        // On the ground.
        if (isGrounded && velocity.y < 0f) { velocity.y = gravity * 0.2f; }
        // Always falling so add to Y
        velocity.y += gravity * Time.deltaTime;
        velocity.y = Mathf.Clamp(velocity.y, maxGravity, maxJump);
        controller.Move(velocity * Time.deltaTime);
    }

    /// <summary>
    /// Sets a bit for each of the 32 layers the physics collision matrix lets the player's own
    /// layer collide with; the headroom sphere cast uses this mask.
    /// </summary>
    private int GetLayerMask()
    {
        int playerLayer = gameObject.layer;
        int finalMask = 0;
        for (int i = 0; i < 32; i++)
        {
            if (!Physics.GetIgnoreLayerCollision(playerLayer, i))
            {
                finalMask |= 1 << i;
            }
        }
        return finalMask;
    }
}
