/*
 * Exposes the spawn point transform assigned in the Inspector for other code to query.
 */
using UnityEngine;

public class TransitCrystalPoint : MonoBehaviour
{

    public Transform spawnPointTransform;

    public Transform ReturnSpawnPoint()
    {
        return spawnPointTransform;
    }
}
