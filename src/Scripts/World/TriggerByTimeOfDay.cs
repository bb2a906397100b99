using UnityEngine;

/// <summary>
/// Used to determine when to turn objects On or Off depending on the time of day.
/// ASSIGNMENTS: .
/// </summary>
public class TriggerByTimeOfDay : MonoBehaviour
{
    private bool _isActive;

    [Header("TIME WHEN ACTIVE:")]
    public TypeOfDay timeWhenActive;

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsToTurnOn;
    public GameObject[] objectsToTurnOff;

    [Header("Regions")]
    public bool cantBeInRegion;
    public DreadSubRegions cantBeInThisSubRegion;
    public PlayerColliderTrigger cantBeInThisCollider;

    public bool isActive
    {
        get { return _isActive; }
    }

    /// <summary>
    /// Subscribes only while enabled. The CheckTimeOfDay call below catches up on any day change
    /// missed while disabled.
    /// </summary>
    private void OnEnable()
    {
        MonoSingleton<DelusionDayNight>.Instance.OnRest += OnRest;
        MonoSingleton<DelusionDayNight>.Instance.OnTypeOfDayChanged += OnTypeOfDayChanged;

        CheckTimeOfDay();
    }

    private void OnDisable()
    {
        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= OnRest;
            MonoSingleton<DelusionDayNight>.Instance.OnTypeOfDayChanged -= OnTypeOfDayChanged;
        }
    }

    /// <summary>
    /// Rest applies the time of day without checking the collider or region guards.
    /// </summary>
    private void OnRest()
    {
        CheckTimeOfDay();
    }

    private void OnTypeOfDayChanged()
    {
        // A blocked change is not retried. It takes effect on the next rest, type-of-day change or
        // re-enable.
        if (IsSafeToChange())
        {
            CheckTimeOfDay();
        }
    }

    private bool IsSafeToChange()
    {
        // Each check runs twice here, once for the log and once for the result.
        Debug.Log("CheckColliderSafe : " + CheckColliderSafe() + "CheckRegionSafe() : " + CheckRegionSafe());
        if (CheckColliderSafe() && CheckRegionSafe())
        {
            return true;
        }

        return false;
    }

    private bool CheckColliderSafe()
    {
        // No collider assigned means no collider restriction.
        if (cantBeInThisCollider == null)
        {
            return true;
        }

        if (cantBeInThisCollider.playerIsInTrigger)
        {
            return false;
        }

        return true;
    }
    private bool CheckRegionSafe()
    {
        // When cantBeInRegion is false, cantBeInThisSubRegion is ignored.
        if (!cantBeInRegion)
        {
            return true;
        }

        if (MonoSingleton<DelusionRegions>.Instance.currentSubRegion != cantBeInThisSubRegion)
        {
            return true;
        }

        return false;
    }

    private void CheckTimeOfDay()
    {
        Debug.Log("Checking time of day");
        /*Figure out what time of day it is, and get ready todeactivate or activate gameObjects.*/
        
        if(timeWhenActive == MonoSingleton<DelusionDayNight>.Instance.typeOfDay)
        {
            /*If the day is the correct type of day, then set all the GameObjects so the "objectsToTurnOn" 
             * objects are turned on, and the "objectsToTurnOff" GameObjects are turned off.*/
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    /// <summary>
    /// Unlike TriggerByTask, this does not skip null entries, so every array element must be
    /// assigned.
    /// </summary>
    public void Activate()
    {
        if (objectsToTurnOn != null)
        {
            foreach (GameObject objSetActive in objectsToTurnOn)
            {
                objSetActive.SetActive(true);
            }
        }

        if (objectsToTurnOff != null)
        {
            foreach (GameObject objSetInactive in objectsToTurnOff)
            {
                objSetInactive.SetActive(false);
            }
        }

        _isActive = true;
    }

    public void Deactivate()
    {
        /*If the day is not the correct type of day, then set all the GameObjects so the "objectsToTurnOn" 
         * objects are turned off, and the "objectsToTurnOff" GameObjects are turned on.*/
        
        if (objectsToTurnOn != null)
        {
            foreach (GameObject objSetActive in objectsToTurnOn)
            {
                objSetActive.SetActive(false);
            }
        }

        if (objectsToTurnOff != null)
        {
            foreach (GameObject objSetInactive in objectsToTurnOff)
            {
                objSetInactive.SetActive(true);
            }
        }

        _isActive = false;
    }
}
