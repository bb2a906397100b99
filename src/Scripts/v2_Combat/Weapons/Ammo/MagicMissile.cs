/*
 * Moves a magic missile from launch to explosion. ShootMissile detaches it, shows the missile
 * graphics, makes the rigidbody dynamic and loads damage and debuff timers into its ArrowCollider.
 * Update then drives it forward at a constant speed, steering toward a homing target if one is
 * set. When the ArrowCollider reports a hit through MissileImpact, the missile stops, hides its
 * graphics and arms a separate explosion WeaponCollider. isStopped is the shared flag that halts
 * movement.
 */
using UnityEngine;

public class MagicMissile : MonoBehaviour
{
    [Header("Scripts")]
    public ArrowCollider missileCollider;
    public WeaponCollider explosionCollider;
    public Rigidbody thisRigidBody;

    [Header("Stats")]
    public float missileSpeed = 15f;
    public AudioSource missileSFX;
    public AudioClip exposionSFX;
    public float finalSpeed;
    public float selfDestructTime = 2f;
    public bool isStopped;
    public int missileDamage;
    public int explosionDamage;
    public GameObject homingTarget;

    [Header("deBuffs")]
    public int burnTimer;
    public int poisonTimer;

    [Header("Graphics")]
    public GameObject missileGfx;
    public GameObject explosionGfx;
    public Animator explosionAnim;

    // Start is called before the first frame update
    void Start()
    {
        if(thisRigidBody == null)
        {
            thisRigidBody = gameObject.GetComponent<Rigidbody>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(!isStopped)
        {
            ConstantMove();
        }
    }

    private void ConstantMove()
    {
        // Velocity is rebuilt from the current facing every frame, so the LookAt below turns the
        // missile's path on the next frame.
        thisRigidBody.velocity = transform.forward * missileSpeed;

        // A deactivated target stops the steering, and the missile keeps flying straight.
        if(homingTarget != null && homingTarget.activeInHierarchy)
        {
            transform.LookAt(homingTarget.transform.position);
        }
    }

    public void StartRespawn()
    {
        // Freezes the body before it is moved, so no old velocity carries into the next launch.
        isStopped = true;

        thisRigidBody.isKinematic = true;
        thisRigidBody.detectCollisions = true;
        thisRigidBody.velocity = Vector3.zero;
    }

    public void ShootMissile(int missileDmg, int explosionDmg, int m_burnTimer, int m_poisonTimer, GameObject target)
    {
        missileDamage = missileDmg;
        explosionDamage = explosionDmg;

        gameObject.transform.parent = null;

        explosionGfx.SetActive(false);

        missileGfx.SetActive(true);

        thisRigidBody.isKinematic = false;

        isStopped = false;

        missileCollider.burnTimer = m_burnTimer;
        missileCollider.poisonTimer = m_poisonTimer;
        missileCollider.enabled = true;
        // Cleared on each launch so objects hit in a previous flight can be hit again.
        missileCollider.ClearHitList();
        missileCollider.damage = missileDamage;

        // A null target turns off homing; MissilePool always passes null.
        homingTarget = target;
    }

    public void MissileImpact(GameObject objectHit)
    {
        Debug.Log("MAGIC_MISSILE: Collider Hit." + objectHit.name + " layer: " + objectHit.layer.ToString());

        DisableMissile();
        TriggerExplosion();
    }

    // sets missile gfx off etc
    private void DisableMissile()
    {
        Debug.Log("MAGIC_MISSILE: Disabling GFX");

        missileGfx.SetActive(false);

        isStopped = true;

        thisRigidBody.isKinematic = true;
        thisRigidBody.velocity = Vector3.zero;
    }

    private void TriggerExplosion()
    {
        Debug.Log("MAGIC_MISSILE: Trigger Explosion");

        explosionGfx.SetActive(true);
        explosionAnim.Play("spell_explosions");

        // The sound is skipped when no clip is assigned, but missileSFX must exist whenever one
        // is.
        if(exposionSFX != null)
        {
            missileSFX.PlayOneShot(exposionSFX);
        }

        explosionCollider.gameObject.SetActive(true);
        explosionCollider.enabled = true;
        explosionCollider.ClearHitList();
        // Only damage is set here; burn, poison and slow on the explosion collider keep their
        // previous values.
        explosionCollider.damage = explosionDamage;
    }

    public void ExplosionAnimComplete()
    {
        Debug.Log("ExplosionAnimComplete");

        gameObject.SetActive(false);
    }
}
