/*
 * Pushes a player whose rigidbody enters this trigger along the trigger's forward axis, using the
 * configured power and recovery time, but spares players on the spell's own team.
 */
using UnityEngine;

public class DealKnockbackOnContact : MonoBehaviour
{
    [SerializeField] private Spell spell;
    [SerializeField] private int knockbackPower;
    [SerializeField] private float knockbackRecoveryTime;

    private void OnTriggerEnter(Collider col)
    {
        if (col.attachedRigidbody == null) return;

        // No affecting self
        if (spell.TeamIndex != -1)
        {
            // A team index of -1 hits everyone; any other value leaves wizards of that same team
            // untouched.
            if (col.attachedRigidbody.TryGetComponent(out WizardPlayer player))
            {
                if (player.TeamIndex.Value == spell.TeamIndex)
                {
                    return;
                }
            }
        }

        if (col.attachedRigidbody.TryGetComponent(out PlayerMovement movement))
        {
            Vector3 direction = transform.forward;
            // Give Force to player in the forward direction
            movement.ApplyImpulse(direction * knockbackPower, knockbackRecoveryTime);
        }
    }
}
