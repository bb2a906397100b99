/*
 * Switches the background music through the DelusionMusic singleton when a Player-tagged collider
 * enters or leaves this trigger: hallowTownMusic inside, hallowMusic once outside.
 */
using UnityEngine;

public class MusicHallowTown : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
       if (other.tag == "Player")
        {
            MonoSingleton<DelusionMusic>.Instance.PlayMusic(MonoSingleton<DelusionMusic>.Instance.hallowTownMusic);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            MonoSingleton<DelusionMusic>.Instance.PlayMusic(MonoSingleton<DelusionMusic>.Instance.hallowMusic);
        }
    }
}
