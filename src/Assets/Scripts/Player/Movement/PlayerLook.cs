/*
 * Rotates the first-person camera and the player body from look input, and moves the camera
 * between standing and crouched positions. Each Update runs exactly one rotation mode in priority
 * order (forced look toward a target, reset, one-frame snap, then free mouse look) and then the
 * crouch camera step. Other scripts switch modes through EnterForcedLook, ExitForcedLook,
 * SnapLookInstant, ResetLook and Crouch. The camera holds pitch in its local rotation while the
 * body carries yaw, and xRotation keeps the pitch that free look builds on.
 */
using System.Collections;
using UnityEngine;

public class PlayerLook : MonoBehaviour
{
    public Transform playerBody;
    public Transform crouchPos;
    public Transform defaultPos;

    /// <summary>
    /// Pitch in degrees, kept within -90..90 by LookCalculate; forced tilt and reset rewrite it so
    /// free look resumes from the current angle.
    /// </summary>
    private float xRotation = 0f;

    public float forcedLookSpeed = 4.0f;

    private bool isForcedLook;
    private bool isSnappingLook;
    private Transform forcedTarget;
    private Transform snapLookTarget;
    private bool isResettingLook;
    public float crouchCamMoveSpeed = 6.0f;
    public bool isCrouchCamMoving;

    private void Awake()
    {
    }

    // Take this from move cs to be triggered.
    public void Crouch()
    {
        // Stopping the running timer lets a new crouch restart the full 0.5 second window instead
        // of an earlier timer ending it.
        StopAllCoroutines();
        StartCoroutine(CrouchCamTimer());
    }

    // FUNCTIONS FOR MOVE SCRIPT TO CALL.

    // MAIN CALCULATIONS.
    private void Update()
    {
        if (isForcedLook)
        {
            ForcedLook();
        }
        else if (isResettingLook)
        {
            ResetLookCalc();
        }
        else if (isSnappingLook)
        {
            SnapLookCalculate();
        }
        else
        {
            LookCalculate();
        }

        FOVCalculate();
        CrouchCalculate();
    }

    private void FOVCalculate()
    {
    }

    private void CrouchCalculate()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.isCrouched == true)
        {
            if (isCrouchCamMoving == true)
            {
                // The lerp factor is 6 * deltaTime, so at 60 fps the camera covers 10% of the
                // remaining distance each frame; CrouchCamTimer snaps it into place when the
                // window ends.
                transform.position = Vector3.Lerp(transform.position, crouchPos.position, crouchCamMoveSpeed * Time.deltaTime);
            }
        }
        else
        {
            if (isCrouchCamMoving == true)
            {
                transform.position = Vector3.Lerp(transform.position, defaultPos.position, crouchCamMoveSpeed * Time.deltaTime);
            }
        }
    }

    IEnumerator CrouchCamTimer()
    {
        isCrouchCamMoving = true;
        yield return new WaitForSeconds(0.5f);
        // After the blend window the camera is set exactly on the target for the current crouch
        // state.
        if (MonoSingleton<DelusionPlayerActions>.Instance.isCrouched == true)
        {
            transform.position = crouchPos.position;
        }
        else
        {
            transform.position = defaultPos.position;
        }
        isCrouchCamMoving = false;
    }

    public void SnapLookInstant(Transform lookPos)
    {
        snapLookTarget = lookPos;
        // The snap is performed on the next Update by SnapLookCalculate, and only once no forced
        // look or reset is active.
        isSnappingLook = true;
    }

    private void SnapLookCalculate()
    {
        ForceLookInstant();
        isSnappingLook = false;
    }

    public void ResetLook()
    {
        ResetLookCalc();
        // ResetLookCalc runs now and, through the flag, once more on the next Update, where it
        // clears the flag again.
        isResettingLook = true;
    }

    private void ResetLookCalc()
    {
        xRotation = 0;
        playerBody.transform.rotation = Quaternion.identity;
        isResettingLook = false;
    }

    private void ForcedLook()
    {
        if (forcedTarget != null)
        {
            TurnBodyHorizontal();
            TiltCameraVertical();
        }
        else
        {
            // A target that has been destroyed compares equal to null in Unity, so forced look
            // ends by itself.
            ExitForcedLook();
        }
    }

    public void EnterForcedLook(Transform target)
    {
        if (target == null)
        {
            return;
        }

        forcedTarget = target;
        isForcedLook = true;
    }

    private void ForceLookInstant()
    {
        Quaternion lookRot = Quaternion.LookRotation(snapLookTarget.position - transform.position);
        playerBody.rotation = lookRot;

        Quaternion forceLook = Quaternion.LookRotation(snapLookTarget.position - transform.position);
        // Clearing the y and z parts leaves only the x and w components, a rotation about the
        // local X axis, so the camera only pitches and yaw stays with the body.
        forceLook.y = 0; forceLook.z = 0;

        transform.localRotation = forceLook;
    }

    private void TurnBodyHorizontal()
    {
        Quaternion lookRot = Quaternion.LookRotation(forcedTarget.position - transform.position);
        // Unscaled time keeps the turn going when Time.timeScale is slowed or zero.
        float step = forcedLookSpeed * Time.unscaledDeltaTime;

        Quaternion bodyRotation = Quaternion.Euler(0, lookRot.eulerAngles.y, 0);
        playerBody.rotation = Quaternion.Lerp(playerBody.rotation, bodyRotation, step);
    }

    private void TiltCameraVertical()
    {
        float step = forcedLookSpeed * Time.unscaledDeltaTime;
        // The tilt runs five times faster than the body turn: at 60 fps, 4 * 5 / 60 ≈ 0.33 of the
        // gap per frame.
        step *= 5;

        Quaternion forceLook = Quaternion.LookRotation(forcedTarget.position - transform.position);
        forceLook.y = 0; forceLook.z = 0;
        Quaternion tiltRotation = Quaternion.Slerp(transform.localRotation, forceLook, step);

        transform.localRotation = tiltRotation;

        float newXRot = transform.eulerAngles.x;
        // eulerAngles reports 0..360, so values above 100 are shifted to negative: 350 becomes
        // -10, matching the signed range used by free look.
        if (newXRot > 100)
        {
            newXRot -= 360;
        }

        xRotation = newXRot;
    }


    public void ExitForcedLook()
    {
        isForcedLook = false;
        forcedTarget = null;
    }

    private void LookCalculate()
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING)
        {
            // Dont do anything if paused or not running.
            return;
        }

        // Get mouse X and Y / Sensitivity from Settings
        float mouseX = MonoSingleton<DelusionInput>.Instance.lookValue.x * MonoSingleton<DelusionSettings>.Instance.settings.lookSensitivity * Time.fixedDeltaTime;
        // Vertical input is scaled by an extra 1.2 against horizontal input.
        float mouseY = MonoSingleton<DelusionInput>.Instance.lookValue.y * MonoSingleton<DelusionSettings>.Instance.settings.lookSensitivity * Time.fixedDeltaTime * 1.2f;

        if (MonoSingleton<DelusionSettings>.Instance != null)
        {
            if (MonoSingleton<DelusionSettings>.Instance.settings.invertY == true)
            {
                mouseY *= -1;
            }
        }

        // Spin Player around 360.
        xRotation -= mouseY;
        // Subtracting makes upward input pitch the camera up; the clamp stops it turning past
        // straight up or straight down.
        xRotation = Mathf.Clamp(xRotation, -90, 90);

        // Base updown on xRot
        transform.localRotation = Quaternion.Euler(xRotation, 0, 0);

        // Rotate using the mouse for Y look on "mouse X"
        playerBody.Rotate(Vector3.up * mouseX);

        // LOOK STATE.
        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            // The ±0.5 dead zone on the scaled horizontal input keeps small movements reported as
            // straight.
            if (mouseX < -0.5f)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.lookState = DelusionPlayerActions.LookState.lookingLeft;
            }
            else if (mouseX > 0.5f)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.lookState = DelusionPlayerActions.LookState.lookingRight;
            }
            else
            {
                MonoSingleton<DelusionPlayerActions>.Instance.lookState = DelusionPlayerActions.LookState.straight;
            }
        }
    }
}
