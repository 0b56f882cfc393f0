/*
 * On trigger contact, deals a fixed amount of damage to any Rigidbody that carries Health, but
 * skips WizardPlayers on the spell's own team.
 */
using UnityEngine;

public class SpellDealDamageOnContact : MonoBehaviour
{
    [SerializeField]
    private Spell spell;
    
    [SerializeField]
    private int damage = 10;

    private void OnTriggerEnter(Collider col)
    {
        // Colliders with no attached Rigidbody are ignored.
        if (col.attachedRigidbody == null) return;

        // Ignore friendly targets
        if (spell.TeamIndex != -1)
        {
            // Reached only when the spell's TeamIndex is not -1; at -1 any target, including
            // wizards, can be hit.
            if (col.attachedRigidbody.TryGetComponent(out WizardPlayer eventPlayer))
            {
                if (eventPlayer.TeamIndex.Value == spell.TeamIndex)
                {
                    return;
                }
            }
        }
        
        if (col.attachedRigidbody.TryGetComponent(out Health health))
        {
            health.TakeDamage(damage);
        }
    }
}
