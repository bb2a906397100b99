using UnityEngine;

public class ExplosionPool : MonoBehaviour
{
    public Explosion[] explosionPool;
    public Transform defaultPosition;

    private int currentMissile = 0;

    void Start()
    {
        SetAllMissilesActive(false);
    }

    public void SetAllMissilesActive(bool isActive)
    {
        foreach (Explosion obj in explosionPool)
        {
            obj.gameObject.SetActive(isActive);
        }
    }

    public void SelectNextExplosion(int explosionDamage, float slowMultiplier)
    {
        Debug.Log("Missile pool length: " + explosionPool.Length + " currentMissile: " + currentMissile);
        
        TriggerExplosion(explosionPool[currentMissile], explosionDamage, slowMultiplier);

        currentMissile++;

        if(currentMissile > explosionPool.Length - 1)
        {
            currentMissile = 0;
        }
    }

    private void TriggerExplosion(Explosion explosion, int explosionDamage, float slowMultiplier)
    {
        explosion.gameObject.SetActive(true);

        explosion.gameObject.transform.position = defaultPosition.position;
        explosion.gameObject.transform.rotation = defaultPosition.rotation;

        explosion.StartExplosion(explosionDamage, slowMultiplier, 0);
    }
}
