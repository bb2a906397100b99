/*
 * Jitters a camera transform around the local position it had when enabled while shakeDuration
 * stays above zero. Otherwise it pins the camera to that position on every physics step.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public Transform camTransform;
    public PlayerLook playerLook;

    public float shakeDuration;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    private Vector3 originalPos;
    public bool isSceneryCam;

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = transform;
        }
    }

    void OnEnable()
    {
        originalPos = camTransform.localPosition;
    }

    void FixedUpdate()
    {
        CamShake();
    }

    private void CalculateCameraPosition()
    {
        if (DelusionPlayerActions.Instance.isCrouched)
        {
            camTransform.localPosition = playerLook.crouchPos.localPosition;
        }
        else
        {
            camTransform.localPosition = playerLook.defaultPos.localPosition;
        }
    }

    private void CamShake()
    {
        if (shakeDuration > 0)
        {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            // Inside FixedUpdate, deltaTime is the fixed step: a duration of 0.5, factor 1 and a
            // 0.02 step give 25 shaking steps.
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            camTransform.localPosition = originalPos;
        }
    }
}
