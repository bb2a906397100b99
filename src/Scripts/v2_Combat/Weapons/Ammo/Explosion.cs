/*
 * Plays a pooled explosion and arms its damage collider. StartExplosion detaches the object and
 * starts graphics, animation and sound. It then loads damage, burn and slow into the
 * WeaponCollider and clears its hit list. ExplosionAnimComplete deactivates the whole object so it
 * can be started again.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    [Header("Scripts")]
    public WeaponCollider explosionCollider;

    [Header("Stats")]
    public AudioSource explosionSFX;
    public int explosionDamage;
    public string animationString = "spell_explosions";

    [Header("Graphics")]
    public GameObject explosionGfx;
    public Animator explosionAnim;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void StartExplosion(int explosionDmg, float slowMultiplier, int burnTimer)
    {
        explosionDamage = explosionDmg;

        // With no parent, the explosion keeps its world position when its former parent moves or
        // is disabled.
        gameObject.transform.parent = null;

        explosionGfx.SetActive(true);
           
        explosionGfx.SetActive(true);

        explosionAnim.SetTrigger("activate");
        explosionAnim.Play(animationString);

        explosionSFX.Play();

        // A zero multiplier leaves canSlow as it was, but the multiplier is still copied below.
        if(slowMultiplier != 0)
        {
            explosionCollider.canSlow = true;
            explosionCollider.slowMultiplier = slowMultiplier;
        }

        explosionCollider.gameObject.SetActive(true);

        explosionCollider.burnTimer = burnTimer;
        explosionCollider.slowMultiplier = slowMultiplier;
        explosionCollider.enabled = true;
        explosionCollider.ClearHitList();
        explosionCollider.damage = explosionDamage;
    }

    public void ExplosionAnimComplete()
    {
        Debug.Log("ExplosionAnim Complete");

        gameObject.SetActive(false);
    }
}
