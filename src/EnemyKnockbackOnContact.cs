/*
 * Pushes a player whose rigidbody enters this trigger along this object's forward axis, then
 * clears the thief's target so it keeps heading for its last recorded destination.
 */
using UnityEngine;
using UnityEngine.AI;
public class EnemyKnockbackOnContact : MonoBehaviour
{
    [SerializeField] private ThiefAI thiefAI;
    [SerializeField] private int knockbackPower;
    [SerializeField] private float knockbackRecoveryTime;
    private void OnTriggerEnter(Collider col)
    {
        if (col.attachedRigidbody == null) return;
        
        if (col.attachedRigidbody.TryGetComponent(out PlayerMovement player))
        {
            Vector3 knockbackForce = transform.forward;
            player.ApplyImpulse(knockbackForce * knockbackPower, knockbackRecoveryTime);

            thiefAI.Objective = null;
        }
    }

}
