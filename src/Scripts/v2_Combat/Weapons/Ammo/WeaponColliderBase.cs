using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared state for weapon colliders: damage, debuffs, the per-activation hit list and the
/// automatic shutoff.
/// </summary>
public class WeaponColliderBase : MonoBehaviour
{
    // weapons generally turn off after a quick delay
    // wand collider does not disable.

    public int damage = 1;
    public float disableTimer = 0.8f;
    public List<GameObject> objectsHit = new List<GameObject>();
    private BoxCollider col;
    public bool neverDisables;

    // burn & poison timers in seconds.
    public int poisonTimer;
    public int burnTimer;

    public bool canSlow;
    [HideInInspector]
    public float slowMultiplier = 0.75f;

    public WeaponOwner weaponOwner;
    public enum WeaponOwner {Player, Ally, Enemy, Explosion}
    
    // Start is called before the first frame update
    void Start()
    {
        col = GetComponent<BoxCollider>();
    }

    void OnEnable() // starting coroutines 
    {
        // Runs on every enable, so reactivation restarts the full disableTimer countdown.
        StopAllCoroutines();

        if(!neverDisables)
        {
            StopAllCoroutines();
            StartCoroutine(DisableAfterTime());
        }
    }

    public void ClearHitList()
    {
        objectsHit.Clear();
    }

    IEnumerator DisableAfterTime()
    {
        yield return new WaitForSeconds(disableTimer);

        // Deactivates the whole GameObject, so the next activation runs OnEnable again.
        this.gameObject.SetActive(false);
    }
}
