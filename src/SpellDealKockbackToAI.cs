/*
 * On trigger contact with a ThiefAI's Rigidbody, pushes it along this object's forward direction
 * with a configured strength and recovery time.
 */
using Unity.Netcode;
using UnityEngine;

public class SpellDealKockbackToAI : MonoBehaviour
{
    [SerializeField]
    private int knockbackPower;

    [SerializeField]
    private float knockbackRecoveryTime;

    private void OnTriggerEnter(Collider col)
    {
        if (col.attachedRigidbody == null) return;

        if (col.attachedRigidbody.TryGetComponent(out ThiefAI ai))
        {
            Vector3 direction = transform.forward;
            ai.ApplyImpulse(direction * knockbackPower, knockbackRecoveryTime);
        }
    }
}
