/*
 * Reports this trigger's atmosphere type to AtmosphereAudio when a collider tagged Player enters
 * or leaves it.
 */
using UnityEngine;

public class AtmosphereAudioTrigger : MonoBehaviour
{
    public AtmosphereType sound;

    public void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        AtmosphereAudio.instance.EnterZone(sound);
    }

    public void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        AtmosphereAudio.instance.ExitZone(sound);
    }
}
