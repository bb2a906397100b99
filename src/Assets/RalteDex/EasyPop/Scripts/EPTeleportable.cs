/*
 * Moves this object to a requested position over two physics steps. The first step places an
 * instance of the trigger prefab at the target, so whatever reacts to it there gets one step
 * before arrival. The second step moves the object and hides the trigger again. Requests made
 * while a move is pending are ignored.
 */
using UnityEngine;

public class EPTeleportable : MonoBehaviour
{
    [Tooltip("an instance of this gameObject pre-activates the area you will teleport to. The default object should work in all cases. The object must (1) be on the same layer as the player, and (2) have a collider attached, marked as a trigger")]
    public GameObject triggerPrefab;    // assign in inspector (prefab)
    GameObject trig;

    bool teleporting;
    bool frameDelay;

    Vector3 pos;

    public void Teleport(Vector3 worldPos)
    {
        // Ignoring a new request keeps the first target intact until the move completes.
        if (teleporting)
            return;

        pos = worldPos;
        teleporting = true;
        frameDelay = false;

        Debug.Log("Teleport()");
    }

    public void Awake()
    {
        trig = Instantiate(triggerPrefab, transform);
        trig.SetActive(false);
    }
    public void FixedUpdate()
    {
        if (teleporting)
        {
            // frameDelay marks that the trigger has already been placed, so the move happens on
            // the second FixedUpdate after Teleport.
            if (!frameDelay)
            {
                frameDelay = true;
                trig.SetActive(true);
                trig.transform.position = pos;
                Debug.Log("Frame Delay");
                return;
            }
            teleporting = false;
            transform.position = pos;
            trig.SetActive(false);
            Debug.Log("DONE :) --- pos is "+pos+"   and actual position is "+transform.position);
        }
    }
}
