/*
 * Shrinks the parent object each time ApplyDamage is called and only logs the damage value, so the
 * value never changes how much it shrinks.
 */
using UnityEngine;

public class EnemyDummy : MonoBehaviour
{
    float originalAmount;
    float scaleAmount;
    Vector3 scaleVector;

    public void ApplyDamage(int damage)
    {
        Debug.Log("Enemy Dummy was hit for " + damage + " damage.");


        // The x scale is the basis for all three axes, so a non-uniform scale becomes uniform.
        // Example: x 1.0 becomes 0.9, then 0.81.
        scaleVector = gameObject.transform.parent.transform.localScale;
        originalAmount = scaleVector.x;
        scaleAmount = originalAmount * .9f;

        scaleVector = new Vector3(scaleAmount, scaleAmount, scaleAmount);

        gameObject.transform.parent.transform.localScale = scaleVector;

    }
}
