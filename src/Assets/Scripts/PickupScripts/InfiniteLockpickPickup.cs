/*
 * Adds one lockpick and plays a pickup sound when a collider tagged Player enters the trigger, but
 * only while the count is below one. Nothing here disables the object, so it can refill again on
 * later entries.
 */
using UnityEngine;

public class InfiniteLockpickPickup : MonoBehaviour
{
    [Header("Variables")]
    public AudioClip itemPickupSound;

    public BoxCollider boxCollider;

    void Start()
    {
        if (GetComponent<BoxCollider>() != null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }
    }

    public void InstantUse()
    {
        if (MonoSingleton<DelusionStats>.Instance.characterStats.picks < 1) // should only activate if picks are low, otherwise this wouldn't be necessary
        {
            MonoSingleton<DelusionStats>.Instance.IncreaseLockpicks(1, true);
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(itemPickupSound);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            InstantUse();
        }
    }
}
