/*
 * Receives hits on an enemy. Any stats, combat or controller reference left unassigned is found on
 * the parents at Start. Status effects are applied before the hit itself goes through EnemyStats.
 */
using UnityEngine;

public class EnemyDamageTrigger : MonoBehaviour
{
    public EnemyStats myStats;
    public EnemyCombat myCombat;
    public EnemyController myController;
    private void Start()
    {
        if (myStats == null)
        {
            myStats = GetComponentInParent<EnemyStats>();
        }
        if (myCombat == null)
        {
            myCombat = GetComponentInParent<EnemyCombat>();
        }
        if (myController == null)
        {
            myController = GetComponentInParent<EnemyController>();
        }
    }
    /// <summary>
    /// Player hits on NPCs that cannot fight do nothing. Poison and burn apply with a positive
    /// timer, and slow applies with a nonzero multiplier, even if the damage is refused. Returns
    /// the damage only when EnemyTakesDamage reports true, also passing it to any EnemyDummy.
    /// </summary>
    public int ApplyDamage(int damage, int poisonTimer, int burnTimer, float slowMultiplier, bool displayUI, bool isPlayer, EnemyController agressorController)
    {
        if (isPlayer && myController.IsHostileToPlayer() == EnemyController.HostileType.CannotFight) 
        {
            return 0;
        }
        Debug.Log("ENEMY: Applying Damage");        
        if (poisonTimer > 0)
        {
            myStats.ApplyPoison(poisonTimer);
        }
        if (burnTimer > 0)
        {
            myStats.ApplyBurn(burnTimer);
        }
        if (slowMultiplier != 0) 
        {
            myStats.ApplySlow(slowMultiplier);
        }
        if (myStats.EnemyTakesDamage(damage, displayUI, isPlayer, agressorController))
        {
            if (TryGetComponent(out EnemyDummy dummy)) { dummy.ApplyDamage(damage); }
            return damage;
        }
        return 0;
    }
}
