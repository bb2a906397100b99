/*
 * Finds what the player is looking at by casting rays along the transform's forward axis against
 * the RaycastLayer mask. Each Update first tries the longer teleport ray. If it finds a transit
 * crystal while the teleport spell is equipped, the target goes to DelusionPlayerSpell and the
 * teleport icon is shown. Otherwise a shorter ray picks an icon from the hit collider's tag and
 * its lock or seal state, then pushes it to UseIconDisplay. Pressing Interact casts again and
 * sends PlayerUse to the hit object when the last icon mode was not None.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerRaycast : MonoBehaviour
{
    public float baseDistanceToTeleport = 100;
    private bool use;

    public float distanceToSee;

    /// <summary>
    /// DelusionPlayerSpell recomputes this when stats refresh; it is raised to
    /// baseDistanceToTeleport whenever it is smaller.
    /// </summary>
    private float finalDistanceToTeleport;
    
    private GameObject useIconScriptParent;
    private UseIconDisplay useIconScript;
    /// <summary>
    /// Icon picked this frame by ShootUsableRaycast; ShootRaycast also reads it to decide whether
    /// to send PlayerUse.
    /// </summary>
    private UseIconDisplayMode useIconMode;
    private SkillDifficulty skillDifficulty;

    private RaycastHit whatIHit;
    private RaycastHit newRaycastHit;
    private LayerMask mask;

    private DelusionInputAsset controls;

    private TransitCrystalPoint transitCrystal;
    
    private void OnEnable()
    {
        // On the first enable, OnEnable runs before Start has created controls, hence the null
        // check; Start enables them itself.
        if (controls != null) { controls.Enable(); }
        RefreshPlayerData();
        // The teleport distance is recalculated only when DelusionStats raises OnStatsRefreshed.
        MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed += CalculateTeleportDistance;
    }

    private void RefreshPlayerData()
    {
        if (MonoSingleton<DelusionManager>.Instance != null)
        {
            MonoSingleton<DelusionManager>.Instance.RefreshPlayer();
        }
    }

    private void OnDisable()
    {
        if (controls != null) { controls.Disable(); }
        if (MonoSingleton<DelusionStats>.Instance != null) { MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed -= CalculateTeleportDistance; }
    }

    private void CalculateTeleportDistance()
    {
        finalDistanceToTeleport = MonoSingleton<DelusionPlayerSpell>.Instance.CalculateSpellValue((int)baseDistanceToTeleport, false);
    }

    private void Start()
    {        
        // The HUD is looked up by its absolute hierarchy path.
        useIconScriptParent = GameObject.Find("/HUDCanvas/HUD_Toggle/HUD_Central");
        useIconScript = useIconScriptParent.GetComponent<UseIconDisplay>();
        mask = LayerMask.GetMask("RaycastLayer");
        controls = new DelusionInputAsset();
        controls.Player.Interact.performed += ctx => ShootRaycast();
        controls.Enable();
    }

    void ShootRaycast()
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING) { return; } 
        if (Physics.Raycast(transform.position, transform.forward, out newRaycastHit, distanceToSee, mask) && MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            // While a teleport target is shown, this field stays None because that path writes the
            // icon straight to UseIconDisplay, so Interact sends nothing then.
            if (useIconMode != UseIconDisplayMode.None) 
            {
                // RayTrigParent objects get PlayerUse through SendMessageUpwards, which also
                // reaches their parents; other tags get it on the hit object only.
                if (newRaycastHit.collider.CompareTag("RayTrigParent"))
                {
                    newRaycastHit.transform.SendMessageUpwards("PlayerUse");
                }
                else
                {
                    newRaycastHit.transform.SendMessage("PlayerUse");
                }
            }
        }
    }

    private void Update()
    {
        // Reset each frame so a miss means no icon.
        useIconMode = UseIconDisplayMode.None;
        // A teleport target takes priority; the usable ray and its icon update run only when none
        // is in view.
        if (!ShootTeleportRaycast()) { ShootUsableRaycast(); }
    }

    bool ShootTeleportRaycast()
    {
        // Keeps the teleport ray from ever being shorter than the base distance.
        if (finalDistanceToTeleport < baseDistanceToTeleport)
        {
            finalDistanceToTeleport = baseDistanceToTeleport;
        }
        Debug.DrawRay(transform.position, transform.forward * finalDistanceToTeleport, Color.magenta);

        if (Physics.Raycast(transform.position, transform.forward, out whatIHit, finalDistanceToTeleport, mask))
        {
            if (whatIHit.collider.CompareTag("RayTrigTeleport"))
            {
                // We only need to cache the TransitCrystal once per viewpoint.
                if (transitCrystal == null || transitCrystal.gameObject != whatIHit.collider.gameObject) { transitCrystal = whatIHit.collider.gameObject.GetComponent<TransitCrystalPoint>(); }
                
                if (transitCrystal != null && MonoSingleton<DelusionPlayerSpell>.Instance.teleportEquipped)
                {
                    MonoSingleton<DelusionPlayerSpell>.Instance.teleportTransform = transitCrystal.ReturnSpawnPoint(); 
                    useIconScript.useIconMode = UseIconDisplayMode.Teleport;
                    MonoSingleton<DelusionPlayerSpell>.Instance.canTeleport = true;
                    return true;
                } 
            }
        }
        // Any miss, wrong tag or unequipped spell clears the cached crystal and blocks
        // teleporting.
        transitCrystal = null;
        MonoSingleton<DelusionPlayerSpell>.Instance.canTeleport = false;
        return false;
        
    }

    void ShootUsableRaycast()
    {
        Debug.DrawRay(transform.position, transform.forward * distanceToSee, Color.magenta);

        // Tags are tested in turn and a later match would overwrite useIconMode; a collider
        // carries one tag, so at most one branch applies.
        if (Physics.Raycast(transform.position, transform.forward, out whatIHit, distanceToSee, mask))
        {
            
            // RayTrig is the tag
            if (whatIHit.collider.CompareTag("RayTrig") || whatIHit.collider.CompareTag("RayTrigParent"))
            {
                useIconMode = UseIconDisplayMode.Use;
            }

            if (whatIHit.collider.CompareTag("RayTrigBed"))
            {
                useIconMode = UseIconDisplayMode.Bed;
            }

            if (whatIHit.collider.CompareTag("RayTrigTalk"))
            {
                useIconMode = UseIconDisplayMode.Talk;
            }

            if (whatIHit.collider.CompareTag("RayTrigDoor"))
            {
                useIconMode = UseIconDisplayMode.Door;
            }

            // Pickable objects show Lock only while their door or lock is locked, and Use
            // otherwise. If none of the three components is present, the mode stays None.
            if (whatIHit.collider.CompareTag("RayTrigPick"))
            {
                if (whatIHit.collider.GetComponent<DoorsDelusion>() != null)
                {
                    DoorsDelusion doorScript = whatIHit.collider.GetComponent<DoorsDelusion>();
                    DoorsDelusionCalc(doorScript);
                }
                else if (whatIHit.collider.GetComponent<DoorsDelusionBridge>() != null)
                {
                    DoorsDelusionBridge doorScript = whatIHit.collider.GetComponent<DoorsDelusionBridge>();
                    DoorsDelusionBridgeCalc(doorScript);
                }
                else if (whatIHit.collider.GetComponent<LockStats>() != null)
                {
                    LockStats lockScript = whatIHit.collider.GetComponent<LockStats>();
                    if (lockScript.isLocked)
                    { 
                        skillDifficulty = lockScript.skillDifficulty;
                        useIconMode = UseIconDisplayMode.Lock;
                    }
                    else { useIconMode = UseIconDisplayMode.Use; }
                }
                
            }

            if (whatIHit.collider.CompareTag("RayTrigLore"))
            {
                if (whatIHit.collider.GetComponent<LoreStats>() != null)
                {
                    LoreStats loreScript = whatIHit.collider.GetComponent<LoreStats>();
                    // Sealed lore shows the Lore icon with its difficulty; unsealed lore shows
                    // nothing and cannot be used.
                    if (loreScript.isSealed)
                    {
                        skillDifficulty = loreScript.skillDifficulty;
                        useIconMode = UseIconDisplayMode.Lore;
                    }
                    else { useIconMode = UseIconDisplayMode.None; }
                }
            }
        }

        // skillDifficulty is written every frame but keeps the last locked or sealed target's
        // value until another replaces it.
        if (useIconScript != null)
        {
            useIconScript.useIconMode = useIconMode;
            useIconScript.skillDifficulty = skillDifficulty;
        }
    }
    
    /// <summary>
    /// Same rule as DoorsDelusionBridgeCalc: locked shows Lock with the door's difficulty, and
    /// anything else shows Use.
    /// </summary>
    private void DoorsDelusionCalc(DoorsDelusion doorScript)
    {
        if (doorScript.doorStats.isLocked == DoorsDelusionStats.IsLocked.Locked)
        {
            skillDifficulty = doorScript.doorStats.skillDifficulty;
            useIconMode = UseIconDisplayMode.Lock;
        }
        else { useIconMode = UseIconDisplayMode.Use; }
    }
    
    private void DoorsDelusionBridgeCalc(DoorsDelusionBridge doorScript)
    {
        if (doorScript.doorStats.isLocked == DoorsDelusionStats.IsLocked.Locked)
        {
            skillDifficulty = doorScript.doorStats.skillDifficulty;
            useIconMode = UseIconDisplayMode.Lock;
        }
        else { useIconMode = UseIconDisplayMode.Use; }
    }
}
