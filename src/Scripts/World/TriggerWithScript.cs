/*
 * Saveable trigger that applies a bundle of world changes. It toggles object lists, drives
 * animators, plays audio, completes a lore challenge, unlocks a door and records activation in
 * saveData. PlayerUse activates it only for PlayerUse-type triggers and only while saveData is
 * inactive. Other scripts, such as DelusionLever, call Activate and Deactivate directly. On load,
 * RestoreState replays Activate silently. CaptureState skips saving while saveData is unchanged
 * from its default.
 */
using UnityEngine;

/// <summary>
/// Used to trigger events when teh player uses this object.
/// ASSIGNMENTS: collider.
/// </summary>
public class TriggerWithScript : UsableBase, ISaveable
{
    public enum BoolOrTrigger { Bool, Trigger }
    public enum TriggerType { PlayerUse, DialogueTrigger } // player interacts with object or dialogue trigger.

    public TriggerType triggerType;
    /// <summary>
    /// True only for the duration of the replayed Activate in RestoreState, which mutes
    /// audioSourcesToPlay.
    /// </summary>
    private bool instantNoSound;
    public bool disablesTagAfterTriggering;

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsToTurnOn;
    public GameObject[] objectsToTurnOff;

    [Header("WHEN ACTIVATED: Audio Sources.")]
    public AudioSource[] audioSourcesToPlay;

    [Header("WHEN ACTIVATED: Animators.")]
    public Animator[] animatorsToSetBool;
    public BoolOrTrigger boolOrTrigger;
    public string animBoolOrTriggerString;

    [Header("WHEN ACTIVATED: Lore Challenges - will complete fully.")]
    public LoreMaster loreMaster;

    [Header("WHEN ACTIVATED: Door - will unlock.")]
    public DoorsDelusionStats doorStats;

    [Header("SAVING: if checked requires SaveableObject script.")]
    public bool activationSaves;
    [HideInInspector] public SaveData saveData = new SaveData();

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void PlayerUse()
    {
        // Dialogue triggers ignore use entirely, so base.PlayerUse does not run for them either.
        if(triggerType != TriggerType.PlayerUse) // ignroe clicks
        {
            return;
        }

        base.PlayerUse();
        // Use cannot activate it twice, but direct calls to Activate are not checked against
        // saveData.
        if(!saveData.IsActive())
        {
            Activate();
        } 
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
    }

    public void Activate()
    {
        // The base activation runs first, before any of the listed effects.
        ActivateObject();

        if(objectsToTurnOn != null)
        {
            foreach(GameObject objSetActive in objectsToTurnOn)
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

        if (animatorsToSetBool != null)
        {
            if (boolOrTrigger == BoolOrTrigger.Bool)
            {
                foreach (Animator anim in animatorsToSetBool)
                {
                    anim.SetBool(animBoolOrTriggerString, true);
                }
            }
            else
            {
                foreach (Animator anim in animatorsToSetBool)
                {
                    anim.SetTrigger(animBoolOrTriggerString);
                }
            }
        }

        if(!instantNoSound && audioSourcesToPlay != null)
        {
            foreach(AudioSource asrc in audioSourcesToPlay)
            {
                asrc.Play();
            }
        }

        if(loreMaster != null)
        {
            Debug.Log("Activating Lore Object.");
            loreMaster.LoreChallengeComplete();
        }

        if(doorStats != null)
        {
            Debug.Log("Unlocking door.");
            doorStats.isLocked = DoorsDelusionStats.IsLocked.Unlocked;
        }

        // Recorded after the effects, so a later save captures the activation for RestoreState to
        // replay.
        saveData.ToggleActivate(true);

        // This runs on every activation, including the replay at load.
        if (disablesTagAfterTriggering)
        {
            tag = "Untagged";
        }
    }

    /// <summary>
    /// Reverses only the object lists and animator bools. Audio, lore completion, door unlock and
    /// tag change stay as they are.
    /// </summary>
    public void Deactivate()
    {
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

        if (animatorsToSetBool != null)
        {
            if (boolOrTrigger == BoolOrTrigger.Bool)
            {
                foreach (Animator anim in animatorsToSetBool)
                {
                    anim.SetBool(animBoolOrTriggerString, false);
                }
            }
        }

        // Clearing the flag lets PlayerUse activate the trigger again.
        saveData.ToggleActivate(false);
    }

    #region SAVING
    object ISaveable.CaptureState()
    {
        // Returning null means nothing is stored for this object while its data is still default.
        if (!saveData.CheckDefaultChanged())
        {
            if (MonoSingleton<DelusionManager>.Instance.debugMode)
            {
                Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            }
            return null;
        }

        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        // A state that is not SaveData leaves the current saveData in place, and that data is
        // still checked below.
        if (state is SaveData)
        {
            saveData = (SaveData)state;
        }

        if (saveData.IsActive())
        {
            // The flag mutes the audio sources during the replay and is cleared right after it.
            instantNoSound = true;
            Activate();
            instantNoSound = false;
        }
    }
    #endregion
}
