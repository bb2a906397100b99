/*
 * Reports a collider tagged RegionTrigger entering or leaving this landmark to DelusionRegions. On
 * entry it also shows a landmark note when DelusionStats' map-list check for this tag returns
 * false.
 */
using UnityEngine;

public class RegionMapLandmark : MonoBehaviour
{
    public string mapLandmarkTag;
    public bool isLandmark;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RegionTrigger")) {
            MonoSingleton<DelusionRegions>.Instance.EnterMapLandmark(mapLandmarkTag, isLandmark);

            if (!MonoSingleton<DelusionStats>.Instance.CheckMapList(mapLandmarkTag)) {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconMap", "NOTE_LANDMARK_NEAR");
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("RegionTrigger")) {
            MonoSingleton<DelusionRegions>.Instance.ExitMapLandmark(mapLandmarkTag);
        }
    }
}
