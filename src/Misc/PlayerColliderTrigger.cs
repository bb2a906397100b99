/*
 * Exposes whether a Player-tagged collider is currently inside this trigger through the public
 * flag playerIsInTrigger.
 */
using UnityEngine;

public class PlayerColliderTrigger : MonoBehaviour
{
    public bool playerIsInTrigger;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
           playerIsInTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
           playerIsInTrigger = false;
        }
    }

    /// <summary>
    /// Clearing the flag on disable means a disabled component never reports the player as inside.
    /// </summary>
    private void OnDisable() {
        playerIsInTrigger = false;
    }
}
