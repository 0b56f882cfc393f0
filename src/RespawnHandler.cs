/*
 * Tracks wizards on the server and decides what a death means. Each spawned player gets its own
 * OnDie handler. Before GameStarted, a death destroys the player and respawns one for the same
 * client a frame later, with its coins carried over. From GameStarted on, the player is destroyed
 * and moved to spectating, and the game ends once no tracked player is alive.
 */
using UnityEngine;
using Unity.Netcode;
using System.Collections.Generic;
using System.Collections;

public class RespawnHandler : NetworkBehaviour
{
    [SerializeField] private WizardPlayer playerPrefab;

    /// <summary>
    /// Shrinks on death or despawn; an empty list after a death from GameStarted on ends the game.
    /// </summary>
    private List<WizardPlayer> alivePlayers = new List<WizardPlayer>();
    /// <summary>
    /// Keeps the exact delegate attached to each player's OnDie, because a freshly built lambda
    /// could not be unsubscribed.
    /// </summary>
    private Dictionary<WizardPlayer, System.Action<Health>> dieHandlers = new Dictionary<WizardPlayer, System.Action<Health>>();
    /// <summary>
    /// Fixed respawn spot used while players are being moved to the start or the game is starting.
    /// </summary>
    private Vector3 gameStartedPosition = new Vector3(100, 100, 100);
    public override void OnNetworkSpawn()
    {
        if (!IsServer) return;

        // Wizards already present are registered first, and the events then catch later ones.
        WizardPlayer[] players = FindObjectsByType<WizardPlayer>(FindObjectsSortMode.None);

        foreach (WizardPlayer player in players)
        {
            HandlePlayerSpawned(player);
        }


        WizardPlayer.OnPlayerSpawned += HandlePlayerSpawned;
        WizardPlayer.OnPlayerDespawned += HandlePlayerDespawned;

    }

    public override void OnNetworkDespawn()
    {
        if (!IsServer) return;

        WizardPlayer.OnPlayerSpawned -= HandlePlayerSpawned;
        WizardPlayer.OnPlayerDespawned -= HandlePlayerDespawned;
    }

    private void HandlePlayerSpawned(WizardPlayer player)
    {
        alivePlayers.Add(player);

        // Every call adds a separate handler to OnDie for this player, kept so despawn can remove it.
        dieHandlers[player] = (Health health) => HandlePlayerDie(player);
        player.Health.OnDie += dieHandlers[player];

    }
    private void HandlePlayerDespawned(WizardPlayer player)
    {
        alivePlayers.Remove(player);
        if (dieHandlers.Remove(player, out System.Action<Health> handler)) player.Health.OnDie -= handler;

    }

    private void HandlePlayerDie(WizardPlayer player)
    {
        // The coin total is read before the object is destroyed so the respawn can restore it.
        int kept = player.Wallet.TotalCoins.Value;

        if (alivePlayers.Contains(player))
        {
            alivePlayers.Remove(player);
        }

        switch (GameStateManager.Instance.gameState.Value)
        {
            case GameState.WaitingForPlayers:
                Destroy(player.gameObject);
                if (GameStateManager.Instance.movingPlayersToStartPosition.Value)
                {
                    // While players are being moved to the start, a respawn goes to the fixed spot
                    // rather than a random spawn point.
                    StartCoroutine(RespawnPlayerInPosition(player.OwnerClientId, kept, gameStartedPosition));
                }
                else
                {
                    StartCoroutine(RespawnPlayer(player.OwnerClientId, kept));
                }
                break;

            case GameState.GameStarting:
                Destroy(player.gameObject);
                StartCoroutine(RespawnPlayerInPosition(player.OwnerClientId, kept, gameStartedPosition));
                break;

            case GameState.GameStarted:
                Destroy(player.gameObject);
                CheckHowManyPlayersAreAlive();
                GameStateManager.Instance.StartSpectating(player.OwnerClientId);
                break;

            case GameState.ShowingWinner:
                Destroy(player.gameObject);
                CheckHowManyPlayersAreAlive();
                GameStateManager.Instance.StartSpectating(player.OwnerClientId);
                break;

            case GameState.GameEnded:
                Destroy(player.gameObject);
                CheckHowManyPlayersAreAlive();
                GameStateManager.Instance.StartSpectating(player.OwnerClientId);
                break;
           
        }
    }

    private void CheckHowManyPlayersAreAlive()
    {
        int totalAlive = alivePlayers.Count;

        Debug.Log($"Still {totalAlive} players alive");

        if (totalAlive == 0)
        {
            GameStateManager.Instance.SetGameState(GameState.GameEnded);
        }
        
    }

    private IEnumerator RespawnPlayer(ulong ownerClientId, int keptCoins)
    {
        // Destroy takes effect at the end of the frame, so waiting one frame lets the old player
        // object go before the client gets a new one.
        yield return null;

        WizardPlayer playerInstance = Instantiate(playerPrefab, Spawnpoint.GetRandomSpawnPos(), Quaternion.identity);

        playerInstance.NetworkObject.SpawnAsPlayerObject(ownerClientId);

        // Kept coins are added to whatever total the new wallet starts with.
        playerInstance.Wallet.TotalCoins.Value += keptCoins;
    }

    private IEnumerator RespawnPlayerInPosition(ulong ownerClientId, int keptCoins, Vector3 spawnPoint)
    {
        yield return null;

        WizardPlayer playerInstance = Instantiate(playerPrefab, spawnPoint, Quaternion.identity);

        playerInstance.NetworkObject.SpawnAsPlayerObject(ownerClientId);

        playerInstance.Wallet.TotalCoins.Value += keptCoins;
    }



}
