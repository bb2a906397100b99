/*
 * Starts the player's death through DelusionPlayerActions when a Player-tagged collider enters
 * this trigger.
 */
using UnityEngine;

public class DeathFallScript : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            MonoSingleton<DelusionPlayerActions>.Instance.StartPlayerDeath();
        }
    }
}
