/*
 * A breakable object that can be smashed once. Smash hides the intact model, enables the physics
 * pieces and rootSpawn, and turns on one random loot object. After four seconds it hides the whole
 * rootSmashable. The smashed state lives in saveData, which is saved only once it has changed from
 * its default; restoring an active state jumps straight to the hidden end state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SmashableSpawner : MonoBehaviour, ISaveable
{
    [HideInInspector]
    public SaveData saveData = new SaveData();

    public GameObject rootSmashable;
    public GameObject rootSpawn;
    public GameObject[] possibleObjects;
    public GameObject simpleObject;
    public GameObject[] rigidBodyObjs;

    void Start()
    {
        simpleObject.SetActive(true);

        if (rootSpawn != null)
            rootSpawn.SetActive(false);

        SetSmashablesOff();
    }

    private void OnEnable()
    {
        SetSmashablesOff();
    }

    /// <summary>
    /// Also runs on enable, so the physics pieces are hidden again whenever the object is
    /// re-enabled.
    /// </summary>
    void SetSmashablesOff()
    {
        foreach (GameObject sObj in rigidBodyObjs)
        {
            sObj.SetActive(false);
        }
    }

    void EnableRandomLoot()
    {
        foreach (GameObject go in possibleObjects)
        {
            go.SetActive(false);
        }

        // Integer Random.Range excludes its upper bound, so with 3 objects r is 0, 1 or 2.
        int r = Random.Range(0, possibleObjects.Length);
        Debug.Log("Random Item number: " + r);
        possibleObjects[r].SetActive(true);
    }

    public void Smash()
    {
        // Further calls are ignored once the object is smashed.
        if (saveData.IsActive())
            return;


        Debug.Log("SMASH");
        simpleObject.SetActive(false);
        foreach (GameObject sObj in rigidBodyObjs)
        {
            sObj.SetActive(true);
        }

        if (rootSpawn != null)
            rootSpawn.SetActive(true);

        EnableRandomLoot();
        // The tag is cleared here and again in NullifyItem, which the restore path reaches without
        // going through Smash.
        this.tag = "Untagged";

        StartCoroutine(DelayedDeactivation());
        saveData.ToggleActivate(true);
    }

    IEnumerator DelayedDeactivation()
    {
        yield return new WaitForSeconds(4);
        NullifyItem();
    }

    void NullifyItem()
    {
        rootSmashable.SetActive(false);
        if (rootSpawn != null)
            rootSpawn.SetActive(true);

        saveData.ToggleActivate(true);
        this.tag = "Untagged";
    }

    object ISaveable.CaptureState()
    {
        if (saveData.CheckDefaultChanged() == false)
        {
            if(MonoSingleton<DelusionManager>.Instance.debugMode)
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        if (state is SaveData)
        {
            saveData = ((SaveData)state);
        }

        if (saveData.IsActive() == true)
            NullifyItem();
    }
}
