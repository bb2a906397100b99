/*
 * Turns player use of a lever into animator and script-trigger actions. Each use reads the lever's
 * position from the Animator's base-layer state. Ready pulls the lever, Pulled resets it only for
 * PlayerCanToggle levers, and any other state only shows a note when hasNotification is set.
 * Pulling sets the "pulled" bool, plays the sound and activates the optional TriggerWithScript.
 * Resetting clears the bool and plays the sound, and only PlayerCanToggle levers also deactivate
 * that trigger. Nothing in this class calls LeverPullAnimComplete.
 */
using UnityEngine;

/// <summary>
/// Used to activate this lever.
/// ASSIGNMENTS: Animations.
/// </summary>
public class DelusionLever : UsableBase
{
    public LeverResetType leverResetType;
    public enum LeverResetType { ResetThroughScript, ResetsAutomatically, PlayerCanToggle }

    public enum LeverState { Ready, Animating, Pulled }
    public bool hasNotification;

    [Header("Assignments.")]
    public Animator leverAnim;
    public AudioSource leverAudio;
    public LeverState currentLeverState;

    [Header("Optional script activator.")]
    public TriggerWithScript triggerWithScript;

    //gets called when player uses the object anytime except when use is not active
    public override void PlayerUse()
    {
        base.PlayerUse();

        // The state is read again from the animator on every use rather than from
        // currentLeverState, so animator transitions decide what a use does.
        LeverState leverState = ReturnLeverState();

        switch (leverState)
        {
            case LeverState.Ready:
                PullLever();
                break;
            case LeverState.Pulled:
                // ResetThroughScript and ResetsAutomatically levers ignore use while pulled; only
                // toggle levers can be sent back by the player.
                if (leverResetType == LeverResetType.PlayerCanToggle)
                {
                    ResetLever();
                }
                break;
            // Reached for Animating, meaning the base layer is in neither named state.
            default:
                if (hasNotification)
                {
                    DisplayNote();
                }
                break;
        }
    }

    private void DisplayNote()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_NOT_USABLE", false);
    }

    public void PullLever()
    {
        leverAnim.SetBool("pulled", true);

        leverAudio.Play();

        ActivateObject();
    }

    public void LeverPullAnimComplete()
    {
        if (leverResetType == LeverResetType.ResetsAutomatically)
        {
            ResetLever();
        }
    }

    public void ResetLever()
    {
        leverAnim.SetBool("pulled", false);
        leverAudio.Play();

        if(leverResetType == LeverResetType.PlayerCanToggle)
        {
            Deactivate();
        }
    }

    /// <summary>
    /// Skips the transition and the sound by forcing the base layer straight into "lever_Ready", so
    /// the next ReturnLeverState reports Ready. Unlike ResetLever, it never deactivates the
    /// trigger.
    /// </summary>
    public void ResetLeverInstant()
    {
        leverAnim.SetBool("pulled", false);
        leverAnim.Play("lever_Ready", 0);
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        if(triggerWithScript != null)
        {
            triggerWithScript.Activate();
        }
    }

    public void Deactivate()
    {
        if (triggerWithScript != null)
        {
            triggerWithScript.Deactivate();
        }
    }

    /// <summary>
    /// Any base-layer state other than "lever_Ready" or "lever_Pulled" yields Animating. The result
    /// is also cached in currentLeverState.
    /// </summary>
    public LeverState ReturnLeverState()
    {
        if (leverAnim.GetCurrentAnimatorStateInfo(0).IsName("lever_Ready"))
        {
            currentLeverState = LeverState.Ready;
            return LeverState.Ready;
        }
        else if (leverAnim.GetCurrentAnimatorStateInfo(0).IsName("lever_Pulled"))
        {
            currentLeverState = LeverState.Pulled;
            return LeverState.Pulled;
        }
        else
        {
            currentLeverState = LeverState.Animating;
            return LeverState.Animating;
        }
    }
}
