/*
 * Runs a game clock in which 120 seconds of elapsed time make one hour and 1440 seconds, or twelve
 * hours, make one day. Update advances the clock each frame while starIsActive is set. PassTime
 * wraps the day, counts it in the character stats and raises the day events, and
 * CalculateTypeOfDay maps the time to one of four phases. Resting goes through RootPassTime and
 * then a Sleep method, which starts a screen fade. When DelusionGUI reports that the fade is
 * complete, ScreenFadeEnded jumps to the target hour and raises OnRest.
 */
using System;
using UnityEngine;

public class DelusionDayNight : MonoSingleton<DelusionDayNight>
{
    private float _starTimeSeconds;

    private float _starTimeHours;

    public bool starIsActive;

    public Events.NewDay OnNewDay = new Events.NewDay();

    /// <summary>
    /// Every manual time change sets this so that the next Update does not advance the clock that
    /// frame; Update then clears it.
    /// </summary>
    bool manualChange;

    public event Action DayPassed;

    public event Action OnTypeOfDayChanged;

    public float starTimeSeconds => _starTimeSeconds;

    public float starTimeHours => _starTimeHours;

    private int hourAfterScreenFade;

    public TypeOfDay typeOfDay;

    private TypeOfDay newTypeOfDay;

    public bool restingInBed;

    public bool playerCannotRest;

    private bool waitingForScreenFade;

    public event Action OnRest;

    public override void Init()
    {
        base.Init();
    }

    private void OnEnable()
    {
        // The subscription only happens if DelusionGUI already exists when this component is
        // enabled; otherwise ScreenFadeEnded never runs and a rest never completes.
        if (MonoSingleton<DelusionGUI>.Instance != null)
        {
            MonoSingleton<DelusionGUI>.Instance.OnScreenFadeComplete += ScreenFadeEnded;
        }
    }

    private void OnDisable()
    {
        if (MonoSingleton<DelusionGUI>.Instance != null)
        {
            MonoSingleton<DelusionGUI>.Instance.OnScreenFadeComplete -= ScreenFadeEnded;
        }
    }

    private void Update()
    {
        if (!starIsActive)
            return;

        if (!manualChange)
        {
            PassTime(Time.deltaTime);
            // _starTimeHours is refreshed only here, so after SetHour or WaitHours it keeps its
            // old value until the next frame that is not skipped.
            _starTimeHours = _starTimeSeconds / 120f;
        }

        manualChange = false;
    }
        
    //Reset the clock WITHOUT sending out any events.
    //For example, when a new game is started.
    public void ResetTimeWithoutEvents()
    {
        Debug.LogWarning("RESETTING TIME");
        manualChange = true;
        _starTimeSeconds = 0f;
    }

    public void DisplayTimeInLog()
    {
        Debug.Log("Time in seconds: " + _starTimeSeconds);
        Debug.Log("Time in hours: " + _starTimeHours);
    }

    public void PassTime(float increaseAmount)
    {
        // Inside a sub-region the clock stands still, but the wrap check and the phase update
        // below still run.
        if (!MonoSingleton<DelusionRegions>.Instance.playerInSubRegion)
        {
            _starTimeSeconds += increaseAmount;
        }
        
        if (_starTimeSeconds >= 1440)
        {
            // Subtracting instead of zeroing carries any overshoot into the new day; for example,
            // 1439.9 plus 0.3 gives 0.2.
            _starTimeSeconds -= 1440;
            DayHasPassed();
        }

        Mathf.Clamp(_starTimeSeconds, 0, 1440);
        CalculateTypeOfDay();
    }

    private void CalculateTypeOfDay()
    {
        // Phases by seconds: below 180 or above 1260 is Noon, 180 to 539 is Dusk, 540 to 899 is
        // Night, and 900 to 1260 is Dawn. Each Sleep target lands in its phase: hour 0 is 0s
        // (Noon), 3 is 360s (Dusk), 6 is 720s (Night) and 9 is 1080s (Dawn).
        if (_starTimeSeconds < 180 || _starTimeSeconds > 1260)
        {
            newTypeOfDay = TypeOfDay.Noon;
        }
        else if (_starTimeSeconds < 540)
        {
            newTypeOfDay = TypeOfDay.Dusk;
        }
        else if (_starTimeSeconds < 900)
        {
            newTypeOfDay = TypeOfDay.Night;
        }
        else
        {
            newTypeOfDay = TypeOfDay.Dawn;
        }

        // The phase event fires only when the phase actually changes, not every frame.
        if (newTypeOfDay != typeOfDay)
        {
            typeOfDay = newTypeOfDay;
            TypeOfDayHasChanged();
        }
    }

    void TypeOfDayHasChanged()
    {
        Debug.Log("NEW TYPE OF DAY:" + typeOfDay);
        if (OnTypeOfDayChanged != null)
        {
            OnTypeOfDayChanged();
        }
    }

    public void WaitHours(int hours)
    {
        manualChange = true;

        // Example: at hour 10, waiting 5 gives 15, which wraps to 3; SetHour(3, true) then sees 3
        // < 10 and counts a new day.
        hours = Mathf.Clamp(hours, 0, 12);
        int currentHour = Mathf.FloorToInt(_starTimeHours);
        Debug.Log("currentHour:" + currentHour);
        hours += currentHour;
        if (hours > 12)
        {
            hours -= 12;
        }
        SetHour(hours, true);
    }

    public void SetSeconds(float seconds)
    {
        _starTimeSeconds = seconds;
    }

    /// <summary>
    /// The hour is clamped to 0 to 12 and stored as hour × 120 seconds. With timeIsPassing set, a
    /// target below the current hour counts as a day passing. The phase is not recomputed here; it
    /// updates when PassTime next runs.
    /// </summary>
    public void SetHour(int hour, bool timeIsPassing)
    {
        Debug.Log("Setting Hour");
        manualChange = true;

        hour = Mathf.Clamp(hour, 0, 12);

        if (hour < _starTimeHours && timeIsPassing)
        {
            DayHasPassed();
        }

        hour *= 120;

        _starTimeSeconds = hour;
        Mathf.Clamp(_starTimeSeconds, 0, 1440);
    }

    /// <summary>
    /// daysPlayed is incremented before DayPassed and then OnNewDay are raised, so both events see
    /// the new total.
    /// </summary>
    void DayHasPassed()
    {
        MonoSingleton<DelusionStats>.Instance.characterStats.daysPlayed++;
        Debug.Log("DAY HAS PASSED. Current day total is: " + MonoSingleton<DelusionStats>.Instance.characterStats.daysPlayed);

        if (DayPassed != null)
        {
            DayPassed();
        }

        if (OnNewDay != null)
        {
            OnNewDay.Invoke(MonoSingleton<DelusionStats>.Instance.characterStats.daysPlayed);
        }
    }


    /// <summary>
    /// It returns false without opening the rest panel only when the player cannot rest and is not
    /// in a bed; resting in a bed always opens it. The flag stored here later decides whether
    /// ScreenFadeEnded restores stats.
    /// </summary>
    public bool RootPassTime(bool isRestingInBed = false)
    {
        if (!isRestingInBed && playerCannotRest)
            return false;
        restingInBed = isRestingInBed;
        MonoSingleton<DelusionGUI>.Instance.ToggleCharPanelCanvas(DelusionGUI.GamePanelState.activeRest);
        return true;
    }

    #region Waiting Methods
    public void SleepUntilDawn()
    {
        // A call is ignored while a fade is already pending, so a second choice cannot overwrite
        // the target hour mid-fade.
        if (waitingForScreenFade)
            return;
        
        hourAfterScreenFade = 9;
        PassTimeResting();
    }

    public void SleepUntilNoon()
    {
        if (waitingForScreenFade)
            return;
        
        hourAfterScreenFade = 0;
        PassTimeResting();
    }

    public void SleepUntilDusk()
    {
        if (waitingForScreenFade)
            return;
        
        hourAfterScreenFade = 3;
        PassTimeResting();
    }

    public void SleepUntilNight()
    {
        if (waitingForScreenFade)
            return;
        
        hourAfterScreenFade = 6;
        PassTimeResting();
    }

    /// <summary>
    /// This only starts the fade; the time jump waits for ScreenFadeEnded.
    /// </summary>
    private void PassTimeResting()
    {
        MonoSingleton<DelusionGUI>.Instance.GeneralScreenFade(2);
        waitingForScreenFade = true;
    }

    private void ScreenFadeEnded()
    {
        // Fades that PassTimeResting did not start are ignored.
        if (waitingForScreenFade)
        {
            if (restingInBed)
            {
                MonoSingleton<DelusionStats>.Instance.RestoreAllStats();
            }
            // Passing true lets a jump to an earlier hour count as a new day.
            SetHour(hourAfterScreenFade, true);
            waitingForScreenFade = false;
            CancelRest();

            if (OnRest != null)
            {
                OnRest();
            }
        }
    }

    public void CancelRest()
    {
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }
    #endregion

    

}
