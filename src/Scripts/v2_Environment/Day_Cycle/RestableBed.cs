using UnityEngine;

/// idea behind this script is that some beds are re usable, others are one time use. also has the ability to
/// activate the barred door by the plaza...

public class RestableBed : UsableBase, ISaveable
{
    /// <summary>
    /// Resting is allowed while saveData is active, or always for freeToUse beds. A barred door, if
    /// set, is unbarred while resting is enabled and barred while it is disabled.
    /// </summary>
    public BedResetType bedResetType;
    public DoorsDelusion barredDoor;

    [HideInInspector]
    public SaveData saveData = new SaveData();

    public enum BedResetType { freeToUse, resetsAfterRest, resetsAfterDay }

    public override void OnStart()
    {
        base.OnStart();

        // A bed subscribes to one event at most, chosen by its type. freeToUse beds subscribe to
        // none.
        if(bedResetType == BedResetType.resetsAfterDay)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed += NewDayTrig;
        }
        else if(bedResetType == BedResetType.resetsAfterRest)
        {
            MonoSingleton<DelusionDayNight>.Instance.OnRest += OnRestTrig;
        }
    }

    private void OnDestroy()
    {
        // The instance is checked because the singleton may already be gone when this bed is
        // destroyed.
        if(MonoSingleton<DelusionDayNight>.Instance != null && bedResetType == BedResetType.resetsAfterDay)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed -= NewDayTrig;
        }
        else if(MonoSingleton<DelusionDayNight>.Instance != null &&bedResetType == BedResetType.resetsAfterRest)
        {
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= OnRestTrig;
        }
    }

    public void EnableResting()
    {
        saveData.ToggleActivate(true);

        if(barredDoor != null)
        {
            barredDoor.doorStats.isLocked = DoorsDelusionStats.IsLocked.Unbarred;
            barredDoor.CalculateLock();
        }
    }

    public void DisableResting()
    {
        saveData.ToggleActivate(false);

        if(barredDoor != null)
        {
            barredDoor.doorStats.isLocked = DoorsDelusionStats.IsLocked.Barred;
            barredDoor.CalculateLock();
        }
    }

    private void NewDayTrig()
    {
        // whatever is subbed to new day. (for now jsut whether a user can rest)
        if(bedResetType == BedResetType.resetsAfterDay)
        {
            DisableResting();
        }
    }

    private void OnRestTrig()
    {
        // whatever is subbed to new day. (for now jsut whether a user can rest)
        if(bedResetType == BedResetType.resetsAfterRest)
        {
            DisableResting();
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        // A freeToUse bed is always usable, whatever its saved flag.
        if(saveData.IsActive() || bedResetType == BedResetType.freeToUse)
        {
            ActivateObject();
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote(null, "NOTE_CANT_REST", false);
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        MonoSingleton<DelusionDayNight>.Instance.RootPassTime(true);
    }

    #region - saving -

    object ISaveable.CaptureState()
    {
        // Returns null while the data is unchanged from its defaults, so nothing is saved for this
        // bed.
        if(!saveData.CheckDefaultChanged())
        {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        // If the state is not SaveData, the current saveData is kept. Resting and the door are
        // still reapplied from it below.
        if (state is SaveData) // make sure state is same object as 'SaveData' otherwise.
        {
            saveData = (SaveData)state;
        }

        if(saveData.IsActive() == true)
        {
            EnableResting();
        }
        else
        {
            DisableResting();
        }
    }

    #endregion
}
