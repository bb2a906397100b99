/*
 * Collects the DisableSnow components on this object and its children at Start, then forwards
 * ToggleSnow to each of them, switching each between snow and regular graphics.
 */
using UnityEngine;


public class DisableSnowControl : MonoBehaviour
{
    public DisableSnow[] snowChildren;

    void Start()
    {
        // Overwrites any list assigned in the Inspector, so ToggleSnow calls made before Start
        // reach only that list.
        GetSnowChildren();
    }

    private void OnDestroy()
    {
    }

    public void ToggleSnow(bool isActive)
    {
        if (isActive)
        {
            ActivateSnow();
        }
        else
        {
            DisableSnow();
        }
    }

    void DisableSnow()
    {
        if (snowChildren != null)
        {
            foreach (DisableSnow ds in snowChildren)
            {
                ds.DisableSnowGfx();
            }
        }
    }

    void ActivateSnow()
    {
        if (snowChildren != null)
        {
            foreach (DisableSnow ds in snowChildren)
            {
                ds.ActivateSnowGfx();
            }
        }
    }

    void GetSnowChildren()
    {
        snowChildren = GetComponentsInChildren<DisableSnow>();
    }

}
