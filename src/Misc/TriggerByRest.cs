/*
 * Holds a TriggerByFactOrTask back until the player rests or changes region after activation was
 * first wanted. It also saves that progress through ISaveable. The trigger calls SetWaitingForRest
 * and CheckRested from its Activate. A later rest or region change marks the rest complete and
 * makes the trigger check again, so it can now activate.
 */
using UnityEngine;

[System.Serializable]
public class TriggerByRestData
{
    public bool waitingForRest;
    public bool restCompleted;
    /// <summary>
    /// Either Change method sets this flag. CaptureState uses it to skip saving data that was never
    /// touched.
    /// </summary>
    private bool isChangedFromDefault;
    public void ChangeWaitingForRest (bool newValue) {waitingForRest = newValue; isChangedFromDefault = true;}
    public void ChangeRestCompleted (bool newValue) {restCompleted = newValue;  isChangedFromDefault = true;}
    public bool CheckDefaultChanged () {return isChangedFromDefault;}
}

[RequireComponent(typeof(SaveableObject))]
public class TriggerByRest : MonoBehaviour, ISaveable
{
   public TriggerByRestData triggerRestData;
   public TriggerByFactOrTask triggerByFactOrTask;

    void Start()
    {

       // Falls back to a TriggerByFactOrTask on the same object when none is assigned.
       if (triggerByFactOrTask == null) triggerByFactOrTask = GetComponent<TriggerByFactOrTask>();
    
       // Both the pre-region-change event and the rest event count as resting.
       MonoSingleton<DelusionRegions>.Instance.JustBeforeMstrRegionChange += ActivateTrigger;
       MonoSingleton<DelusionDayNight>.Instance.OnRest += ActivateTrigger;
    }

    void OnDestroy() 
    {
      if(MonoSingleton<DelusionRegions>.Instance != null) MonoSingleton<DelusionRegions>.Instance.JustBeforeMstrRegionChange -= ActivateTrigger;
      if(MonoSingleton<DelusionDayNight>.Instance != null) MonoSingleton<DelusionDayNight>.Instance.OnRest -= ActivateTrigger;
    }

    void OnEnable()
    {
    
    }

    public void SetWaitingForRest()
    {
      Debug.LogWarning("SetWaitingForRest");
        triggerRestData.ChangeWaitingForRest(true);
    }

    public bool CheckRested()
    {
        return triggerRestData.restCompleted;
    }

    /// <summary>
    /// The method does nothing unless an activation attempt has set waitingForRest. Otherwise it
    /// records the rest and re-runs the trigger's check, whose Activate now sees restCompleted as
    /// true.
    /// </summary>
    void ActivateTrigger()
    {
        if (!triggerRestData.waitingForRest) return;
        triggerRestData.ChangeRestCompleted(true);
        triggerByFactOrTask.CheckTrigger();
    }

    /// <summary>
    /// Returns null for untouched data, so unchanged objects add nothing to the save.
    /// </summary>
    object ISaveable.CaptureState()
    {
        if (!triggerRestData.CheckDefaultChanged())
        {
            if(MonoSingleton<DelusionManager>.Instance.debugMode) Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        } 

        return triggerRestData;
    }

    void ISaveable.RestoreState(object state)
    {
       // State of any other type is ignored, and the current data is kept.
       if( state is TriggerByRestData) triggerRestData = (TriggerByRestData)state;
    }
}
