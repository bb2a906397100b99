/*
 * Fires an arrow from a bow. While it rests on the bow its physics are off. LooseArrow shows the
 * model for the ammo rarity, sets the launch force, replaces the trail, detaches the arrow,
 * applies an impulse and arms the ArrowCollider with damage and an empty hit list. ArrowHit
 * freezes the arrow in place and plays its impact sound.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class Arrow : MonoBehaviour
{
    public ArrowCollider arrowCollider;
    public Rigidbody thisRigidBody;


    /// <summary>
    /// The launch impulse for the current shot, set by CalculateArrowType.
    /// </summary>
    private float finalForce;
    public float forceThrust = 20f;


    [Header("ArrowGraphics")]
    public GameObject rustyArrow;
    public GameObject steelArrow;
    public GameObject fineArrow;
    public GameObject shroomArrow;
    public GameObject clockworkArrow;
    public GameObject voidArrow;
    public GameObject trailParent;
    public TrailRenderer trailPrefab;

    public AudioSource arrowSFX;

    private void Start()
    {

        if (thisRigidBody == null)
            thisRigidBody = gameObject.GetComponent<Rigidbody>();


    }

    public void EnablePhysics(bool isEnabled)
    {
        if (isEnabled == true)
        {
            
            thisRigidBody.isKinematic = false;
            thisRigidBody.detectCollisions = true;
        }
        else
        {
            // Velocities are zeroed before the body turns kinematic, so it stops dead where it
            // hit.
            thisRigidBody.velocity = Vector3.zero;
            thisRigidBody.angularVelocity = Vector3.zero;
            thisRigidBody.isKinematic = true;
            thisRigidBody.detectCollisions = false;
        }
    }



    private void DestroyAllTrails()
    {


        // Old trails are removed before a new one is added, so each shot has a single trail.
        foreach (TrailRenderer trail in trailParent.GetComponentsInChildren<TrailRenderer>())
        {
            Destroy(trail.gameObject);
        }
    }


    public void LooseArrow(ItemRarity rarity, int damage)
    {
        // Physics must be on before AddForce, because a kinematic body ignores forces.
        EnablePhysics(true);


        CalculateArrowType(rarity);
        DestroyAllTrails();
        Instantiate(trailPrefab, trailParent.transform);
        gameObject.transform.parent = null; //isn't child of bow

        // The impulse acts along the arrow's own forward direction at the moment of release.
        thisRigidBody.AddForce(transform.forward * finalForce, ForceMode.Impulse);

        // The collider is armed after launch, and its hit list is cleared, so this shot's targets
        // can be hit again.
        arrowCollider.enabled = true;
        arrowCollider.ClearHitList();
        arrowCollider.damage = damage;


    }

    public void ArrowHit(GameObject objectHit)
    {

        Debug.Log("ArrowHit: " + objectHit.name);
        // Turning off collisions also stops the arrow from triggering further hits.
        EnablePhysics(false);
        arrowSFX.Play();
    }

    private void CalculateArrowType(ItemRarity rarity)
    {
        // Every model is hidden first, so only the one matching the rarity stays visible.
        rustyArrow.SetActive(false);
        steelArrow.SetActive(false);
        fineArrow.SetActive(false);
        shroomArrow.SetActive(false);
        clockworkArrow.SetActive(false);
        voidArrow.SetActive(false);

        

        finalForce = forceThrust;


        // Example: a forceThrust of 20 gives 22 for Poor, 32 for Fine and 40 for Void. Any other
        // rarity shows no model and keeps 20.
        switch (rarity)
        {
            case ItemRarity.Poor:
                rustyArrow.SetActive(true);
                finalForce = finalForce * 1.1f;
                break;

            case ItemRarity.Common:
                steelArrow.SetActive(true);
                finalForce = finalForce * 1.3f;
                break;

            case ItemRarity.Fine:
                fineArrow.SetActive(true);
                finalForce = finalForce * 1.6f;
                break;

            case ItemRarity.Shroomweave:
                shroomArrow.SetActive(true);
                finalForce = finalForce * 1.8f;
                break;

            case ItemRarity.Clockwork:
                clockworkArrow.SetActive(true);
                finalForce = finalForce * 1.9f;
                break;

            case ItemRarity.Void:
                voidArrow.SetActive(true);
                finalForce = finalForce * 2.0f;
                break;
        }
    }
}
