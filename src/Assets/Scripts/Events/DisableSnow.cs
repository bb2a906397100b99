/*
 * Swaps between two sets of graphics: ActivateSnowGfx shows the snow objects and hides the regular
 * ones, and DisableSnowGfx does the opposite. Null arrays are skipped.
 */
using UnityEngine;

public class DisableSnow : MonoBehaviour
{
    public GameObject[] regularGraphics;
    public GameObject[] snowGraphics;

    public void ActivateSnowGfx()
    {
        SetArray(snowGraphics, true);
        SetArray(regularGraphics, false);
    }

    public void DisableSnowGfx()
    {
        SetArray(snowGraphics, false);
        SetArray(regularGraphics, true);
    }

    void SetArray(GameObject[] array, bool isActive)
    {
        if (array != null)
        {
            foreach (GameObject go in array)
            {
                go.SetActive(isActive);
            }
        }
    }
}
