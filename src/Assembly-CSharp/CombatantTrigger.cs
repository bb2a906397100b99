/*
 * Flags a trigger as the player's, or else fills in a missing enemy controller from its parents.
 */
using UnityEngine;

public class CombatantTrigger : MonoBehaviour
{
    public EnemyController enemycontroller;
    public bool isPlayer;

    private void Start()
    {
        if (enemycontroller == null && isPlayer == false)
        {
            enemycontroller = GetComponentInParent<EnemyController>();
        }
    }
}
