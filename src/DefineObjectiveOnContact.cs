/*
 * Points the linked ThiefAI at any wizard whose rigidbody enters this trigger, replacing its
 * earlier objective.
 */
using UnityEngine;

public class DefineObjectiveOnContact : MonoBehaviour
{
    [SerializeField] private ThiefAI thiefAI;

    private void OnTriggerEnter(Collider col)
    {
        if (col.attachedRigidbody == null) return;

        if (col.attachedRigidbody.TryGetComponent(out WizardPlayer player))
        {
            thiefAI.Objective = player.gameObject;
        }
    }
}
