/*
 * Holds inspector data only: whether a lock is locked and its skill difficulty; it has no
 * behaviour.
 */
using UnityEngine;

public class LockStats : MonoBehaviour
{
    public bool isLocked;
    public SkillDifficulty skillDifficulty;
}
