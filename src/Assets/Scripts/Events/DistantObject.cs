/*
 * Holds two sets of graphics for one object, showing one set and hiding the other: ActivateNear
 * enables nearGraphics and hides distantGraphics, and ActivateDistant does the reverse.
 */
using UnityEngine;

public class DistantObject : MonoBehaviour
{
    public GameObject[] nearGraphics;
    public GameObject[] distantGraphics;

    public void ActivateNear()
    {
        SetArray(nearGraphics, true);
        SetArray(distantGraphics, false);
    }

    public void ActivateDistant()
    {
        SetArray(nearGraphics, false);
        SetArray(distantGraphics, true);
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
