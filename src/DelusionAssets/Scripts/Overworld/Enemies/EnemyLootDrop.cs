/*
 * Spawns one loot object at this object's position when SpawnItem() is called. It first rolls for
 * a rare drop and falls back to the common list otherwise. The dropsNothing flag skips spawning
 * entirely.
 */
using UnityEngine;

public class EnemyLootDrop : MonoBehaviour
{
    [Header("Rare drop chance is 0.0 - 1.0")]
    public bool dropsNothing = false;



    public float rareDropChance;
    public bool rareDropScalesWithLevel = true;

    public GameObject[] lootDropItems_Common;
    public GameObject[] lootDropItems_Rare;





    public void SpawnItem()
    {
        if (dropsNothing)
            return;

        bool rareDrop = false;

        

        //Rare drop
        if (rareDropChance > 0 && lootDropItems_Rare != null)
        {
            // Random.Range with floats can return 1, so a chance of 1 gives a rare drop every
            // time. A chance of 0.25 gives a rare drop about a quarter of the time.
            if (Random.Range(0f, 1f) < rareDropChance)
            {
                rareDrop = true;
            }
        }
        
        if (rareDrop)
        {
            SpawnFromArray(lootDropItems_Rare);
            return;
        }
        else
        {
            SpawnFromArray(lootDropItems_Common);
            return;
        }
    }

    void SpawnFromArray(GameObject[] objArray)
    {
        // The integer Random.Range excludes its upper bound, so the index stays inside the array.
        // The chosen array must hold at least one item.
        int randomIndex = Random.Range(0, objArray.Length);
        SpawnItem(objArray[randomIndex]);
    }

    void SpawnItem(GameObject objToSpawn)
    {
        Instantiate(objToSpawn, transform.position, transform.rotation);
    }




}
