/*
 * On the server, tracks the distinct players whose rigidbodies enter this trigger. It writes to
 * the shared game state whether their count equals the number of connected clients.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class PlayersInZoneManager : NetworkBehaviour
{
    [SerializeField] private BoxCollider boxCollider;

    public event Action onAllPlayersInReadyZone;

    List<WizardPlayer> playerList = new();

    private void OnTriggerEnter(Collider col)
    {
        if (!IsServer) return;
        if (col.attachedRigidbody == null) return;

        if (col.attachedRigidbody.TryGetComponent(out WizardPlayer player))
        {
            if (!playerList.Contains(player)) playerList.Add(player);
            CheckAllPlayersReady();
        }
    }

    private void CheckAllPlayersReady()
    {
        // Runs on every entry, even a repeat one, so the event can fire more than once after
        // everyone has been counted.
        if (playerList.Count == NetworkManager.Singleton.ConnectedClients.Count)
        {
            GameStateManager.Instance.AllPlayersInReadyZoneTriggered.Value = true;
            onAllPlayersInReadyZone?.Invoke();
        }
        else
        {
            GameStateManager.Instance.AllPlayersInReadyZoneTriggered.Value = false;
        }
    }
}
