/*
 * Applies melee or explosion damage to tagged objects inside this trigger. Enemies take damage and
 * debuffs through their EnemyDamageTrigger, and smashables get a Smash message. Every object
 * touched is recorded in the inherited hit list, so it is handled once until the list is cleared.
 * Explosion-owned colliders also check on each stay, which catches objects already inside when the
 * collider turns on.
 */
using UnityEngine;

public class WeaponCollider : WeaponColliderBase
{
    private void OnTriggerEnter(Collider other)
    {
        CompareTags(other);
    }

    private void OnTriggerStay(Collider other) {
        if(weaponOwner == WeaponOwner.Explosion)
        {
            CompareTags(other);
        }
    }

    private void CompareTags(Collider other)
    {
        if(other.CompareTag("Combatant")
            && !objectsHit.Contains(other.gameObject))
        {
            EnemyHit(other);
        }

        if(other.CompareTag("Smashable")
            && !objectsHit.Contains(other.gameObject))
        {
            SmashHit(other);
        }

        // Added even when neither tag matched.
        objectsHit.Add(other.gameObject);
    }

    private void EnemyHit(Collider other)
    {
        EnemyDamageTrigger hit = other.gameObject.GetComponent<EnemyDamageTrigger>();

        if(hit == null) { Debug.LogError("Couldn't find enemy damage trigger."); return; }

        // no tagets, npc (friend) or sleep.
        if(hit.myController.hostileType == EnemyController.HostileType.CannotFight)
        {
            return;
        }

        // This zeroes the field itself, so a non-slowing collider stays at zero for later hits.
        if(!canSlow) { slowMultiplier = 0f; }

        if(weaponOwner == WeaponOwner.Player)
        {
            // For player weapons, the poison timer is reread from the buff on each hit and reset
            // to 0 when the buff is gone.
            if(MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Poisoned Weapons"))
            {
                poisonTimer = MonoSingleton<DelusionBuffs>.Instance.checkBuffResult.buffValue;
            }
            else
            { poisonTimer = 0; }
        }

        int damageDealt = hit.ApplyDamage(damage, poisonTimer, burnTimer, slowMultiplier, true, true, null);

        if(damageDealt > 0) { MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponClash); }

        if(weaponOwner == WeaponOwner.Player
            && MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("vampiricAmulet")
            && damageDealt > 0)
        {
            // Steals a fifth of the damage dealt, clamped: 23 damage gives 4 HP, 3 damage gives 1
            // instead of 0, and 300 damage gives 50.
            int hpStolen = damageDealt / 5;
            hpStolen = Mathf.Clamp(hpStolen, 1, 50);

            MonoSingleton<DelusionStats>.Instance.ChangeHealth(hpStolen, false);
            Debug.Log("Vampire damage stolen: " + hpStolen);
        }
    }

    private void SmashHit(Collider other)
    {
        // also don't hit the same object twice..(in the same colliders trigger)
        if(weaponOwner == WeaponOwner.Player)
        {
            // Only player-owned colliders smash; for other owners, CompareTags still records the
            // object.
            Debug.Log("SmashHit");
            objectsHit.Add(other.gameObject);

            // By default SendMessage expects a Smash receiver on the object and logs an error when
            // there is none.
            other.transform.SendMessage("Smash");

            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponClash);
        }
    }
}
