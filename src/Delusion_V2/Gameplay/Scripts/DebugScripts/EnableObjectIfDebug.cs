/*
 * Each time this component is enabled, it sets every object in debugObjects to match the
 * DelusionManager singleton's debugMode flag: active in debug mode, inactive otherwise.
 */
using UnityEngine;

public class EnableObjectIfDebug : MonoBehaviour
{
    public GameObject[] debugObjects;

    private void OnEnable()
    {
        ToggleObjects();
    }
    void Start()
    {
        
    }

    void ToggleObjects()
    {
        if (MonoSingleton<DelusionManager>.Instance.debugMode)
        {
            ActivateObjects(true);
        } else
        {
            ActivateObjects(false);
        }
    }

    void ActivateObjects(bool isActive)
    {
        foreach (GameObject obj in debugObjects)
        {
            obj.SetActive(isActive);
        }
    }
}
