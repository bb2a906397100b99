/*
 * Fires the assigned Trap when a Player-tagged collider enters this box trigger; with no trap
 * assigned, nothing happens. The collider reference is fetched at Start.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TrapTrigger : MonoBehaviour
{
    public BoxCollider col;
    public Trap trapScript;

    void Start()
    {
        col = GetComponent<BoxCollider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            TriggerTrapScript();
        }
    }

    void TriggerTrapScript()
    {
        if (trapScript != null)
            trapScript.TriggerTrap();
    }
}
