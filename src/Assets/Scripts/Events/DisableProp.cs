/*
 * Turns a list of scene objects on or off together: ActivateNear enables every entry and
 * ActivateDistant disables them.
 */
using UnityEngine;

public class DisableProp : MonoBehaviour
{
    public GameObject[] propsToDisable;

    public void ActivateNear()
    {
        SetArray(propsToDisable, true);
    }

    public void ActivateDistant()
    {
        SetArray(propsToDisable, false);
    }


    /// <summary>
    /// A null array is skipped entirely.
    /// </summary>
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
