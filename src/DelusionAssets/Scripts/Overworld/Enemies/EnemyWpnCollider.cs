/*
 * Acts as an enemy's weapon hitbox. It is enabled for a swing and switches itself off after
 * disableTimer seconds. Each trigger contact with the player's damage collider or another
 * combatant is handled at most once until ClearHitList runs, and the list is not cleared on
 * re-enable. Hits on the player go to the player stats singleton. Hits on other combatants go
 * through their EnemyDamageTrigger, and both paths can add a random poison.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.Serialization;

public class EnemyWpnCollider : MonoBehaviour
{
    public EnemyController myController;
  
    MeshCollider col;

    public int damage = 1;
    public float disableTimer = 0.4f;
    public List<GameObject> objectsHit = new List<GameObject>();
    public float chanceOfPoisonDecimal = 0;
    public int poisonTimer = 10;

    void Start()
    {
        col = GetComponent<MeshCollider>();
        // Without an assigned controller, the nearest EnemyController up the parent chain is used.
        if (myController == null)
            myController = GetComponentInParent<EnemyController>();
    }


    private void OnEnable()
    {
        // Restarts the countdown, so re-enabling mid-swing gives a full disableTimer again.
        StopAllCoroutines();
        StartCoroutine(DisableAfterTime());
    }


    public void ClearHitList()
    {
        objectsHit.Clear();
    }

    IEnumerator DisableAfterTime()
    {
        yield return new WaitForSeconds(disableTimer);
        gameObject.SetActive(false);
        yield break;
    }

    public bool RandomPoisonChance()
    {
        // Random.value lies between 0 and 1, so a chance of 0.3 poisons about 30% of hits and 0
        // never poisons.
        if (Random.value < chanceOfPoisonDecimal)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    void OnCollisionEnter(Collision collision)
    {

        Debug.Log("ENEMY COLLISION: " + collision.gameObject.name +  "Weapon Collider Hit. Tag: " + collision.gameObject.tag);
    }


    void OnTriggerEnter(Collider other)
    {
        // The two tags are checked independently, and the hit list stops a second contact from the
        // same object counting again.
        if (other.CompareTag("PlayerDamage") && !objectsHit.Contains(other.gameObject))
            PlayerHit(other);

        if (other.CompareTag("Combatant") && !objectsHit.Contains(other.gameObject))
            EnemyHit(other);
    }


    private void PlayerHit(Collider other)
    {
        // The player is recorded as hit before the hostility check, so a non-aggressive swing
        // still uses up its hit.
        objectsHit.Add(other.gameObject);
        Debug.Log(other.gameObject.name + " Has been hit by an enemy.");
        // With no controller, the hostility check is skipped and the hit always lands.
        if (myController != null && myController.IsHostileToPlayer() != EnemyController.HostileType.Aggressive)
            return;

        // Dodging or dying players take no damage, sound or poison.
        if (!MonoSingleton<DelusionPlayerActions>.Instance.isDodging)
        {
            if (MonoSingleton<DelusionPlayerActions>.Instance.playerState != DelusionPlayerActions.PlayerState.Dying)
            {
                MonoSingleton<DelusionStats>.Instance.TakeDamage(damage, true, true);
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponClash);

                if (chanceOfPoisonDecimal > 0)
                {
                    if (RandomPoisonChance())
                    {
                        
                        MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyPoison(1, poisonTimer, false);
                    }
                }
            }

        }
    }
    private void EnemyHit(Collider other)
    {
        objectsHit.Add(other.gameObject);
        // Combatants are hit through their EnemyDamageTrigger. Without one, only an error is
        // logged, and the object stays in the hit list.
        var target = other.gameObject.GetComponent<EnemyDamageTrigger>();
        if (target == null)
        {
            Debug.LogError("Couldn't find enemy damage trigger.");
            return;
        }

        // Allies are ignored: the hit lands only if this controller's detector treats the target's
        // controller as an enemy.
        if (myController != null && myController.myDetector.CheckControllerIsEnemy(target.myController) == false)
            return;


        //Random chance of poison
        int totalPoisonTimer = 0;
        
        // A poison timer of 0 passed to the target means no poison.
        if (chanceOfPoisonDecimal > 0)
        {
            if (RandomPoisonChance())
            {
                totalPoisonTimer = poisonTimer;
            }
        }



        target.ApplyDamage(damage, totalPoisonTimer, 0, 0f, false, false, myController);

    }
}
