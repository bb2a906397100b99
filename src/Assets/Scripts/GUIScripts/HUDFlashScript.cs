/*
 * Shows a coloured full-screen flash that fades to transparent. EnableRedFlash or EnableWhiteFlash
 * sets the image colour and a fade speed, and Update lowers the alpha each frame until it reaches
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;

// A full-screen HUD flash (red when the player is hurt, white for DelusionGUI.FlashWhiteScreen) that
// fades out over flashFadeTime.
public class HUDFlashScript : MonoBehaviour
{
    public Image flashImage;
    public Color redFlashColour = new Color(1f, 0f, 0f, 0.5f);
    public Color whiteFlashColour = new Color(1f, 1f, 1f, 0.5f);
    public float flashFadeTime = 0.5f;

    private float fadeSpeed;

    private void Awake()
    {
        SetFlashAlpha(0f);
    }

    public void EnableRedFlash()
    {
        StartFlash(redFlashColour);
    }

    public void EnableWhiteFlash()
    {
        StartFlash(whiteFlashColour);
    }

    private void StartFlash(Color flashColour)
    {
        flashImage.color = flashColour;
        // Speed is alpha per second, so the fade lasts flashFadeTime: alpha 0.5 over 0.5 s gives 1
        // per second. The 0.01 floor keeps a zero fade time from dividing by zero.
        fadeSpeed = flashColour.a / Mathf.Max(flashFadeTime, 0.01f);
    }

    private void Update()
    {
        float alpha = flashImage.color.a;
        if (alpha <= 0f)
        {
            return;
        }
        SetFlashAlpha(Mathf.MoveTowards(alpha, 0f, fadeSpeed * Time.deltaTime));
    }

    private void SetFlashAlpha(float alpha)
    {
        Color temp = flashImage.color;
        temp.a = alpha;
        flashImage.color = temp;
    }
}
