/*
 * Each time the panel is enabled, it disables the rest button for the current time of day and dims
 * its image to half alpha. First it restores all four buttons to enabled and full opacity. Any
 * time value other than Noon, Dusk or Night falls to the default case and disables dawn.
 */
using UnityEngine;

// script attached to UI background on sleep panel, to check time and disable appropriate button.
public class RestPanel : MonoBehaviour
{
    public UnityEngine.UI.Button dawnButton;
    public UnityEngine.UI.Button noonButton;
    public UnityEngine.UI.Button duskButton;
    public UnityEngine.UI.Button nightButton;

    public UnityEngine.UI.Image dawn;
    public UnityEngine.UI.Image noon;
    public UnityEngine.UI.Image dusk;
    public UnityEngine.UI.Image night;

    void OnEnable()
    {
        DisableCurrentTimeBtn(); // check whether time needs to disable button.
    }

    private void DisableCurrentTimeBtn()
    {
        // Resetting first matters because the panel can reopen at another time of day, which would
        // otherwise leave the earlier button disabled.
        EnableAllButtons(); // ensure all buttons are enabled

        switch(MonoSingleton<DelusionDayNight>.Instance.typeOfDay)
        {
            case TypeOfDay.Noon:
                noonButton.enabled = false;
                SetAlpha(noon, 0.5f);
                break;

            case TypeOfDay.Dusk:
                duskButton.enabled = false;
                SetAlpha(dusk, 0.5f);
                break;

            case TypeOfDay.Night:
                nightButton.enabled = false;
                SetAlpha(night, 0.5f);
                break;

            default:
                dawnButton.enabled = false;
                SetAlpha(dawn, 0.5f);
                break;
        }
    }

    private void EnableAllButtons()
    {
        dawnButton.enabled = true;
        noonButton.enabled = true;
        duskButton.enabled = true;
        nightButton.enabled = true;

        SetAlpha(dawn, 1f);
        SetAlpha(noon, 1f);
        SetAlpha(dusk, 1f);
        SetAlpha(night, 1f);
    }

    private void SetAlpha(UnityEngine.UI.Image image, float alpha)
    {
        // Keeps alpha within 0 to 1; only 0.5 and 1 are passed here.
        alpha = Mathf.Clamp(alpha, 0f, 1f);

        Color temp = image.color;
        temp.a = alpha; // set alpha.
        image.color = temp;
    }


}
