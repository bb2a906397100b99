/*
 * Switches a group of DistantObject children between near and distant graphics according to the
 * player's region. Start gathers the children and subscribes to OnAnyRegionChange on
 * DelusionRegions, and OnDestroy unsubscribes. On each change the current master region is
 * compared with thisMasterRegion. When thisSubRegion is not None, the current sub region is
 * compared with thisSubRegion instead. A match calls ActivateNear on every child, and a mismatch
 * calls ActivateDistant.
 */
using UnityEngine;

// Gets children DistantObject class components, passes activation on change of region


public class DistantObjControl : MonoBehaviour
{
    public DistantObject[] distantChildren;
    public DreadMasterRegions thisMasterRegion;

    [Header("Sub region overrides master.")]
    public DreadSubRegions thisSubRegion;

    void Start()
    {
        // Gathering runs before subscribing, so the list is ready for the first event; any list
        // set in the Inspector is replaced.
        GetDistantChildren();
        MonoSingleton<DelusionRegions>.Instance.OnAnyRegionChange += AnyRegionChange;
    }

    private void OnDestroy()
    {
       if(MonoSingleton<DelusionRegions>.Instance!= null)
            MonoSingleton<DelusionRegions>.Instance.OnAnyRegionChange -= AnyRegionChange;
    }

    void AnyRegionChange()
    {
        MasterRegionChange();
        SubRegionChange();
    }

    void MasterRegionChange()
    {
        // A sub region set here means SubRegionChange alone decides.
        if (thisSubRegion != DreadSubRegions.None)
            return;

        if (MonoSingleton<DelusionRegions>.Instance.currentMasterRegion == thisMasterRegion)
        { 
            ActivateNear();
        }
        else
        {
            ActivateDistant();
        }

    }

    void SubRegionChange()
    {
        if (thisSubRegion == DreadSubRegions.None)
            return;

        if (MonoSingleton<DelusionRegions>.Instance.currentSubRegion == thisSubRegion)
        {
            ActivateNear();
        }
        else
        {
            ActivateDistant();
        }
    }

    void ActivateNear()
    {
        if (distantChildren != null)
        {
            foreach (DistantObject dog in distantChildren)
            {
                dog.ActivateNear();
            }
        }
    }

    void ActivateDistant()
    {
        if (distantChildren != null)
        {
            foreach (DistantObject dog in distantChildren)
            {
                dog.ActivateDistant();
            }
        }
    }

    void GetDistantChildren()
    {
        distantChildren = GetComponentsInChildren<DistantObject>();
    }

}
