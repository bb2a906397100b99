using UnityEngine;
using UnityEngine.UI;

// A resolution button: DelusionSettings sets its resolution (the options screen's current-resolution
// button, and one button per screen resolution made by FillResolutionPanel) and has it write the label.
// The resolution panel's buttons call SelectResolution from their Button's On Click.
public class ButtonResolution : MonoBehaviour
{
    public Resolution resolution;

    public void GenerateText()
    {
        Text resolutionText = GetComponentInChildren<Text>();
        if (resolutionText != null)
        {
            resolutionText.text = resolution.width + " x " + resolution.height;
        }
    }

    public void SelectResolution()
    {
        MonoSingleton<DelusionSettings>.Instance.SetResolution(resolution);
    }
}
