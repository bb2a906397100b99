/*
 * Door unit that reveals one randomly chosen object from objectsToSpawn on first use. OnStart
 * hides every candidate. ActivateObject marks it open, spawns an object, starts the door
 * coroutine, untags the object and plays the door sound. isOpen is private and never cleared, so
 * later uses do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to turn on a random object from a list of objects.
/// ASSIGNMENTS: setup conerning the animator controller should be good to go.
/// </summary>
public class ClockworkReplicator : UsableBase
{
    public GameObject[] objectsToSpawn;
    public GameObject doorClip;
    public Animator doorsAnim;
    public AudioSource doorAudio;

    private bool isOpen;

    public override void OnStart()
    {
        base.OnStart();

        // Hides all candidates at start so only the one chosen later becomes visible.
        foreach (GameObject spawnObj in objectsToSpawn)
        {
            spawnObj.SetActive(false);
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        if (!isOpen)
        {
            ActivateObject();
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        isOpen = true;

        SpawnObject();

        StartCoroutine(OpenDoors());

        tag = "Untagged";

        doorAudio.Play();
    }

    private void SpawnObject()
    {
        // reactivate parent
        objectsToSpawn[0].transform.parent.gameObject.SetActive(true);

        // Clears any earlier choice so exactly one candidate ends up active.
        foreach (GameObject spawnObj in objectsToSpawn)
        {
            spawnObj.SetActive(false);
        }

        // Unity's integer Random.Range excludes the upper bound, so with three entries it returns
        // 0, 1 or 2. The array must not be empty.
        int randomSpawn = Random.Range(0, objectsToSpawn.Length);
        objectsToSpawn[randomSpawn].SetActive(true);
    }

    IEnumerator OpenDoors()
    {
        doorsAnim.SetBool("open", true);

        // doorClip stays active for one second after the open bool is set, then is hidden.
        yield return new WaitForSeconds(1f);

        doorClip.SetActive(false);
    }
}
