/*
 * Shows or hides a group of props according to the region the player is in. Start subscribes to
 * OnAnyRegionChange on DelusionRegions, and OnDestroy unsubscribes. On each change the current
 * master or sub region is compared with this control's own. A match enables the props and calls
 * ActivateNear on every DisableProp in the list, and a mismatch does the reverse. When
 * thisSubRegion is not None, only the sub-region comparison is used; otherwise only the master one
 * is.
 */
using UnityEngine;

// Gets children DisableProp class components, passes activation on change of region


public class DisablePropControl : MonoBehaviour
{
    /// <summary>
    /// When true, Start replaces disableProps with the DisableProp components on this object and
    /// its children, discarding any list set in the Inspector.
    /// </summary>
    public bool getsPropsFromChildren = false;

    public DisableProp[] disableProps;
    public GameObject[] props;

    public DreadMasterRegions thisMasterRegion;
    
    [Header("will override masterRegion, if not NONE:")]
    public DreadSubRegions thisSubRegion;

    void Start()
    {
        // Nothing is applied until the first region change event fires, so props keep their scene
        // state until then.
        MonoSingleton<DelusionRegions>.Instance.OnAnyRegionChange += AnyRegionChange;

        if (getsPropsFromChildren)
            GetPropChildren();
    }

    private void OnDestroy()
    {
        // Checks that the singleton still exists before unsubscribing from it.
        if (MonoSingleton<DelusionRegions>.Instance != null)
            MonoSingleton<DelusionRegions>.Instance.OnAnyRegionChange -= AnyRegionChange;
    }

    void AnyRegionChange()
    {
        // Both handlers run on every change, but only one of them acts, chosen by whether
        // thisSubRegion is None.
        MasterRegionChange();
        SubRegionChange();
    }

    void MasterRegionChange()
    {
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

    /// <summary>
    /// Hides the props of a sub-region-bound control when DelusionRegions reports that the player
    /// is in no sub region.
    /// </summary>
    void DisableSubRegionFailsafe()
    {
        if (MonoSingleton<DelusionRegions>.Instance.playerInSubRegion == false && thisSubRegion != DreadSubRegions.None)
        {
            ActivateDistant();
        }
    }

    void ActivateNear()
    {
        SetArray(props, true);
        SetPropScript(true);
    }

    void ActivateDistant()
    {
        SetArray(props, false);
        SetPropScript(false); 
    }

    void SetPropScript(bool isNear)
    {
        if (disableProps != null)
        {
            if (isNear)
            {
                foreach (DisableProp dprop in disableProps)
                {
                    dprop.ActivateNear();
                }
            }
            else
            {
                foreach (DisableProp dprop in disableProps)
                {
                    dprop.ActivateDistant();
                }
            }
        }
        
    }

    void SetArray(GameObject[] array, bool isActive)
    {
        if (array != null)
        {
            foreach (GameObject go in array)
            {
                go.SetActive(isActive);
            }
        }
    }

    void GetPropChildren()
    {
        disableProps = GetComponentsInChildren<DisableProp>();
    }

}
