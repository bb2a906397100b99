using UnityEngine;

// The screen fade of resting and of the player's death (DelusionGUI.GeneralScreenFade): fades to black
// over the given time, tells DelusionGUI (ScreenFadeCompleted: the game runs again, the rest/respawn
// happens behind the black), then fades back in and switches itself off.
// Runs in Update, not a coroutine, so a pause that hides the HUD only holds the fade.
public class FadeCanvas : MonoBehaviour
{
    public CanvasGroup fadeCanvasGroup;
    public float fadeInTime = 1f;

    private enum FadeState { None, FadingOut, FadingIn }
    private FadeState fadeState;
    private float fadeDuration;
    private float fadeTimeElapsed;
    private float fadeStartAlpha;

    public void StartScreenFade(float timer)
    {
        fadeCanvasGroup.blocksRaycasts = true;
        StartFade(FadeState.FadingOut, timer);
    }

    private void StartFade(FadeState newFadeState, float duration)
    {
        fadeState = newFadeState;
        fadeDuration = duration;
        fadeTimeElapsed = 0f;
        fadeStartAlpha = fadeCanvasGroup.alpha;
    }

    private void Update()
    {
        switch (fadeState)
        {
            case FadeState.FadingOut:
                if (UpdateFade(1f))
                {
                    StartFade(FadeState.FadingIn, fadeInTime);
                    MonoSingleton<DelusionGUI>.Instance.ScreenFadeCompleted();
                }
                break;
            case FadeState.FadingIn:
                if (UpdateFade(0f))
                {
                    fadeState = FadeState.None;
                    fadeCanvasGroup.blocksRaycasts = false;
                    gameObject.SetActive(false);
                }
                break;
        }
    }

    // Moves the alpha towards finalAlpha; true once the fade's time is over.
    private bool UpdateFade(float finalAlpha)
    {
        fadeTimeElapsed += Time.deltaTime;
        if (fadeTimeElapsed >= fadeDuration)
        {
            fadeCanvasGroup.alpha = finalAlpha;
            return true;
        }
        fadeCanvasGroup.alpha = Mathf.Lerp(fadeStartAlpha, finalAlpha, fadeTimeElapsed / fadeDuration);
        return false;
    }
}
