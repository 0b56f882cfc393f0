/*
 * On the server only, deals a fixed amount of damage to any Health found on the rigidbody of a
 * collider that enters this trigger.
 */
using Unity.Netcode;
using UnityEngine;

public class DealDamageOnContact : NetworkBehaviour
{
    [SerializeField] private int damage = 10;

    private void OnTriggerEnter(Collider col)
    {
        if (!IsServer)
        {
            return;
        }

        if (col.attachedRigidbody == null) return;

        if (col.attachedRigidbody.TryGetComponent(out Health health))
        {
            health.TakeDamage(damage);
        }
    }
}
