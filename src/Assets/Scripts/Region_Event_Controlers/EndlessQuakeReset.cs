/*
 * Rate-limits the earthquake: CheckEarthquakeReady returns true at most once per reset period, and
 * never while the EntombedHope fact reads true.
 */
using UnityEngine;

public class EndlessQuakeReset : MonoBehaviour
{
    public float resetTimer = 10.0f;
    private bool quakeRecent;

    private void OnEnable()
    {
        // Clears the flag one second after enabling and then every resetTimer seconds; later
        // changes to resetTimer apply only after re-enabling.
        InvokeRepeating("ResetEarthquake",1.0f, resetTimer);
    }

    private void OnDisable()
    {
        CancelInvoke("ResetEarthquake");
    }

    void ResetEarthquake()
    {
        quakeRecent = false;
    }

    public bool CheckEarthquakeReady()
    {
        bool hasGivenHope = false;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("EntombedHope",out hasGivenHope);

        if (quakeRecent == false && hasGivenHope == false)
        {
            quakeRecent = true;
            return true;
        }
        return false;
    }
}
