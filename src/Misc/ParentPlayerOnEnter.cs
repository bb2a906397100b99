/*
 * Parents a Player-tagged collider's transform to parentObject while it is inside this trigger, so
 * the player moves with that object.
 */
using UnityEngine;

public class ParentPlayerOnEnter : MonoBehaviour
{
    public GameObject parentObject;
	
    void Update()
    {
    }

   void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            other.transform.parent = parentObject.transform;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            // On exit the player is moved to the scene root rather than back to any earlier
            // parent.
            other.transform.parent = null;
        }
    }
}
