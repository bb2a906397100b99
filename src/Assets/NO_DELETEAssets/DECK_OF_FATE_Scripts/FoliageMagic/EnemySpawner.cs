/*
 * Runs the death and respawn cycle of one placed enemy. EnemyKilled hides the enemy, drops loot,
 * restarts a day countdown and records kill facts; the day/night manager's DayPassed event counts
 * days down and its OnRest event respawns the enemy once the count reaches zero. Respawning
 * reactivates the object and, a frame later, resets its controller, animation, combat, stats and
 * detector. Only the RespawnTimer is saved, and only once it differs from its defaults.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(QuestObject))]

[RequireComponent(typeof(SaveableObject))]

public class EnemySpawner : MonoBehaviour, ISaveable
{
    private QuestObject QuestObjectRef;

    public GameObject enemyObject;
    private EnemyController enemyController;

    [Header("If days set to 0, will always respawn on rest.")]
    public RespawnTimer respawn;
    public int maxDaysUntilRespawn = 2;
    public bool canRespawn = true;
    [Header("optional unique ID, will create fact - string + Killed")]
    public string optionalEnemyID;
    public bool savesKillData = true;
    /// <summary>
    /// While false, CheckEnemy and CheckRespawn do nothing, so a switched-off spawner keeps its
    /// enemy hidden.
    /// </summary>
    bool spawnerActive = true;

    [Header("Item Drops")]
    public EnemyLootDrop enemyLoot;


    void Awake()
    {
        spawnerActive = true;
    }

    void Start()
    {
        if (respawn == null)
        {
            respawn = new RespawnTimer();
        }
        if (QuestObjectRef == null)
        {
            QuestObjectRef = GetComponent<QuestObject>();
            if (QuestObjectRef == null) { QuestObjectRef = gameObject.AddComponent<QuestObject>(); }
        }

        if (enemyObject == null)
        {
            Debug.LogError(gameObject.name + "has no assigned Enemy Object");
        }
        else
        {
            enemyController = enemyObject.GetComponent<EnemyController>();
        }
        SetupLoot();

    }

    private void OnEnable()
    {
        // Hides the enemy at once when the timer marks it as not present.
        CheckEnemy();

        MonoSingleton<DelusionDayNight>.Instance.DayPassed += DayPassed;
        MonoSingleton<DelusionDayNight>.Instance.OnRest += PlayerRest;
    }

    private void OnDisable()
    {
        // Unsubscribing is skipped when the day/night manager no longer exists.
        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed -= DayPassed;
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= PlayerRest;
        }
    }


    public void ActivateSpawner(bool isActive)
    {
        if (isActive)
        {
            spawnerActive = true;
            // Switching on with the timer active respawns the enemy even when canRespawn is false;
            // otherwise the normal countdown rule applies. Switching off hides the enemy but
            // leaves the timer untouched.
            if (respawn.IsActive())
            {
                RespawnEnemy(true);
            }
            else
            {
                CheckRespawn();
            }
        }
        else
        {
            spawnerActive = false;
            enemyObject.SetActive(false);
        }

    }

    void PlayerRest()
    {
        CheckRespawn();
    }

    void DayPassed()
    {
        if (canRespawn == false)
        {
            return;
        }

        // The countdown stops at zero; e.g. maxDaysUntilRespawn 2 needs two passed days before the
        // next rest brings the enemy back.
        if (respawn.daysUntilRespawn > 0)
        {
            respawn.ReduceDaysUntilSpawn();
        }
    }

    void CheckEnemy()
    {
        if (spawnerActive == false) { return; }

        if (respawn.IsActive() == false)
        {
            DisableEnemy();
        }
    }

    public void CheckRespawn()
    {
        if (spawnerActive == false) { return; }

        if (!respawn.IsActive())
        {
            // With days at 0 the countdown is already met, so every rest respawns a dead enemy.
            if (canRespawn && respawn.daysUntilRespawn <= 0)
            {
                RespawnEnemy(false);
            }
        }

    }

    public void EnemyKilled(bool killedByPlayer)
    {
        if (enemyLoot != null) { enemyLoot.SpawnItem(); }

        DisableEnemy();

        // The countdown restarts from the maximum on each death; kill facts are stored only for
        // player kills.
        if (canRespawn) { respawn.OverrideDaysUntilSpawn(maxDaysUntilRespawn); }

        if (QuestObjectRef) { QuestObjectRef.CallKilled(); }
        if (killedByPlayer) { StoreKillData(); }
    }

    void SetupLoot()
    {
        if (enemyLoot == null) { return; }
        // Rare drop chance follows level: 0, 0.4 and 0.8 for levels 1 to 3, while any other level
        // keeps the configured chance. It reads enemyController, which Start sets only when
        // enemyObject is assigned.
        if (enemyLoot.rareDropScalesWithLevel)
        {
            if (enemyController.myLevel == EnemyController.CombatantLevel.Level_1)
            {
                enemyLoot.rareDropChance = 0.0f;
                return;
            }
            else if (enemyController.myLevel == EnemyController.CombatantLevel.Level_2)
            {
                enemyLoot.rareDropChance = 0.4f;
                return;
            }
            else if (enemyController.myLevel == EnemyController.CombatantLevel.Level_3)
            {
                enemyLoot.rareDropChance = 0.8f;
                return;
            }

        }
    }

    public void DisableEnemy()
    {
        respawn.ToggleActivate(false);
        enemyObject.SetActive(false);
    }


    public void StoreKillData()
    {
        if (savesKillData == false) { return; }

        string typeString = enemyController.myCombatantType.ToString();
        string factionString = enemyController.myFaction.ToString();

        int typeKills = 0;
        // Counts are keyed as type name plus Killed and faction name plus Killed; each is read,
        // incremented and written back, so a stored 3 becomes 4.
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(typeString + "Killed", out typeKills);
        int factionKills = 0;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factionString + "Killed", out factionKills);

        typeKills = typeKills + 1;
        factionKills = factionKills + 1;

        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(typeString + "Killed", typeKills);

        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factionString + "Killed", factionKills);

        if (string.IsNullOrEmpty(optionalEnemyID) == false)
        {
            string enemyIDKilled = optionalEnemyID + "Killed";
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(enemyIDKilled, true);
        }
    }

    public void RespawnEnemy(bool overrideCanRespawn)
    {
        if (canRespawn == false)
        {
            if (overrideCanRespawn == false)
            {
                return;
            }
        }

        enemyObject.SetActive(true);
        respawn.ToggleActivate(true);
        StartCoroutine(DelayedRespawn());

    }

    IEnumerator DelayedRespawn()
    {
        // Waits one frame after the object is reactivated before resetting its components, with
        // the detector lists cleared last.
        yield return 0;
        enemyController.Respawn();
        enemyController.myAnim.ResetAnimations();
        enemyController.combat.ResetCombat();
        enemyController.myStats.ResetStatsOnSpawn();
        enemyController.myDetector.ResetDetectionLists();
    }

    object ISaveable.CaptureState()
    {
        // Returns null while the timer still holds its defaults, so nothing is stored for an
        // untouched spawner.
        if (respawn.CheckDefaultChanged() == false)
        {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }
        return respawn;
    }

    void ISaveable.RestoreState(object state)
    {
        if (state is RespawnTimer)
        {
            // Any other state leaves the current timer in place; either way CheckEnemy then hides
            // the enemy if the timer is inactive.
            respawn = (RespawnTimer)state;
        }
        CheckEnemy();
    }

}
