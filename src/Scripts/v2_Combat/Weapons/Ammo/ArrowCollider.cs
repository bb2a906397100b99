/*
 * Handles hits for an arrow or magic missile. Solid collisions only set off an attached missile.
 * Trigger contacts are sorted by tag into enemy damage, smashing or player damage, and then passed
 * to the arrow or missile impact handlers. Every trigger contact goes into the inherited
 * objectsHit list, whether or not a branch ran, so the same projectile ignores that object
 * afterward. For non-player shots, the owning EnemyController's detector decides friend or foe.
 */
using UnityEngine;

public class ArrowCollider : WeaponColliderBase
{
    public Arrow arrow;
    public MagicMissile magicMissile;

    public EnemyController myController;

    private void OnCollisionEnter(Collision collision)
    {
        // Collisions read the hit list but never add to it, so only an earlier trigger contact can
        // stop a collision here.
        if(objectsHit.Contains(collision.gameObject)) { return; }

        Debug.Log(gameObject.name + ": ArrowCollisionHit: " + collision.gameObject.name + " layer: " + 
        collision.gameObject.layer + " tag: " + collision.gameObject.tag + " is trigger: " + collision.collider.isTrigger);

        // An arrow-only collider just logs solid collisions; only a missile reacts to them.
        if(collision.gameObject.GetComponent<Collider>() != null && magicMissile != null)
        {
            magicMissile.MissileImpact(collision.gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(objectsHit.Contains(other.gameObject)) { return; }

        Debug.Log(gameObject.name + ": ArrowTriggerHit: " + other.gameObject.name + " layer: " + 
        other.gameObject.layer + " tag: " + other.gameObject.tag + " is trigger: " + other.isTrigger);

        // Tags are tested in order, so a Combatant-tagged object never reaches the smash or
        // player-damage branches.
        if(other.CompareTag("Combatant"))
        {
            EnemyHit(other);
        }
        else if(other.CompareTag("Smashable")){
            if(!objectsHit.Contains(other.gameObject)) { SmashableHit(other); }
        }

else if(weaponOwner != WeaponOwner.Player && other.CompareTag("PlayerDamage"))
        {
            if(!objectsHit.Contains(other.gameObject)) { PlayerDamage(other); }
        }

        // Untagged objects are added too, so any second trigger enter from the same object returns
        // at the top.
        objectsHit.Add(other.gameObject);
    }

    private void EnemyHit(Collider other)
    {
        Debug.Log("ENEMY_HIT_LOGIC: " + other.gameObject.name);


        EnemyDamageTrigger hit = null;

        // Non-player shots need the damage trigger on the hit object itself and must pass the ally
        // check. Player shots skip both.
        if(weaponOwner != WeaponOwner.Player)
        {
            hit = other.gameObject.GetComponent<EnemyDamageTrigger>();
            if(hit == null) { Debug.LogError("Couldn't find enemy damage trigger."); return; }

                // Without a controller, the ally check is skipped and the hit still applies
                // damage.
                if(myController != null)
                {
                    if(!myController.myDetector.CheckControllerIsEnemy(hit.myController))
                    {
                        Debug.Log("isAllied."); 
                        return;
                    }


                }
                else
                {
                    Debug.Log("Arrow / missile has missing enemy controller script (on self).");
                }
        }

        // Only player shots reach this with no trigger found; they also accept a damage trigger on
        // a child object.
        if(hit == null)
        {
            hit = other.gameObject.GetComponentInChildren<EnemyDamageTrigger>();
        }
        
        if(hit == null) { Debug.LogError("Missile / arrow could not find damage trig"); return; }

        // This zeroes the field itself, so the multiplier stays zero for every later hit from this
        // collider.
        if(!canSlow) { slowMultiplier = 0f; }

        bool autoBlock = false;
        // One flag fills both boolean arguments of ApplyDamage, and it is true only for player
        // shots.
        if(weaponOwner == WeaponOwner.Player) { autoBlock = true; }

        hit.ApplyDamage(damage, poisonTimer, burnTimer, slowMultiplier, autoBlock, autoBlock, myController);

        ArrowContact(other);
    }

    private void SmashableHit(Collider other)
    {
        other.transform.SendMessage("Smash");

        ArrowContact(other);
    }

    private void PlayerDamage(Collider other)
    {
        // Only an Aggressive controller, or no controller at all, can hurt the player. Any other
        // hostility returns before the projectile is consumed.
        if(myController != null && myController.IsHostileToPlayer() != EnemyController.HostileType.Aggressive) { return; }

        if(!MonoSingleton<DelusionPlayerActions>.Instance.isDodging 
        && MonoSingleton<DelusionPlayerActions>.Instance.playerState != DelusionPlayerActions.PlayerState.Dying)
        {
            MonoSingleton<DelusionStats>.Instance.TakeDamage(damage, true, true);
        }

        ArrowContact(other); // destroy projectile if damage was delt, or user was dodging.
    }

    private void ArrowContact(Collider other)
    {
        if(arrow != null)
        {
            arrow.ArrowHit(other.gameObject);
        }

        if(magicMissile != null)
        {
            magicMissile.MissileImpact(other.gameObject);
        }
    }
}
