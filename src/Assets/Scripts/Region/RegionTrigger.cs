/*
 * Tracks whether a collider tagged RegionTrigger is inside this region. While it is, the listed
 * death spawn points are turned on and DelusionRegions registers the master region or switches to
 * the sub-region. On exit the points are turned off and that registration is undone. Enter and
 * stay callbacks only set a flag, and LateUpdate consumes it, so registration repeats once per
 * frame in which a trigger callback set the flag.
 */
using UnityEngine;

public class RegionTrigger : MonoBehaviour
{
    public enum RegionType {
        MasterRegion,
        SubRegion
    }

    public RegionType thisRegionType;
    public DreadMasterRegions thisMasterRegion;
    public DreadSubRegions thisSubRegion;

    [Header("Spawn Points To Activate.")]
    public DeathRespawnPoint[] deathSpawnPoints;

    private bool playerIsInRegion;

    private void OnTriggerEnter(Collider other){
        if (other.CompareTag("RegionTrigger")) {
            Debug.Log(other.tag + " has entered region: " + gameObject.name);
            playerIsInRegion = true;
        }
    }

    private void OnTriggerExit(Collider other){
        if (other.CompareTag("RegionTrigger")) {
            Debug.Log(other.tag + " has left region: " + gameObject.name);
            // Clearing the flag before leaving drops any entry still pending for LateUpdate, and
            // the leave is applied at once rather than on the next frame.
            playerIsInRegion = false;
            RegionLeft();
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("RegionTrigger")) {
            playerIsInRegion = true;
        }
    }

    private void LateUpdate()
    {
        if (playerIsInRegion) {
            RegionEntered();
            // The flag is reset each frame, so entry is reapplied only while OnTriggerStay keeps
            // setting it.
            playerIsInRegion = false;
        }
    }

    private void RegionEntered(){
        SetSpawnPoints(true);

        if (thisRegionType == RegionType.MasterRegion) {
            MonoSingleton<DelusionRegions>.Instance.RegisterMasterRegion(thisMasterRegion);
        } else if (thisRegionType == RegionType.SubRegion) {
            MonoSingleton<DelusionRegions>.Instance.ChangeSubRegion(thisSubRegion);
        }
    }

    private void RegionLeft(){
        SetSpawnPoints(false);

        if (thisRegionType == RegionType.MasterRegion) {
            MonoSingleton<DelusionRegions>.Instance.UnregisterMasterRegion(thisMasterRegion);
        } else if (thisRegionType == RegionType.SubRegion) {
            MonoSingleton<DelusionRegions>.Instance.LeaveSubRegion();
        }
    }

    private void SetSpawnPoints(bool isActive) {
        foreach (var point in deathSpawnPoints) {
            point.pointActive = isActive;
        }
    }
}
