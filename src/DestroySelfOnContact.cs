/*
 * Shortens the life of a spell object when its trigger touches something, but ignores players on
 * the spell's own team. A team index of -1 turns that exemption off, so any contact counts.
 */
using UnityEngine;

public class DestroySelfOnContact : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private Lifetime lifetimeScript;

    [SerializeField]
    private Spell spell;

    [Header("Settings")]
    [SerializeField]
    private int lifetimeOnContact;

    private void OnTriggerEnter(Collider col)
    {
        if (spell.TeamIndex != -1)
        {
            // Colliders without an attached rigidbody can't be matched to a player, so they always
            // shorten the lifetime.
            if (col.attachedRigidbody != null)
            {
                if (col.attachedRigidbody.TryGetComponent(out WizardPlayer player))
                {
                    if (player.TeamIndex.Value == spell.TeamIndex)
                    {
                        return;
                    }
                }
            }
        }

        // A Lifetime component has its timer restarted at lifetimeOnContact seconds, replacing its
        // pending destroy; otherwise Unity's delayed Destroy uses the same delay.
        if (lifetimeScript != null)
        {
            lifetimeScript.SetLifetime(lifetimeOnContact);
        }
        else
        {
            Destroy(gameObject, lifetimeOnContact);
        }
    }
}
