/*
 * Drives a vertical door that the player opens when playerCanOpen is set, or that opens
 * automatically once a named save fact becomes true. Its open state lives in saveData, which is
 * updated before the animator bool and is what gets saved. SetDoor refuses changes while the
 * animator's base layer is in any state other than "closed" or "open". The door subscribes to
 * DelusionSave's OnFactChange in OnStart and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class DoorsDelusionVert : UsableBase, ISaveable
{
    public AudioSource doorAudio;
    public Animator doorAnim;
    [HideInInspector] public SaveData saveData = new SaveData();
    public bool playerCanOpen;
    bool isAnimating = false;
    public string openOnFactTrue;
    public override void OnStart()
    {
        base.OnStart();
        // The tag is set on every start from playerCanOpen, overriding whatever tag the object had
        // in the scene.
        if (playerCanOpen)
        {
            gameObject.tag = "RayTrig";
        }
        else
        {
            gameObject.tag = "Untagged";
        }
        MonoSingleton<DelusionSave>.Instance.OnFactChange += TriggerOnFact;
    }

    public void OnDestroy()
    {
        // Skips the unsubscribe when the save singleton no longer exists.
        if (MonoSingleton<DelusionSave>.Instance != null)
        {
            MonoSingleton<DelusionSave>.Instance.OnFactChange-= TriggerOnFact;
        }
    }
    public override void PlayerUse()
    {
        base.PlayerUse();
        if (playerCanOpen)
        {
            ActivateObject();
        }
    }
    public override void ActivateObject()
    {
        base.ActivateObject();
        ToggleDoor();
    }


    //Logic to open door if fact is true
    public void TriggerOnFact()
    {
        //Avoid issues
        if (saveData.IsActive())
        {
            return;
        }

        //Avoid null reference
        if (string.IsNullOrEmpty(openOnFactTrue))
        {
            return;
        }

        bool open = false;
        // open stays false unless GetFact sets it through the out parameter.
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(openOnFactTrue, out open);

        //Open if the fact is true
        if (open)
        {
            // If SetDoor returns early because the door is animating, the next two lines still set
            // the open bool and mark saveData active.
            SetDoor(true, false);
            doorAnim.SetBool("open", true);
            saveData.ToggleActivate(true);
        }
    }

    private bool CheckIfOpen()
    {
        return saveData.IsActive();
    }

    public void ToggleDoor()
    {
        if (saveData.IsActive())
        {
            SetDoor(false, false);
        }
        else
        {
            SetDoor(true, false);
        }
    }

    /// <summary>
    /// isInstant matters only when opening: an instant open fires the "instant" trigger with no
    /// audio, and closing always animates with sound.
    /// </summary>
    public void SetDoor(bool open, bool isInstant)
    {
        if (IsAnimating())
        {
            return;
        }

        // saveData is updated before the animator, so a toggle right after this one sees the
        // requested state.
        saveData.ToggleActivate(open);

        if (open && isInstant)
        {
            doorAnim.SetTrigger("instant");
            doorAnim.SetBool("open", true);
        }
        else if (open)
        {
            doorAnim.SetBool("open", true);
            doorAudio.Play();
        }
        else if (!open)
        {
            doorAnim.SetBool("open", false);
            doorAudio.Play();
        }
    }

    /// <summary>
    /// Checks only the current state on layer 0; any state not named "closed" or "open" counts as
    /// animating.
    /// </summary>
    public bool IsAnimating()
    {
        if (doorAnim.GetCurrentAnimatorStateInfo(0).IsName("closed") || doorAnim.GetCurrentAnimatorStateInfo(0).IsName("open"))
        {
            return false;
        }

        return true;
    }

    object ISaveable.CaptureState()
    {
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

    /// <summary>
    /// Applies only saved data that has changed from default: an active record opens instantly, and
    /// an inactive one plays the animated, audible close.
    /// </summary>
    void ISaveable.RestoreState(object state)
    {
        if (state is SaveData)
        {
            saveData = (SaveData)state;
        }

        //Check for default state
        if (saveData.CheckDefaultChanged())
        {
            //Set the door based on the active state
            SetDoor(saveData.IsActive(), true);
        }
    }
}
