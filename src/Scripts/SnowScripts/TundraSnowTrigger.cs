/*
 * Applies its configured snow level to the assigned TundraSnow when PlayerUse is called.
 */
using UnityEngine;

public class TundraSnowTrigger : MonoBehaviour
{
    public TundraSnow.SnowLevel snowLevel;
    public TundraSnow snowScript;

    public void PlayerUse() {
        snowScript.ChangeSnowLevel(snowLevel);
    }
}
