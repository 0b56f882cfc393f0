/*
 * Shows the player's canvas only to its owner and the start button only to the host. StartGame
 * acts only on the server: it hides the button, switches the game state to GameStarting and sets
 * the flag that makes PlayerMovement move players to the start position.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCanvas : NetworkBehaviour
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private Button startGameButton;

    public override void OnNetworkSpawn()
    {
        if (!IsOwner)
        {
            canvas.enabled = false;
        }

        if (!IsHost)
        {
            startGameButton.gameObject.SetActive(false);
        }
    }

    public void StartGame()
    {
        if (IsServer)
        {
            if (GameStateManager.Instance == null)
            {
                Debug.LogError("GameStateManager instance is null");
                return;
            }

            startGameButton.gameObject.SetActive(false);

            GameStateManager.Instance.SetGameState(GameState.GameStarting);
            GameStateManager.Instance.movingPlayersToStartPosition.Value = true;
        }
    }
}
