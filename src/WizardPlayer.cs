/*
 * Networked player root. On spawn, the server looks up the owner's user data, copies the name and
 * team into network variables and raises the static OnPlayerSpawned. Every instance then follows
 * game state changes: the server restores health, and the owner hides its canvas.
 * OnPlayerDespawned is raised on the server when the player despawns.
 */
using UnityEngine;
using UnityEngine.InputSystem.XInput;
using Unity.Netcode;
using Unity.Collections;
using System;

public class WizardPlayer : NetworkBehaviour
{
    [Header("References")]
    [SerializeField] private Canvas playerCanvas;

    [field: SerializeField] public Health Health { get; private set; }
    [field : SerializeField] public CoinWallet Wallet { get; private set; }
    [field : SerializeField] public PlayerMovement playerMovement {get; private set; }

    [Header("Data")]
    public NetworkVariable<FixedString32Bytes> PlayerName = new(new FixedString32Bytes());
    public NetworkVariable<int> TeamIndex = new();

    public static event Action<WizardPlayer> OnPlayerSpawned;
    public static event Action<WizardPlayer> OnPlayerDespawned;

    public override void OnNetworkSpawn()
    {
        if (IsServer)
        {
            UserData userData = null;

            // A host and a dedicated server keep their user data in different singletons.
            if (IsHost)
            {
                userData = HostSingleton.Instance.GameManager.NetworkServer.GetUserDataByClientId(OwnerClientId);
            }

            else
            {
                userData = ServerSingleton.Instance.GameManager.NetworkServer.GetUserDataByClientId(OwnerClientId);
            }

            PlayerName.Value = userData.userName;
            TeamIndex.Value = userData.teamIndex;


            OnPlayerSpawned?.Invoke(this);
        }
        
        // Subscribed on every peer and removed in OnNetworkDespawn, so no handler stays attached
        // to a despawned player.
        GameStateManager.Instance.gameState.OnValueChanged += HandleGameStateChange;
    }

    private void HandleGameStateChange(GameState previousValue, GameState newValue)
    {
        switch (newValue)
        {
            case GameState.GameStarting:

                if (IsServer)
                {
                    // Only the server changes health, refilling it to maximum when a game starts.
                    Health.RestoreHealth(Health.MaxHealth);
                }

                break;

             case GameState.ShowingWinner:

                if (IsOwner && playerCanvas != null)
                {
                    playerCanvas.enabled = false;
                }
                break;

            case GameState.GameEnded:

                if (IsOwner && playerCanvas != null)
                {
                    playerCanvas.enabled = false;
                }

                break;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // Only the owning client reports key pickups, passing its own id.
        if (IsOwner && col.TryGetComponent(out HouseKeys keys))
        {
            keys.Collect(OwnerClientId);
        }
    }

    public override void OnNetworkDespawn()
    {
        GameStateManager.Instance.gameState.OnValueChanged -= HandleGameStateChange;

        if (IsServer)
        {
            OnPlayerDespawned?.Invoke(this);
        }
    }
}
