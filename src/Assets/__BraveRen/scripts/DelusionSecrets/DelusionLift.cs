/*
 * Runs a two-stop lift whose carriage travels between the topPos and botPos transforms. Lever
 * requests come in through TryActivateCarriage, TryRecallTop and TryRecallBot, and all of them go
 * through ActivateLift. ActivateLift puts the lift into a Moving state, sets the animator bools
 * and plays the close animation. A later call to LiftAnimClosed starts the MoveToPosition
 * coroutine, which advances a 0–1 progress value that FixedUpdate uses to lerp the carriage.
 * EndLiftMovement then plays the matching open animation and sets the final Top or Bot state. The
 * saved data only records whether the lift was ever activated, and on restore that clears
 * recallLocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelusionLift : MonoBehaviour, ISaveable
{
    /// <summary>
    /// MovingDown and MovingUp mark a carriage in transit; ActivateLift and all three Try methods
    /// refuse requests in these states.
    /// </summary>
    public enum LiftPosition
    {
        Top, Bot, MovingDown, MovingUp
    }
    [Header("Must be used first?")]
    public bool recallLocked;
    [Header("Assignments")]
    public GameObject liftCarriage;
    public Animator liftAnim;
    public AudioSource liftAudio;
    public GameObject doorClipping;
    public DelusionLever leverTop;
    public DelusionLever leverBot;
    public Transform topPos;
    public Transform botPos;
    public LiftPosition liftPosition;
    public LiftPosition startingLiftPosition;
    /// <summary>
    /// Seconds of travel: each frame adds deltaTime / liftTimer to the progress, so 10 gives about
    /// ten seconds from one end to the other.
    /// </summary>
    public float liftTimer = 10.0f;
    private Vector3 currentMovePos;
    private Vector3 moveDestination;
    /// <summary>
    /// Despite the name, this is progress rising from 0 to 1 and used as the Lerp factor, not time
    /// remaining.
    /// </summary>
    private float timeLeft = 0.0f;
    private bool isMoving;
    [HideInInspector] public SaveData saveData = new SaveData();

    private void Start()
    {
        // Snaps the carriage to the starting end with no animation, sets liftPosition to Top or
        // Bot and turns doorClipping off.
        PositionInstant(startingLiftPosition);
    }
    /// <summary>
    /// Sends the lift to the opposite end and ignores recallLocked; returns false only while the
    /// lift is moving.
    /// </summary>
    public bool TryActivateCarriage()
    {
        switch (liftPosition)
        {
            case LiftPosition.Top:
                ActivateLift(LiftPosition.Bot);
                return true;
            case LiftPosition.Bot:
                ActivateLift(LiftPosition.Top);
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Acts only when the lift is at the bottom. It also pulls the top lever so that lever animates
    /// as if it had been used.
    /// </summary>
    public bool TryRecallTop()
    {
        if (recallLocked)
        {
            LiftInactive();
            return false;
        }

        switch (liftPosition)
        {
            case LiftPosition.Top:
                LiftAlreadyHere();
                return false;
            case LiftPosition.Bot:
                ActivateLift(LiftPosition.Top);
                ActivateLever(leverTop);
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Mirror of TryRecallTop: acts only when the lift is at the top and pulls the bottom lever.
    /// </summary>
    public bool TryRecallBot()
    {
        if (recallLocked)
        {
            LiftInactive();
            return false;
        }

        switch (liftPosition)
        {
            case LiftPosition.Top:
                ActivateLift(LiftPosition.Bot);
                ActivateLever(leverBot);
                return true;
            case LiftPosition.Bot:
                LiftAlreadyHere();
                return false;
            default:
                return false;
        }
    }
    private void ActivateLever(DelusionLever lever)
    {
        lever.PullLever();
    }
    private void LiftAlreadyHere()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_LIFT");
    }
    private void LiftInactive()
    {
        MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_LIFT_INACTIVE");
    }
    
    /// <summary>
    /// Precondition: the lift must be resting at Top or Bot and newPos must be the other end;
    /// anything else returns without changes.
    /// </summary>
    private void ActivateLift(LiftPosition newPos)
    {
        //If currently moving, dont allow
        if (liftPosition == LiftPosition.MovingDown || liftPosition == LiftPosition.MovingUp)
        {
            return;
        }

        //If it cant move due to already being at the position
        if (liftPosition == newPos)
        {
            Debug.LogError("[LIFT] Lift already at this position!");
            return;
        }

        // The first successful activation unlocks recall for good and marks saveData active, so
        // CaptureState starts returning data.
        recallLocked = false;
        saveData.ToggleActivate(true);

        //Animator trigger
        if (newPos == LiftPosition.Bot)
        {
            liftAnim.SetBool("atTop", true);
            liftPosition = LiftPosition.MovingDown;
        } else if (newPos == LiftPosition.Top)
        {
            liftAnim.SetBool("atTop", false);
            liftPosition = LiftPosition.MovingUp;
        }

        liftAnim.SetBool("active", true);
        liftAnim.Play("lift_close");
        liftAudio.Play();
        doorClipping.SetActive(true);
    }

    /// <summary>
    /// Turns a Moving state into actual travel; in the Top or Bot state the switch matches nothing
    /// and the call has no effect.
    /// </summary>
    public void LiftAnimClosed()
    {
        //Start the movement based on position
        switch (liftPosition)
        {
            case LiftPosition.MovingDown:
                StartLiftMovement(LiftPosition.Bot);
                break;
            case LiftPosition.MovingUp:
                StartLiftMovement(LiftPosition.Top);
                break;
        }
    }

    private void StartLiftMovement(LiftPosition newPos)
    {
        //Call the movement coroutine
        if (newPos == LiftPosition.Bot)
        {
            // The coroutine takes the carriage's current position as the start point, so travel
            // begins from wherever the carriage is.
            StartCoroutine(MoveToPosition(liftCarriage.transform, botPos.position, liftTimer, newPos));
        }else if (newPos == LiftPosition.Top)
        {
            StartCoroutine(MoveToPosition(liftCarriage.transform, topPos.position, liftTimer, newPos));
        }
    }
    private void FixedUpdate()
    {
        if (isMoving)
        {
            // The carriage moves at physics rate while the coroutine advances progress per frame;
            // Vector3.Lerp clamps the factor to 0–1.
            liftCarriage.transform.position = Vector3.Lerp(currentMovePos, moveDestination, timeLeft);
        }
    }
    /// <summary>
    /// Example: liftTimer 10 and deltaTime 0.02 add 0.002 per frame, so the loop takes about 500
    /// frames.
    /// </summary>
    public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove, LiftPosition finalPos)
    {
        currentMovePos = transform.position;
        moveDestination = position;
        isMoving = true;
        timeLeft = 0.0f;
        while (timeLeft < 1.0f)
        {
            timeLeft += Time.deltaTime / timeToMove;
            yield return null;
        }
        // The final snap places the carriage exactly on the target, because progress can overshoot
        // 1 and FixedUpdate may not have run after the last step.
        transform.position = position;
        isMoving = false;
        EndLiftMovement(finalPos);
    }
    private void PositionInstant(LiftPosition finalPos)
    {
        if (finalPos == LiftPosition.Bot)
        {
            liftCarriage.transform.position = botPos.position;
            liftPosition = LiftPosition.Bot;
        }
        else if (finalPos == LiftPosition.Top)
        {
            liftCarriage.transform.position = topPos.position;
            liftPosition = LiftPosition.Top;
        }
        doorClipping.SetActive(false);
    }

    /// <summary>
    /// liftPosition must be read before it is overwritten with finalPos further down, since the
    /// Moving state picks the "botOpen" or "topOpen" animation.
    /// </summary>
    private void EndLiftMovement(LiftPosition finalPos)
    {
        //Animator trigger
        if (liftPosition == LiftPosition.MovingDown)
        {
            liftAnim.Play("botOpen");
        }
        else
        {
            liftAnim.Play("topOpen");
        }

        liftAnim.SetBool("active", false);
        liftPosition = finalPos;
        liftAudio.Stop();
        doorClipping.SetActive(false);
    }

    public void LiftAnimOpen()
    {
    }
    /// <summary>
    /// Returns null until the lift has been activated once, so an untouched lift writes nothing to
    /// the save.
    /// </summary>
    object ISaveable.CaptureState()
    {
        if (!saveData.CheckDefaultChanged())
        {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }
        return saveData;
    }

    /// <summary>
    /// A state that is not SaveData leaves the current saveData in place. The carriage position
    /// itself is not restored, only the recall lock.
    /// </summary>
    void ISaveable.RestoreState(object state)
    {
        if (state is SaveData)
        {
            saveData = (SaveData)state;
        }

        //It must have been already activated
        if (saveData.IsActive())
        {
            recallLocked = false;
        }
    }
}
