/*
 * Keeps a picture of nearby combatants for one enemy by sorting everything that enters its sphere
 * trigger into three lists: hostile but unseen, hostile and seen, and friendly. Trigger enter and
 * exit events fill and empty the lists. A 0.2 second loop moves hostiles between the unseen and
 * seen lists using the view cone, hearing range and a linecast, and a 4 second loop re-scans the
 * sphere, refreshes targets and widens the sphere in combat. List changes lead into
 * RecalculateTarget, which picks the nearest seen enemy, nearest friend and weakest friend,
 * re-sorting the player first by the controller's hostility toward it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyDetector : MonoBehaviour
{
    /// <summary>
    /// Set in Start from this object's own SphereCollider; its radius is both the trigger size and
    /// the base for the hearing range.
    /// </summary>
    [HideInInspector] public SphereCollider sphereCollider;
    /// <summary>
    /// The inspector radius is captured once so UpdateSphereRadius scales from it rather than
    /// compounding the 1.2 factor every 4 seconds.
    /// </summary>
    private float sphereDefaultRadius;

    public GameObject playerObj;
    public EnemyController myController;
    public CombatantTrigger combatantTrigger;

    [Header("Hostility Lists")]
    public List<GameObject> enemyCombatants = new List<GameObject>();
    /// <summary>
    /// Hostile combatants that passed a sight check; only this list feeds the enemy target.
    /// </summary>
    public List<GameObject> enemyCombatantsDetected = new List<GameObject>();
    public List<GameObject> friendlyCombatants = new List<GameObject>();

    public GameObject currentEnemyTarget;
    public GameObject currentFriendlyTarget;
    public GameObject currentLowHealthFriend;

    /// <summary>
    /// Fraction of the current sphere radius within which targets outside the view cone can still
    /// be noticed, e.g. radius 10 gives 6 units.
    /// </summary>
    public float percentageHearingRange = 0.6f;
    /// <summary>
    /// Full cone width in degrees; FieldOfVisionCheck compares against half of it, so 110 accepts
    /// targets up to 55 degrees off forward.
    /// </summary>
    public float fieldOfViewAngle = 110f;
    public float alertRadius = 15f;

    // Start is called before the first frame update
    void Start()
    {
        sphereCollider = GetComponent<SphereCollider>();
        sphereDefaultRadius = sphereCollider.radius;
    }

    private void OnEnable()
    {
        // Both loops are started by method name; OnDisable cancels them, so disabling and
        // re-enabling restarts both with their initial delays.
        InvokeRepeating("SlowUpdate", 0.2f, 0.2f);
        InvokeRepeating("VerySlowUpdate", 4f, 4f);
    }
    private void OnDisable()
    {
        CancelInvoke();
    }

    void SlowUpdate()
    {
        TryToSeeAllEnemies();
    }

    void VerySlowUpdate()
    {
        // Reconciling first means anything the triggers missed is already sorted when targets are
        // picked.
        GetItemsInsideCollider();
        RecalculateTarget();
        UpdateSphereRadius();
    }

    public void ResetDetectionLists()
    {
        enemyCombatants.Clear();
        enemyCombatantsDetected.Clear();
        friendlyCombatants.Clear();
        playerObj = null;
        RecalculateTarget();
    }

    void DebugLogNote(string note)
    {
        // Logs under the grandparent's name; transform.parent is dereferenced before the null
        // check, so a parent must exist.
        if (gameObject.transform.parent.transform.parent != null)
        {
            Debug.Log(gameObject.transform.parent.transform.parent.name + note);
        }
    }

    void UpdateSphereRadius()
    {
        if (myController.combatMode == EnemyController.CombatModes.InCombat)
        {
            // In combat the sphere grows by 20 percent, e.g. default radius 10 becomes 12, which
            // also stretches the hearing range and the re-scan area.
            sphereCollider.radius = sphereDefaultRadius * 1.2f;
        }
        else
        {
            sphereCollider.radius = sphereDefaultRadius;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        ProcessCollider(other);
    }

    /// <summary>
    /// Routes a collider by tag; only the player path reports whether a list changed, so a
    /// combatant always returns false here.
    /// </summary>
    private bool ProcessCollider(Collider other)
    {
        if (other.CompareTag("Combatant"))
        {
            CheckCombatant(other.gameObject);
        }
        else if (other.CompareTag("Player"))
        {
            return CheckPlayer(other.gameObject);
        }
        return false;
    }

    private void OnTriggerExit(Collider other)
    {
        // Exit clears the object from all three lists, since nothing else records which list holds
        // it.
        if (other.CompareTag("Combatant") || other.CompareTag("Player"))
        {
            RemoveCombatantFromList(other.gameObject, enemyCombatants);
            RemoveCombatantFromList(other.gameObject, enemyCombatantsDetected);
            RemoveCombatantFromList(other.gameObject, friendlyCombatants);
            RecalculateTarget();
        }
    }


    public void GetItemsInsideCollider()
    {
        // Re-scans at the current radius, catching objects that were already inside when the
        // collider enabled or whose enter event was missed.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, sphereCollider.radius);

        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (!CheckCollidersTags(hitColliders[i]))
            {
                continue;
            }

            // Only colliders absent from every list are re-processed, so already sorted objects
            // keep their classification.
            if (!CheckColliderInLists(hitColliders[i].gameObject))
            {
                Debug.Log("[COMBATANTS] [ERROR] - Sphere Overlap Collider found a combatant that was missed by OntriggerExit / Enter.");
                ProcessCollider(hitColliders[i]);
            }
        }
    }

    bool CheckCollidersTags(Collider other)
    {
        if (other.CompareTag("Combatant") || other.CompareTag("Player"))
        {
            return true;
        }
        return false;
    }

    bool CheckColliderInLists(GameObject combatant)
    {
        bool isInList = false;
        // Priority is seen, then unseen hostile, then friendly: an object already found in an
        // earlier list loses its entry in a later one, e.g. an object in both
        // enemyCombatantsDetected and friendlyCombatants loses the friendly entry.
        if (CheckCombatantIsInList(combatant, enemyCombatantsDetected))
        {
            isInList = true;
        }
        if (CheckCombatantIsInList(combatant, enemyCombatants))
        {
            if (isInList)
            {
                RemoveCombatantFromList(combatant, enemyCombatants);
            }
            isInList = true;
        }
        if (CheckCombatantIsInList(combatant, friendlyCombatants))
        {
            if (isInList)
            {
                RemoveCombatantFromList(combatant, friendlyCombatants);
            }
            isInList = true;
        }
        return isInList;
    }

    private bool CheckCombatantIsAlive(GameObject combatant)
    {
        // Inactive objects count as dead; objects without a CombatantTrigger are assumed alive,
        // otherwise the owning controller's dying flag decides.
        if (!combatant.activeInHierarchy)
        {
            return false;
        }

        CombatantTrigger comTrig = combatant.GetComponent<CombatantTrigger>();
        if (comTrig == null) { return true; }
        if (comTrig.enemycontroller.myStats.enemyIsDying)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Refuses duplicates and returns whether the list changed; every successful add reruns target
    /// selection whatever triggerUpdate says.
    /// </summary>
    bool AddCombatantToList(GameObject combatant, List<GameObject> combatants, bool triggerUpdate)
    {
        if (CheckCombatantIsInList(combatant, combatants))
        {
            return false;
        }

        combatants.Add(combatant);
        RecalculateTarget();
        return true;
    }

    bool CheckCombatantIsInList(GameObject combatant, List<GameObject> combatants)
    {
        // Membership test with a side effect: a listed object that has gone inactive is removed
        // and reported as absent.
        if (combatants.Contains(combatant))
        {
            if (!combatant.activeInHierarchy)
            {
                RemoveCombatantFromList(combatant, combatants);
                return false;
            }
            return true;
        }
        return false;
    }

    public void RemoveCombatantFromDetectedEnemies(GameObject combatant)
    {
        // Only deactivated objects are removed; an active combatant stays in the seen list.
        if (!combatant.activeInHierarchy)
        {
            RemoveCombatantFromList(combatant, enemyCombatantsDetected);
        }
    }

    bool RemoveCombatantFromList(GameObject combatant, List<GameObject> combatants)
    {
        if (combatants.Contains(combatant))
        {
            combatants.Remove(combatant);
            combatants.TrimExcess();
            return true;
        }
        return false;
    }

    bool CheckIfPlayerIsInLists()
    {
        bool foundPlayer = false;
        if (playerObj == null) { return false; }
        if (CheckCombatantIsInList(playerObj, enemyCombatants)) { foundPlayer = true; }
        if (CheckCombatantIsInList(playerObj, enemyCombatantsDetected)) { foundPlayer = true; }
        if (CheckCombatantIsInList(playerObj, friendlyCombatants)) { foundPlayer = true; }

        // The alert notice fires whenever this enemy is in combat, whether or not the player was
        // found in a list.
        if (myController.combatMode == EnemyController.CombatModes.InCombat)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.EnemyAlerted();
        }
        return foundPlayer;
    }



    public bool CombatantIsPlayer(GameObject combatant)
    {
        // Both the Player and PlayerDamage tags count as the player.
        if (combatant.CompareTag("Player")) { return true; }
        if (combatant.CompareTag("PlayerDamage")) { return true; }

        return false;
    }

    private bool CheckCombatant(GameObject combatant)
    {
        EnemyController controller = TryGetControllerObject(combatant);
        // Skips the trigger belonging to this detector's own controller so an enemy never lists
        // itself.
        if (controller == myController) { return false; }

        if (CheckControllerIsEnemy(controller))
        {
            return AddCombatantToList(combatant, enemyCombatants, true);
        }

        return AddCombatantToList(combatant, friendlyCombatants, true);
    }

    public bool CheckControllerIsEnemy(EnemyController otherController)
    {
        // Hostility starts true and each rule below can only clear it, so a combatant matching
        // none of them is an enemy.
        bool isHostile = true;

        if (otherController.hostileType == EnemyController.HostileType.CannotFight) { isHostile = false; }

        if (myController.myFaction == Factions.Minion)
        {
            // Minions treat only minions of the same combatant type as allies; a minion of another
            // type is hostile.
            if (otherController.myFaction == Factions.Minion && otherController.myCombatantType == myController.myCombatantType) //same type of minions considered allies.
            {
                isHostile = false;
            }
        }
        else if (myController.myFaction == Factions.Player)
        {
            if (otherController.myFaction == Factions.Player)
            {
                isHostile = false;
            }
            else if (MonoSingleton<DelusionRegions>.Instance.CheckHostileToPlayer(otherController.myFaction) == false)
            {
                isHostile = false;
            }
        }
        else
        {
            if (otherController.myFaction == myController.myFaction)
            {
                isHostile = false;
            }
        }

        // Explicit friendly factions on this controller override every rule above.
        foreach (Factions faction in myController.friendlyFactions)
        {
            if (faction == otherController.myFaction)
            {
                isHostile = false;
                break;
            }
        }      

        return isHostile;
    }

    private EnemyController TryGetControllerObject(GameObject other)
    {
        if (other.GetComponent<CombatantTrigger>() != null && other.GetComponent<CombatantTrigger>().enemycontroller != null)
        {
            return other.GetComponent<CombatantTrigger>().enemycontroller;
        }
        return null;
    }

    GameObject TryGetPlayer(GameObject other)
    {
        if (other.GetComponent<CombatantTrigger>() != null)
        {
            if (other.GetComponent<CombatantTrigger>().isPlayer == true)
            {
                return MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
            }
        }
        return null;
    }



    bool RecalculatePlayer()
    {
        // The player is re-sorted only while it is still in a list; the membership checks also
        // drop it if it has gone inactive.
        if (CheckIfPlayerIsInLists())
        {
            if (CheckPlayer(playerObj))
            {
                return true;
            }
        }
        return false;
    }

    bool CheckPlayer(GameObject player)
    {
        // Remembered even when no list changes, so later recalculations and ForceHostileToPlayer
        // can reach the player.
        playerObj = player;
        bool playerFound = false;
        // Aggressive moves the player from friendly to unseen hostile; otherwise it moves from
        // hostile to friendly unless it is already in the seen list, so a player forced into
        // enemyCombatantsDetected stays there. Returns true if either move changed a list.
        if (myController.IsHostileToPlayer() == EnemyController.HostileType.Aggressive)
        {
            if (RemoveCombatantFromList(player, friendlyCombatants))
            {
                playerFound = true;
            }
            if (AddCombatantToList(player, enemyCombatants, true))
            {
                playerFound = true;            
            }
        }       
        else if (CheckCombatantIsInList(player, enemyCombatantsDetected) == false)
        {
            if (RemoveCombatantFromList(player, enemyCombatants))
            {
                playerFound = true;
            }
            if (AddCombatantToList(player, friendlyCombatants, true))
            {
                playerFound = true;      
            }
        }
        return playerFound;
    }

    public void ForceHostileToPlayer()
    {
        Debug.Log("(1) Trying to make player hostile...");
        if (playerObj != null)
        {
            Debug.Log("(2) found player obj...");
            // Puts the player straight into the seen list without a sight check, then strips the
            // other two lists so it is held once.
            AddCombatantToList(playerObj, enemyCombatantsDetected, true);
            RemoveCombatantFromList(playerObj, friendlyCombatants);
            RemoveCombatantFromList(playerObj, enemyCombatants);
        }
        else
        {
            Debug.Log("(2) but could not find playerObj...");
        }
    }

    public void ForceHostileToAggressor(EnemyController enemyControl)
    {
        if (enemyControl != null)
        {
            // The aggressor is listed by its CombatantTrigger object, the same kind of object
            // trigger events add, so exit events and list checks match it.
            GameObject otherCombatantTrigger = enemyControl.myDetector.combatantTrigger != null ? enemyControl.myDetector.combatantTrigger.gameObject : null;
            if (otherCombatantTrigger == null)
            {
                Debug.Log(enemyControl.gameObject.name + "is missing the combatantTrigger assignment.");
                return;
            }

            AddCombatantToList(otherCombatantTrigger, enemyCombatantsDetected, true);
            RemoveCombatantFromList(otherCombatantTrigger, friendlyCombatants);
            RemoveCombatantFromList(otherCombatantTrigger, enemyCombatants);
        }      
    }


    bool ItemBuffCheck(string itemToCheck)
    {
        // Returns the inverse of the buff query: true when the named item buff is absent.
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs(itemToCheck))
        {
            return false;
        }
        return true;
    }


    //Detection Methods (SLOW)

    void TryToSeeAllEnemies()
    {
        // The first pass promotes hostiles that can now be seen; the second demotes seen hostiles
        // that no longer can.
        CheckLOS(enemyCombatants, enemyCombatantsDetected, true);
        CheckLOS(enemyCombatantsDetected, enemyCombatants, false);
    }



    void CheckLOS(List<GameObject> listToCheck, List<GameObject> listToMoveTo, bool addingToSeenList)
    {
        if (listToCheck == null) { return; }
        bool anyChanges = false;
        // Walks backward because moved entries are removed from the list being iterated.
        for (int i = listToCheck.Count - 1; i >= 0; i--)
        {
            bool okayToMove = false;
            bool isSeen = false;

            // The player is judged by its own stealth rules; other combatants must be alive and
            // pass the vision check, where this controller's enemyIsStealthy flag turns off the
            // hearing fallback. A dead combatant counts as unseen, so the second pass moves it
            // back out of the seen list.
            if (CombatantIsPlayer(listToCheck[i]))
            {
                if (PlayerSneakyTricksCheck(listToCheck[i]))
                {
                    isSeen = true;
                }
                else
                {
                    isSeen = false;

                }
            }
            else if (!CheckCombatantIsAlive(listToCheck[i]))
            {
                isSeen = false;
            }
            else if (FieldOfVisionCheck(listToCheck[i], myController.enemyIsStealthy))
            {
                isSeen = true;
            }
            else
            {
                isSeen = false;
            }

            //adding to list = true. If the visible object is seen to be seen, it moves.
            //adding to list = false. If the visible object is not visible, it moves.
            //visible and already in visible list = stay
            //non-visible and already in non-visible list = stay

            if (addingToSeenList == true && isSeen == true)
            {
                okayToMove = true;
            }
            else if (addingToSeenList == false && isSeen == false)
            {
                okayToMove = true;
            }

            if (okayToMove)
            {
                // Holding the object in a local keeps the removal aimed at it even if the add's
                // recalculation prunes this list.
                GameObject combatant = listToCheck[i];
                AddCombatantToList(listToCheck[i], listToMoveTo, false);
                RemoveCombatantFromList(combatant, listToCheck);
                anyChanges = true;
            }
        }
        if (anyChanges)
        {
            listToCheck.TrimExcess();
            RecalculateTarget();
        }

    }

    bool PlayerSneakyTricksCheck(GameObject other)
    {
        // God mode and the Fade Spell buff make the player unseeable; crouching counts as
        // stealthed, which turns off the hearing fallback but not the view cone.
        if (MonoSingleton<DelusionManager>.Instance.godMode) { return false; }

        if (MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Fade Spell"))
        {
            return false;
        }

        if (MonoSingleton<DelusionPlayerActions>.Instance.isCrouched)
        {
            return FieldOfVisionCheck(other, true);
        }
        else
        {
            return FieldOfVisionCheck(other, false);
        }
    }


    bool FieldOfVisionCheck(GameObject other, bool isStealthed)
    {
        // Inside the cone only a linecast is needed, with no distance limit; outside it a
        // non-stealthed target must also be within hearing range, e.g. radius 12 times 0.6 gives
        // 7.2 units.
        float vectorAngle = Vector3.Angle(other.transform.position - transform.position, transform.forward);
        float sphereRadius = sphereCollider.radius;
        float dist = Vector3.Distance(other.transform.position, transform.position);
        float hearingRange = sphereRadius * percentageHearingRange;

        if (vectorAngle < (fieldOfViewAngle * 0.5f))
        {
            return LineOfSightCheck(other.gameObject);
        }
        else
        {
            if (dist < hearingRange && isStealthed == false)
            {
                return LineOfSightCheck(other.gameObject);
            }
        }

        return false;
    }


    public bool LineOfSightCheck(GameObject other)
    {
        bool hasSight = false;

        RaycastHit hit;
        // Sight holds when the first thing the line hits carries a player or Combatant tag; the
        // hit is not compared to the target itself, and a line that hits nothing gives false.
        if (Physics.Linecast(transform.position, other.transform.position, out hit))
        {
            Debug.DrawLine(transform.position, other.transform.position, Color.white);
            if (CombatantIsPlayer(hit.collider.gameObject) || hit.collider.gameObject.CompareTag("Combatant")) { hasSight = true; }
        }

        return hasSight;
    }

    public void AlertOtherEnemies()
    {
        // Sets each listed friend that has a CombatantTrigger to Aggressive; entries without one
        // are skipped.
        foreach (GameObject friend in friendlyCombatants)
        {
            CombatantTrigger triggerer = friend.GetComponent<CombatantTrigger>();
            if(triggerer != null)
            {
                triggerer.enemycontroller.ChangeHostileType(EnemyController.HostileType.Aggressive);
            }          
        }
    }

    // ------------------------- Calculate Target --------------------------

    void RecalculateTarget()
    {
        bool combatantChanged = false;
        // The player is re-sorted first so the lists are current before targets are picked.
        RecalculatePlayer();
        GameObject newEnemyTarget = CalculateNearestTarget(enemyCombatantsDetected);
        GameObject newFriendlyTarget = CalculateNearestTarget(friendlyCombatants);
        GameObject newLowHealthFriend = CalculateLowestHealth(friendlyCombatants);

        if (newEnemyTarget != currentEnemyTarget)
        {
            currentEnemyTarget = newEnemyTarget;
            combatantChanged = true;
        }

        if (newFriendlyTarget != currentFriendlyTarget)
        {
            currentFriendlyTarget = newFriendlyTarget;
            combatantChanged = true;
        }

        if (newLowHealthFriend != currentLowHealthFriend)
        {
            currentLowHealthFriend = newLowHealthFriend;
            combatantChanged = true;
        }

        // The controller hears only when at least one of the three picks changed, and then gets
        // all three.
        if (combatantChanged)
        {
            myController.CombatantsRefreshed(currentEnemyTarget, currentFriendlyTarget, currentLowHealthFriend);
        }

    }

    GameObject CalculateLowestHealth(List<GameObject> combatants)
    {
        if (combatants == null)
        {
            return null;
        }
        if (combatants.Count < 1)
        {
            return null;
        }
        combatants.TrimExcess();
        // Starting at 1 and requiring below 0.8 means only friends under 80 percent qualify, e.g.
        // friends at 0.3 and 0.5 give the first; only objects with an EnemyController on the
        // listed object itself count.
        float lowestHealthPercent = 1f;
        GameObject lowestHealthFriend = null;

        for (int i = 0; i < combatants.Count; i++)
        {
            if (combatants[i].GetComponent<EnemyController>() != null)
            {
                EnemyStats stats = combatants[i].GetComponent<EnemyController>().myStats;
                // The cast makes this a floating-point division, so 30 and 100 give 0.3.
                float healthPercent = (float)stats.currentHealth / stats.maxHealth;

                if (healthPercent < 0.8 && healthPercent < lowestHealthPercent)
                {
                    lowestHealthFriend = combatants[i];
                    lowestHealthPercent = healthPercent;
                }
            }
        }

        return lowestHealthFriend;
    }

    GameObject CalculateNearestTarget(List<GameObject> combatants)
    {
        if (combatants == null)
        {
            return null;
        }
        if (combatants.Count < 1)
        {
            return null;
        }
        combatants.TrimExcess();
        float closestDist = 9999f;
        GameObject closest = null;

        // The backward walk lets dead or inactive entries be removed in place; survivors are
        // compared by distance, and anything 9999 units or farther is never picked.
        for (int i = combatants.Count - 1; i >= 0; i--)
        {
            if (!CheckCombatantIsAlive(combatants[i]))
            {
                combatants.Remove(combatants[i]);
            }
            else
            {
                float dist = Vector3.Distance(combatants[i].transform.position, transform.position);
                if (dist < closestDist)
                {
                    closest = combatants[i];
                    closestDist = dist;
                }
            }
        }

        return closest;
    }



    public GameObject ReturnNearestEnemy()
    {
        // Prunes dead entries and returns the nearest seen enemy without changing
        // currentEnemyTarget.
        return CalculateNearestTarget(enemyCombatantsDetected);
    }

    public GameObject ReturnNearestFriend()
    {
        return CalculateNearestTarget(friendlyCombatants);
    }

    public List<GameObject> ReturnAllEnemies()
    {
        // Returns the list object itself, the unseen hostiles, so changes made by callers alter
        // this detector's state.
        return enemyCombatants;
    }

    public List<GameObject> ReturnAllFriends()
    {
        return friendlyCombatants;
    }
}
