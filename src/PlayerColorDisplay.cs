/*
 * Tints the player's meshes and minimap icon with a color from the lookup asset, once at Start for
 * the current team and again whenever the replicated team index changes. A negative team index
 * falls back to a color chosen by the owner's client id.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerColorDisplay : MonoBehaviour
{
    [SerializeField] private PlayerColorLookup teamColorLookup;
    [SerializeField] private WizardPlayer player;
    [SerializeField] private MeshRenderer[] playerMeshRenderers;
    [SerializeField] private SpriteRenderer MinimapPlayerIcon;

    private void Start()
    {
        // The -1 old value is never read by the handler; this call only applies the current team
        // before the change subscription exists.
        HandleTeamChanged(-1, player.TeamIndex.Value);

        player.TeamIndex.OnValueChanged += HandleTeamChanged;
    }

    private void OnDestroy()
    {
        player.TeamIndex.OnValueChanged -= HandleTeamChanged;
    }

    private void HandleTeamChanged(int oldTeamIndex, int newTeamIndex)
    {
        Color teamColor;

        // A client id used as the index must be below the length of the lookup's color array.
        if (player.TeamIndex.Value < 0)
        {
            teamColor = teamColorLookup.GetPlayerColor((int)player.OwnerClientId);
        }
        else
        {
            teamColor = teamColorLookup.GetPlayerColor(newTeamIndex);
        }

        foreach (MeshRenderer renderer in playerMeshRenderers)
        {
            renderer.material.color = teamColor;
        }

        MinimapPlayerIcon.color = teamColor;

        // The owner's own icon gets sorting order 1 so it can draw above icons left at a lower
        // order.
        if (player.IsOwner)
        {
            MinimapPlayerIcon.sortingOrder = 1;
        }
    }
}
