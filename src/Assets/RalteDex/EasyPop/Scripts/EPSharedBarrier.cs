/*
 * Merges the progress of several zones into one barrier value. Each zone takes a slot through
 * InitZoneAndGetIndex and writes to it, and subclasses receive the merged value through
 * SetTransAmt.
 */
using System.Collections.Generic;
using UnityEngine;

public class EPSharedBarrier : MonoBehaviour
{
    // per-zone-index progress:
    List<float> zones = new List<float>();

    protected virtual void SetTransAmt(float f) { }
    protected virtual void Init() { }

    public void SetAmt(int zoneIndex, float progress)
    {
        zones[zoneIndex] = progress;
        UpdateTransAmt();
    }
    public void TransitionEnd(int zoneIndex, bool fadeIn)
    {
        zones[zoneIndex] = fadeIn ? 0 : 1;
        UpdateTransAmt();
    }

    public int InitZoneAndGetIndex()
    {
        // New slots start at 1, which is closed.
        zones.Add(1);
        int index = zones.Count - 1;
        Init();
        return index;
    }

    void UpdateTransAmt()
    {
        // Taking the maximum keeps the barrier as closed as its most closed zone: slots 0 and 0.6
        // give 0.6, so it opens fully only when every slot reaches 0.
        float f = 0;
        for (int i = 0; i < zones.Count; i++)
            f = Mathf.Max(f, zones[i]);

        SetTransAmt(f);
    }
}
