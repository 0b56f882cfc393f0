using UnityEngine;

/// <summary>
/// Stands in for the remote clients' own processes, which this one-process example does not run:
/// when the server asks the players to move to the start, each remote client's player goes there,
/// as its owner's PlayerMovement would do it.
/// </summary>
public class RemotePeers : MonoBehaviour
{
    private bool wasAsked;

    private void Update()
    {
        bool asked = GameStateManager.Instance.movingPlayersToStartPosition.Value;
        if (asked && !wasAsked)
        {
            foreach (WizardPlayer player in FindObjectsByType<WizardPlayer>(FindObjectsSortMode.None))
            {
                if (!player.IsOwner) player.playerMovement.MovePlayerToStartPosition();
            }
        }
        wasAsked = asked;
    }
}
