/*
 * Declares a component with no fields or behaviour of its own.
 */
using UnityEngine;
using XNode;

public class SpawnItem : MonoBehaviour
{

}
