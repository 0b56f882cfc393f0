/*
 * While this object exists, the matching player's movement allows two air jumps; destroying the
 * object sets the limit back to one.
 */
using UnityEngine;

public class ModifyPlayerMovement : MonoBehaviour
{
    [SerializeField] private Spell spell;

    private PlayerMovement playerMovement;

    private void Start()
    {
        WizardPlayer[] players = FindObjectsByType<WizardPlayer>(FindObjectsSortMode.None);

        foreach (var player in players)
        {
            if (player.OwnerClientId == spell.OwnerPlayer)
            {
                // Keeps the last matching player's movement so OnDestroy can undo the change.
                player.TryGetComponent(out playerMovement);
                playerMovement.ModifyMaxJumpsInAir(2);
            }
        }
    }

    private void OnDestroy()
    {
        if (playerMovement != null) playerMovement.ModifyMaxJumpsInAir(1);
    }
}
