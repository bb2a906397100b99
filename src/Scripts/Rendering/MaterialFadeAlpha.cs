/*
 * Fades the material alpha of every child mesh renderer to 0 or 1, either over fadeTime or in one
 * frame; each new fade cancels the one already running.
 */
using System.Collections;
using UnityEngine;

public class MaterialFadeAlpha : MonoBehaviour
{
    public float fadeTime = 2f;
    public MeshRenderer[] children;
    void Start()
    {
        children = GetComponentsInChildren<MeshRenderer>();
    }

    public void FadeDownInstant()
    {
        StopAllCoroutines();
        StartCoroutine(FadeMaterialAlpha(0f, 0f));
    }
    public void FadeUpInstant()
    {
        StopAllCoroutines();
        StartCoroutine(FadeMaterialAlpha(1f, 0f));
    }

    public void FadeDown()
    {
        StopAllCoroutines();
        StartCoroutine(FadeMaterialAlpha(0f, fadeTime));
    }

    public void FadeUp()
    {
        StopAllCoroutines();
        StartCoroutine(FadeMaterialAlpha(1f, fadeTime));
    }

    /// <summary>
    /// Each frame lerps from the current alpha rather than the starting one, so the fade slows
    /// toward the end. The final loop sets the exact target with white RGB. With aTime 0 the
    /// division gives infinity, so the fade ends after one pass.
    /// </summary>
    IEnumerator FadeMaterialAlpha(float aValue, float aTime)
    {
 
        float t = 0;
        while (t < 1.0f)
        {
            foreach (MeshRenderer child in children)
            {
                float startValue = child.material.color.a;
                Color newColor = new Color(1, 1, 1, Mathf.Lerp(startValue, aValue, t));
                child.material.color = newColor;
            }
            
            yield return null;
            t += Time.deltaTime / aTime;
        }
        foreach (MeshRenderer child in children)
        {
            child.material.color = new Color(1, 1, 1, aValue);
        }
    }
}
