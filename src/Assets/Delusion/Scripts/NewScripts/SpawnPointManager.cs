using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Holds the scene's spawn, respawn, crystal and academy points, and registers itself with
/// DelusionPlayerActions in Start.
/// </summary>
public class SpawnPointManager : MonoBehaviour
{
    [Header("Spawn Points")]
    public Transform gameStartSpawn;
    public Transform demoStartSpawn;
    public DeathRespawnPoint tutorialRespawn;
    public DeathRespawnPoint chainedGodRespawn;
    public DeathRespawnPoint demoRespawn;
    public List<DeathRespawnPoint> deathRespawnPoints;  // dungeons and talmont
    public DeathRespawnPoint defaultDeathSpawn;  // dungeons and talmont
    public List<CrystalSavePoint> crystalPoints;        // dungeons and talmont
    public CrystalSavePoint defaultCrystal;  // dungeons and talmont
    public List<TransitAcademyPortal> academyPortals;   // talmont only
    public TransitAcademyPortal defaultAcademyPortal;   // talmont only
    
    private void Start()
    {
        // These checks only log. Start continues either way, and the lookups below still use these
        // lists and defaults.
        if (deathRespawnPoints == null || deathRespawnPoints.Count < 1 || defaultDeathSpawn == null) { Debug.LogError("WARNING: Missing DeathRespawnPoints."); }
        if (crystalPoints == null || crystalPoints.Count < 1 || defaultCrystal == null)              { Debug.LogError("WARNING: Missing  CrystalPoints."); }
        if (academyPortals == null || academyPortals.Count < 1 || defaultAcademyPortal == null)       { Debug.LogError("WARNING: Missing  Academy Portals."); }
        
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.spawnPointManager = this;
        }
        else { Debug.LogError("Could not assign SavePointManager to DelusionPlayerActions"); }

        PositionPlayerAtStart();
    }

    private void PositionPlayerAtStart()
    {
    }

    #region DeathRespawnPoints
    
    /// <summary>
    /// Called by DelusionPlayerActions during respawn.  This list will include all respawn points that should be eligible for respawn. 
    /// </summary>
    internal List<Transform> GetDeathRespawnPos()
    {
        // Active points are returned in list order. When none is active, the default is added, so
        // the result is never empty.
        List<Transform> finalTransforms = new List<Transform>();
        foreach (var respawnPoint in deathRespawnPoints)
        {
            if (respawnPoint.pointActive) { finalTransforms.Add(respawnPoint.spawnPointTransform); }
        }

        if (finalTransforms.Count < 1)
        {
            Debug.LogWarning("Could not find active death save point.");
            finalTransforms.Add(defaultDeathSpawn.spawnPointTransform);
        }
        return finalTransforms;
    }
    
    internal Transform GetDefaultDeathSpawn()
    {
        return defaultDeathSpawn.spawnPointTransform;
    }
    
    internal Transform GetTutorialDeathSpawn()
    {
        return tutorialRespawn.spawnPointTransform;
    }
    
    internal Transform GetDemoDeathSpawn()
    {
        return demoRespawn.spawnPointTransform;
    }

    internal Transform GetChainedGodDeathSpawn()
    {
        return chainedGodRespawn.spawnPointTransform;
    }
    #endregion
    
    #region CrystalSavePoints
    
    /// <summary>
    /// Finds out if there is a valid crystal on save to use or not. Should be a bool for Slow or Word of Home spell.
    /// </summary>
    internal bool CanFindCrystalSpawn()
    {
        // Returns true if any crystal is active, or if any save ID is recorded at all, even one
        // that matches no crystal in this scene.
        foreach (var crystalPoint in crystalPoints)
        {
            if (crystalPoint.pointActive) { return true; }
        }

        if (!string.IsNullOrEmpty(MonoSingleton<DelusionStats>.Instance.characterStats.lastSavePoint))
        {
            return true;
        }
        Debug.Log("no save pts found");
        return false;
    }
    
    /// <summary>
    /// Called by DelusionPlayerActions during respawn.  This list will include all respawn points that should be eligible for respawn.
    /// Feel free to pick any if the spell gets cast.
    /// </summary>
    internal Transform GetCrystalSpawnPos()
    {
        // The first crystal in list order that is either active or matches the saved ID wins. If
        // none does, the default crystal is returned.
        foreach (var crystalPoint in crystalPoints) 
        { 
            if (crystalPoint.pointActive) 
            {
                MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell - " + crystalPoint.crystalSaveID);
                return crystalPoint.spawnPointTransform;   
            } 

            if (CheckSavePointID(crystalPoint.crystalSaveID))
            {
                MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell - " + crystalPoint.crystalSaveID);
                return crystalPoint.spawnPointTransform;
            }
        }
        
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell - Could not find active crystal");
        Debug.LogWarning("Could not find active crystal save point.");
        return defaultCrystal.spawnPointTransform;
    }

    private bool CheckSavePointID(string IDtoCheck)
    {
        // A null or empty saved ID never matches, not even a crystal whose ID is empty.
        if (string.IsNullOrEmpty(MonoSingleton<DelusionStats>.Instance.characterStats.lastSavePoint)) { return false; }
        if (IDtoCheck == MonoSingleton<DelusionStats>.Instance.characterStats.lastSavePoint) { return true; }
        return false;
    }
    
    #endregion
    
    #region AcademyPortals
    // Used by the Academy Audible which is player spoken.
    // Only called from the Academy Script and Repair Academy Audible
    public void SetAcademyPortalFact(AcademyPortalType portalToGet)
    { 
        // The key is the enum member's name followed by "_IsActive", so renaming a member changes
        // the key stored in saves.
        string factKey = portalToGet + "_IsActive";
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factKey, true);
    }

    /// <summary>
    /// Called by the script when player speaks the Word of Academy.  This list will include all respawn points that should be eligible for respawn.
    /// </summary>
    internal Transform GetAcademySpawnPos(AcademyPortalType portalToGet)
    {
        // Matches by portal type only. Active state and facts are not checked. The first match
        // wins, and the default is used if none matches.
        foreach (var portal in academyPortals)
        {
            if (portal.academyPortalType == portalToGet)
            {
                return portal.spawnPointTransform;
            }
        }
        
        Debug.LogWarning("Could not find active crystal save point.");
        return defaultAcademyPortal.spawnPointTransform;
    }

    #endregion
}
