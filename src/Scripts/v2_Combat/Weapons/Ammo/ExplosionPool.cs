/*
 * Fires explosions from a fixed array in turn. All start inactive. Each request activates the next
 * one at the default transform and starts it with the given damage and slow.
 */
using UnityEngine;

public class ExplosionPool : MonoBehaviour
{
    public Explosion[] explosionPool;
    public Transform defaultPosition;

    private int currentExplosion = 0;

    void Start()
    {
        SetAllExplosionsActive(false);
    }

    public void SetAllExplosionsActive(bool isActive)
    {
        foreach (Explosion obj in explosionPool)
        {
            obj.gameObject.SetActive(isActive);
        }
    }

    public void SelectNextExplosion(int explosionDamage, float slowMultiplier)
    {
        Debug.Log("Missile pool length: " + explosionPool.Length + " currentExplosion: " + currentExplosion);
        
        TriggerExplosion(explosionPool[currentExplosion], explosionDamage, slowMultiplier);

        currentExplosion++;

        // The index wraps to 0 after the last element, so a still-playing explosion is restarted
        // once the pool cycles.
        if(currentExplosion > explosionPool.Length - 1)
        {
            currentExplosion = 0;
        }
    }

    private void TriggerExplosion(Explosion explosion, int explosionDamage, float slowMultiplier)
    {
        explosion.gameObject.SetActive(true);

        explosion.gameObject.transform.position = defaultPosition.position;
        explosion.gameObject.transform.rotation = defaultPosition.rotation;

        // Burn is always passed as 0, so explosions started through this pool get no burn timer.
        explosion.StartExplosion(explosionDamage, slowMultiplier, 0);
    }
}
