/*
 * Networked pickup that one collector claims: clients forward the claim to the server, which
 * checks the claimed id against the sender, marks the keys collected, hands ownership to the
 * collector and raises onCollected.
 */
using Unity.Netcode;
using UnityEngine;

public class HouseKeys : NetworkBehaviour
{
    [SerializeField] private MeshRenderer meshRenderer;
    [SerializeField] private Light keyLights;
    
    public bool alreadyCollected;
    
    public event System.Action<HouseKeys> onCollected;
    
    public void Show(bool show)
    {
        meshRenderer.enabled = show;
        keyLights.enabled = show;
    }

    /// <summary>
    /// Returns 1 only when the server itself processes a first collection; clients always get 0
    /// because the server decides the outcome.
    /// </summary>
    public int Collect(ulong collectorClientId)
    {
        if (!IsServer)
        {
            CollectServerRpc(collectorClientId);
            return 0;
        }
        else
        {
            Show(false);
            return ProcessCollection(collectorClientId);
        }
    }
    
    [ServerRpc(RequireOwnership = false)]
    private void CollectServerRpc(ulong collectorClientId, ServerRpcParams serverRpcParams = default)
    {
        // RequireOwnership is off so any client can call, which is why the claimed id must match
        // the actual sender.
        if (collectorClientId != serverRpcParams.Receive.SenderClientId)
        {
            Debug.LogWarning($"Client {serverRpcParams.Receive.SenderClientId} tried to collect the keys for client {collectorClientId}");
            return;
        }

        ProcessCollection(collectorClientId);
    }

    private int ProcessCollection(ulong collectorClientId)
    {
        if (alreadyCollected)
        {
            Debug.LogWarning("Keys were already collected");
            return 0;
        }

        alreadyCollected = true;
        
        // Ownership changes before onCollected fires, so listeners can read the collector from
        // OwnerClientId.
        NetworkObject.ChangeOwnership(collectorClientId);

        onCollected?.Invoke(this);
        return 1;
    }
}
