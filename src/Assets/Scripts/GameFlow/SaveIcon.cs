/*
 * Shows the icon and hides it after displayTime seconds of real time, so a zero time scale doesn't
 * hold it. A repeated call stops the old timer and starts a new one.
 */
using System.Collections;
using UnityEngine;

// The "saving" icon on the HUD: DelusionSave.Save shows it for a moment.
public class SaveIcon : MonoBehaviour
{
    public GameObject iconObject;
    public float displayTime = 2f;

    private void Awake()
    {
        iconObject.SetActive(false);
    }

    public void DisplayIcon()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        iconObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(HideIconTimer());
    }

    IEnumerator HideIconTimer()
    {
        yield return new WaitForSecondsRealtime(displayTime);
        iconObject.SetActive(false);
    }
}
