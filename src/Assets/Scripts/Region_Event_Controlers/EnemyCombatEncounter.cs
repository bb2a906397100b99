/*
 * Switches a set of child EnemySpawners on when a RegionTrigger collider enters and off when it
 * leaves, unless neverDisables is set. Both directions are optionally gated by a save fact. Start
 * gathers the spawners and turns them off.
 */
using UnityEngine;

public class EnemyCombatEncounter : MonoBehaviour
{
    public EnemySpawner[] enemiesToSpawn;
    public bool neverDisables = false; // NEVER TUNS OFF ***

    [Header("Only triggers on fact.")]
    public string factMustBeTrue;
    public int intEqualOrHigher;

    void Start()
    {
        GetEnemySpawners();
        ToggleEnemies(false);
    }

    void GetEnemySpawners()
    {
       enemiesToSpawn = GetComponentsInChildren<EnemySpawner>();
    }

    private void OnEnable()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RegionTrigger"))
        {
            ToggleEnemies(true);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("RegionTrigger") && neverDisables == false)
        {
            ToggleEnemies(false);
        }
    }

    void ToggleEnemies(bool isActive)
    {
        // Re-collects the spawners when the list is null or empty, so the list is filled even if a
        // trigger arrives before Start.
        if (enemiesToSpawn == null)
            GetEnemySpawners();
        else if (enemiesToSpawn.Length == 0)
            GetEnemySpawners();

        // A failing fact blocks deactivation as well as activation, including the off call made in
        // Start.
        if (CheckFact() == false)
            return;

        Debug.Log("TogglingEnemies: " + isActive.ToString()); 
        foreach (EnemySpawner en in enemiesToSpawn)
        {
            en.ActivateSpawner(isActive);
        }
    }

    /// <summary>
    /// An empty fact name means no gate. A bool fact decides directly. Otherwise an int fact passes
    /// when it is at least intEqualOrHigher: a value of 3 against a threshold of 2 passes. A fact
    /// found in neither form fails.
    /// </summary>
    bool CheckFact()
    {
        if (string.IsNullOrEmpty(factMustBeTrue))
            return true;

        bool factIsTrue;
        if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factMustBeTrue, out factIsTrue))
        {
            return factIsTrue;
        }

        int factValue;
        if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factMustBeTrue, out factValue))
        {
            if (factValue >= intEqualOrHigher)
            {
                return true;
            }
        }

        return false;
    }
}
