/*
 * Makes this object a kinematic sphere trigger that calls CallApproached on its QuestObject
 * whenever a Player-tagged collider enters.
 */
using UnityEngine;

[RequireComponent(typeof(QuestObject))]
[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class ProximityTrigger : MonoBehaviour
{
	private SphereCollider SphereColliderRef;
	private Rigidbody RigidBodyRef;
	private QuestObject QuestObjectRef;
	public float TriggerRadiusOverride = -1f;

	/// <summary>
	/// Each reference is fetched, or added if it is missing. The kinematic rigidbody lets trigger
	/// events fire without physics moving the object.
	/// </summary>
	void Start()
	{
		if (QuestObjectRef == null)
		{
			QuestObjectRef = GetComponent<QuestObject>();
			if (QuestObjectRef == null)
				QuestObjectRef = gameObject.AddComponent<QuestObject>();
		}
		
		if (SphereColliderRef == null)
		{
			SphereColliderRef = GetComponent<SphereCollider>();
			if (SphereColliderRef == null)
				SphereColliderRef = gameObject.AddComponent<SphereCollider>();
		}

		if (RigidBodyRef == null)
		{
			RigidBodyRef = GetComponent<Rigidbody>();
			if (RigidBodyRef == null)
				RigidBodyRef = gameObject.AddComponent<Rigidbody>();
		}
		
		// A value of zero or less, including the default -1, keeps the collider's own radius.
		if (TriggerRadiusOverride > 0)
		{
			SphereColliderRef.radius = TriggerRadiusOverride;
		}
		SphereColliderRef.isTrigger = true;

		RigidBodyRef.isKinematic = true;
		RigidBodyRef.useGravity = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		// This guards against a destroyed collider or object before the tag is read.
		if (other && other.gameObject)
		{
			if (other.gameObject.CompareTag("Player"))
			{
				QuestObjectRef.CallApproached();
			}
		}
	}
}
