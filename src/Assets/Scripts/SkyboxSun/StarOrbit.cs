/*
 * Drives a star from DelusionDayNight's starTimeSeconds every frame: it sets this object's tilt
 * and yaw, scales the star, and sets the main light intensity and the scene's ambient colour. Each
 * value is split into two halves at 720 seconds, moving one way before that mark and back the
 * other way after it. While enabled, it marks the day-night clock as having an active star. It
 * also saves and restores the clock's seconds through ISaveable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StarOrbit : MonoBehaviour, ISaveable
{
    [Header("Values")]
    public float noonLight = 0.8f;
    public float nightLight = 0.4f;

    public float maxAmbient = 230;
    public float minAmbientRed = 45;
    public float minAmbientGreen = 65;
    public float minAmbientBlue = 110;

    public GameObject starParent;
    public GameObject star;
    public Light mainLight;

    private Transform defaultTransform;

    private float rotateAmount;

    private void Start()
    {
        if (starParent == null) {
            starParent = gameObject;
        }
        defaultTransform = starParent.transform;
    }

    private void OnEnable()
    {
        // Instance returns null once the singleton is being destroyed, hence the check before
        // setting the flag.
        if (MonoSingleton<DelusionDayNight>.Instance != null) {
            MonoSingleton<DelusionDayNight>.Instance.starIsActive = true;
        }
    }

    private void OnDisable()
    {
        if (MonoSingleton<DelusionDayNight>.Instance != null) {
            MonoSingleton<DelusionDayNight>.Instance.starIsActive = false;
        }
    }

    private void Update()
    {
        RotateStar();
        SetStarScale();
        CalculateLight();
    }

    private void ResetRotation()
    {
        starParent.transform.SetPositionAndRotation(defaultTransform.position, defaultTransform.rotation);
    }

    private void RotateStar()
    {
        // rotateAmount is zeroed first, so it reads 0 whenever the clock is unavailable.
        rotateAmount = 0;
        if (MonoSingleton<DelusionDayNight>.Instance == null) {
            return;
        }

        // Yaw grows a quarter degree per second: at 720 seconds it is 180 degrees.
        rotateAmount = MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds / 4;
        transform.rotation = Quaternion.Euler(ReturnTilt(), rotateAmount, 0);
    }

    private float ReturnTilt()
    {
        float currentSeconds = MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds;

        // Tilt falls 1 degree per 24 seconds from 15 toward -15 at 720, then rises back: 360
        // seconds gives 0, and 1080 gives 0 again.
        if (currentSeconds < 720)
        {
            float startTilt = 15;
            currentSeconds /= 24;
            return startTilt - currentSeconds;
        }
        else
        {
            currentSeconds -= 720;
            float startTilt = -15;
            currentSeconds /= 24;
            return startTilt + currentSeconds;
        }
    }

    private void CalculateLight()
    {
        float currentSeconds = MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds;
        float lightRed, lightGreen, lightBlue;

        if (currentSeconds < 720)
        {
            // Before 720 each value moves from its max toward its min; after 720 it moves from min
            // back toward max over the next 720 seconds.
            mainLight.intensity = CalcDifferenceSubtract(noonLight, nightLight, currentSeconds);

            lightRed = CalcDifferenceSubtract(maxAmbient, minAmbientRed, currentSeconds);
            lightBlue = CalcDifferenceSubtract(maxAmbient, minAmbientBlue, currentSeconds);
            lightGreen = CalcDifferenceSubtract(maxAmbient, minAmbientGreen, currentSeconds);
        }
        else
        {
            currentSeconds -= 720;
            mainLight.intensity = CalcDifferenceAdd(noonLight, nightLight, currentSeconds);

            lightRed = CalcDifferenceAdd(maxAmbient, minAmbientRed, currentSeconds);
            lightBlue = CalcDifferenceAdd(maxAmbient, minAmbientBlue, currentSeconds);
            lightGreen = CalcDifferenceAdd(maxAmbient, minAmbientGreen, currentSeconds);
        }

        // The computed channels are on a 0 to 255 scale, so each is divided by 255 for Color's 0
        // to 1 range; alpha is 0.
        RenderSettings.ambientLight = new Color(lightRed / 255, lightGreen / 255, lightBlue / 255, 0);
    }

    /// <summary>
    /// Share of the max-min span covered after the given seconds, linear over 720: with 230 and 45
    /// at 360 seconds it is 185 × 0.5 = 92.5.
    /// </summary>
    private float CalculateDifference(float maxValue, float minValue, float seconds)
    {
        float difference = maxValue - minValue;
        float secondsToValue = seconds / 720f;
        return difference * secondsToValue;
    }

    private float CalcDifferenceSubtract(float maxValue, float minValue, float seconds)
    {
        float difference = CalculateDifference(maxValue, minValue, seconds);
        float finalValue = maxValue - difference;
        return MultiplyValue(finalValue, maxValue, minValue);
    }

    private float CalcDifferenceAdd(float maxValue, float minValue, float seconds)
    {
        float difference = CalculateDifference(maxValue, minValue, seconds);
        float finalValue = minValue + difference;
        return MultiplyValue(finalValue, maxValue, minValue);
    }

    /// <summary>
    /// Raises the value by half and clamps it to the min-max range: with noonLight 0.8 and
    /// nightLight 0.4, 0.44 becomes 0.66, while 0.6 becomes 0.9 and is held at 0.8.
    /// </summary>
    private float MultiplyValue(float value, float maxValue, float minValue)
    {
        float additionalValue = value * 0.5f;
        value += additionalValue;
        return Mathf.Clamp(value, minValue, maxValue);
    }

    private void SetStarScale()
    {
        if (star == null) {
            return;
        }

        float currentSeconds = MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds;
        float finalScale = 0;

        // Scale drops by 1 per 360 seconds from 3, then grows from 1 after 720: 360 seconds gives
        // 2, and 1080 gives 2.
        if (currentSeconds < 720) {
            finalScale = 3;
            currentSeconds /= 360;
            finalScale -= currentSeconds;
            Mathf.Clamp(finalScale, 1, 3);
        } else {
            currentSeconds -= 720;
            finalScale = 1;
            currentSeconds /= 360;
            finalScale += currentSeconds;
            Mathf.Clamp(finalScale, 1, 3);
        }

        var newScale = new Vector3(finalScale, finalScale, finalScale);
        star.transform.localScale = newScale;
    }

    /// <summary>
    /// Captures state to save data.
    /// </summary>
    public object CaptureState() {
        // The saved state is starTimeSeconds boxed as a float, which RestoreState unboxes, so the
        // stored object must still be a float when it comes back.
        return MonoSingleton<DelusionDayNight>.Instance.starTimeSeconds;
    }

    /// <summary>
    /// Restores state to loaded data.
    /// </summary>
    public void RestoreState(object state) {
        float newStarSeconds = (float)state;
        MonoSingleton<DelusionDayNight>.Instance.SetSeconds(newStarSeconds);
    }
}
