using UnityEngine;

/// <summary>
/// Used to aid in player death by giving alternative possible respawn points if the main respawn point is not active.
/// ASSIGNMENTS: spawn point transform.
/// </summary>
public class DeathRespawnPoint : MonoBehaviour
{
    public bool pointActive = true;

    public Transform spawnPointTransform;

    public enum GatebridgeNeeded { None, EndlessBridge, ClockworkBridge }
    public GatebridgeNeeded gatebridgeNeeded;


    /// <summary>
    /// Both the inspector flag and any required gatebridge fact must hold.
    /// </summary>
    public bool PointActive()
    {
        if(CheckGatebridge() && pointActive)
        {
            return true; 
        }

        return false;
    }

    private bool CheckGatebridge()
    {
        switch (gatebridgeNeeded)
        {
            case GatebridgeNeeded.EndlessBridge:
                return CheckGatebridgeFact("EndlessDeathSpawnActive");
            case GatebridgeNeeded.ClockworkBridge:
                return CheckGatebridgeFact("ClockworkDeathSpawnActive");
        }

        // None needs no fact.
        return true;
    }

    private bool CheckGatebridgeFact(string factToCheck)
    {
        // A missing fact counts as inactive. Only a recorded true value enables the point.
        if(MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factToCheck, out bool value))
        {
            if (value)
                return true; // return if teh gatebridge is active
        }

        return false;
    }
}
