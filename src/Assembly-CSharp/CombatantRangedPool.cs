using UnityEngine;

/// <summary>
/// Holds one arrow and one magic missile that are reused for every shot rather than spawned. Both
/// stay hidden until a shot is fired.
/// </summary>
public class CombatantRangedPool : MonoBehaviour
{
    // controller
    public EnemyController myController;

    // projectiles
    public Arrow arrow;
    public MagicMissile missile;

    // positions and locations
    public Transform defaultPosition;
    public GameObject target;

    [Header("Aim adjustment")]
    public float closeRange = 8; // range away from target to start aiming up
    public float aimUpMultiplier = 1.5f; // how much should aiming up be exaggerrated
    public float maximumAngle = 3f; // remove if enemies shoot straight forward half the time. 8/3 works generally

    private void Start()
    {
        // Hides both projectiles at start. ShootArrow and ShootMissile show them again when they
        // fire.
        SetAllArrowsActive(false);

        // The controller must be resolved first because both projectile colliders are given it
        // below.
        if (myController == null) { myController = GetComponentInParent<EnemyController>(); }

        if (arrow != null)
        {
            arrow.arrowCollider.myController = myController;
            arrow.arrowCollider.weaponOwner = WeaponColliderBase.WeaponOwner.Enemy;
        }

        if (missile != null)
        {
            missile.missileCollider.myController = myController;
            missile.missileCollider.weaponOwner = WeaponColliderBase.WeaponOwner.Enemy;
        }
    }

    public void SetAllArrowsActive(bool isActive)
    {
        // sets missile ready to shoot or being reloaded
        if (missile != null)
        {
            missile.gameObject.SetActive(isActive);
        }

        if (arrow != null)
        {
            arrow.gameObject.SetActive(isActive);
        }
    }

    public void ShootArrow(GameObject newTarget, ItemRarity rarity, int damage)
    {
        target = newTarget;
        if (target == null) { return; }
        if (target.activeInHierarchy == false) { return; }

        // sets arrow ready to shoot
        arrow.gameObject.SetActive(true);
        // Physics is turned off before the arrow is moved and aimed, so it starts from
        // defaultPosition with the new facing when LooseArrow runs.
        arrow.EnablePhysics(false);
        arrow.gameObject.transform.position = defaultPosition.position;

        // aim angle adjustment stuff
        Vector3 TargetPosition = target.transform.position;
        float AngleBump = 0;
        float distance = Vector3.Distance(transform.position, target.transform.position); // get range to target

        if (distance > closeRange) // the further than close range, the higher the bump
        {
            // Example: distance 20, closeRange 8, aimUpMultiplier 1.5 gives (2.0 - 0.8) * 1.5 =
            // 1.8. At distance 30 the result is 3.3, which is clamped to maximumAngle 3.
            float back = distance / 10;
            float forward = closeRange / 10;
            AngleBump = Mathf.Clamp((back - forward) * aimUpMultiplier, 0, maximumAngle);
        }

        // AngleBump is added to the target's world height, so it is in world units, not degrees.
        TargetPosition.y += AngleBump; // bump the altitude of the target then aim at it.

        if (target != null)
        {
            arrow.gameObject.transform.LookAt(TargetPosition);
        }
        arrow.LooseArrow(rarity, damage);
    }

    public void ShootMissile(GameObject newTarget, int missileDamage, int explosionDamage, int burnTimer, int poisonTimer)
    {
        target = newTarget;
      
        // sets missile ready to shoot
        missile.gameObject.SetActive(true);
        missile.StartRespawn();
        missile.gameObject.transform.position = defaultPosition.position;
        missile.gameObject.transform.rotation = Quaternion.LookRotation(target.transform.localScale);

        // launch missile
        missile.ShootMissile(missileDamage, explosionDamage, burnTimer, poisonTimer, target);
    }



}
