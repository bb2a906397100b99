/*
 * Fires magic missiles from a fixed array in turn, starting from a default transform with no
 * homing target. All start inactive. Each call activates the next missile, freezes it, moves it to
 * the spawn point and fires it with the given damage and debuff timers.
 */
using UnityEngine;

public class MissilePool : MonoBehaviour
{
    public MagicMissile[] missilePool;
    public Transform defaultPosition;

    private int currentMissile = 0;

    void Start()
    {
        SetAllMissilesActive(false);
    }

    public void SetAllMissilesActive(bool isActive)
    {
        foreach (MagicMissile obj in missilePool)
        {
            obj.gameObject.SetActive(isActive);
        }
    }

    public void SelectNextMissile(int missileDamage, int explosionDamage, int burnTimer, int poisonTimer)
    {
        Debug.Log("Missile pool length: " + missilePool.Length + " currentMissile: " + currentMissile);
        
        ShootMissile(missilePool[currentMissile], missileDamage, explosionDamage, burnTimer, poisonTimer);

        currentMissile++;

        if(currentMissile > missilePool.Length - 1)
        {
            currentMissile = 0;
        }
    }

    private void ShootMissile(MagicMissile missile, int missileDamage, int explosionDamage, int burnTimer, int poisonTimer)
    {
        missile.gameObject.SetActive(true);
        // Stopping first clears any leftover velocity before the move; ShootMissile makes the body
        // dynamic again.
        missile.StartRespawn();

        missile.gameObject.transform.position = defaultPosition.position;
        missile.gameObject.transform.rotation = defaultPosition.rotation;

        missile.ShootMissile(missileDamage, explosionDamage, burnTimer, poisonTimer, null);
    }
}
