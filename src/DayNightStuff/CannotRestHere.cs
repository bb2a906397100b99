/*
 * Sets the day-night singleton's playerCannotRest flag while a Player-tagged collider is inside
 * this trigger, and clears it again on exit.
 */
using UnityEngine;

public class CannotRestHere : MonoBehaviour
{
    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") MonoSingleton<DelusionDayNight>.Instance.playerCannotRest = true;
    }

    private void OnTriggerExit(Collider other) {
        if (other.tag == "Player") MonoSingleton<DelusionDayNight>.Instance.playerCannotRest = false;
    }
}
