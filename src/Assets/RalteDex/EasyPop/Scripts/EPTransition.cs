/*
 * Empty base for zone transition effects. Subclasses override the hooks to follow a progress
 * value, where 0 is open and 1 is closed, and to react when a transition starts and when it
 * completes.
 */
using UnityEngine;

public class EPTransition : MonoBehaviour
{
    public virtual void Init() { }

    [Tooltip("time to open the barrier in seconds")]
    public float fadeInTime = 0.8f;
    [Tooltip("time to close the barrier in seconds")]
    public float fadeOutTime = 1.4f;

    public virtual void UpdateValue(float progress) { }

    public virtual void StartTransition() { }
    public virtual void CompleteFadeIn() { }
    public virtual void CompleteFadeOut() { }
}
