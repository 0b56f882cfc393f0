/*
 * A networked pickup that gives its spell index to whoever collects it. A client sends its
 * collection request through a server RPC, which rejects requests made for another player. The
 * server then marks the pickup collected once, transfers ownership, raises OnCollected and adds
 * the index to the collector's PlayerSpellInventory.
 */
using System;
using Unity.Netcode;
using UnityEngine;

public class CollectableSpell : NetworkBehaviour
{
    public int SpellIndexInLists; // Asignado por el spawner de la GameMode.
    /// <summary>
    /// Blocks a second collection; it is set only on the server path.
    /// </summary>
    public bool alreadyCollected;

    public event Action<CollectableSpell> OnCollected;

    public void SetSpellIndex(int index)
    {
        SpellIndexInLists = index;
    }

    /// <summary>
    /// Returns the collected index only when run on the server. On a client it sends the request
    /// and returns 0 at once, so the caller cannot learn the outcome there.
    /// </summary>
    public int Collect(ulong collectorClientId)
    {
        if (!IsServer)
        {
            CollectServerRpc(collectorClientId);
            return 0;
        }

        return ProcessCollection(collectorClientId);
    }

    [ServerRpc(RequireOwnership = false)]
    private void CollectServerRpc(ulong collectorClientId, ServerRpcParams serverRpcParams = default)
    {
        if (NetworkManager is null || !NetworkManager.IsListening) return;

        ulong senderClientId = serverRpcParams.Receive.SenderClientId;

        // Ownership is not required for this RPC, so the sender id is checked against the claimed
        // collector.
        if (collectorClientId != senderClientId)
        {
            Debug.LogWarning($"El cliente {senderClientId} intentó recoger el hechizo {SpellIndexInLists} para otro jugador.");
            return;
        }

        ProcessCollection(senderClientId);
    }

    private int ProcessCollection(ulong collectorClientId)
    {
        if (alreadyCollected)
        {
            Debug.LogWarning($"El hechizo {SpellIndexInLists} ya fue recogido.");
            return 0;
        }

        alreadyCollected = true;
        NetworkObject.ChangeOwnership(collectorClientId);
        Debug.Log($"Hechizo {SpellIndexInLists} recogido por el cliente {collectorClientId}.");

        // Subscribers run before the inventory update, and the spawner's handler despawns the
        // pickup from here.
        OnCollected?.Invoke(this);

        // Añadir el hechizo al inventario del jugador que lo ha recogido.
        if (NetworkManager.Singleton.ConnectedClients.TryGetValue(collectorClientId, out var client))
        {
            PlayerSpellInventory inventory = client.PlayerObject.GetComponent<PlayerSpellInventory>();

            if (inventory != null)
            {
                inventory.AddSpellToInventory(SpellIndexInLists);
            }
            else
            {
                Debug.LogWarning("El jugador no tiene un componente PlayerSpellInventory.");
            }
        }
        else
        {
            Debug.LogWarning("Jugador no encontrado al intentar recolectar un hechizo.");
        }

        return SpellIndexInLists;
    }
}
