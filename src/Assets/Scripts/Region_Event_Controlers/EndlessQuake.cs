/*
 * When a RegionTrigger-tagged collider enters, asks its EndlessQuakeReset whether a quake is
 * allowed and, if so, shakes the screen through DelusionPlayerActions.
 */
using UnityEngine;


public class EndlessQuake : MonoBehaviour
{
    public EndlessQuakeReset resetScript;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RegionTrigger"))
        {
            TriggerEarthquake();
        }
    }

    void TriggerEarthquake()
    {
        if (resetScript.CheckEarthquakeReady())
        {
            MonoSingleton<DelusionPlayerActions>.Instance.EarthquakeScreenShake();
        }
    }
}
