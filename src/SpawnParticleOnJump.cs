/*
 * When the owner jumps, its position goes to the server, which relays it to all clients. Each
 * client then instantiates the particle prefab locally at that point.
 */
using Unity.Netcode;
using UnityEngine;

public class SpawnParticleOnJump : NetworkBehaviour
{
    [SerializeField] GameObject particle;
    [SerializeField] PlayerMovement playerMovement;



    public override void OnNetworkSpawn()
    {
        if (IsOwner)
        {
            // Only the owner listens, so each jump is sent once.
            playerMovement.OnJump += HandleJump;
        }
    }

    public override void OnNetworkDespawn()
    {
        if (IsOwner)
        {
            playerMovement.OnJump -= HandleJump;
        }
    }

    private void HandleJump()
        {
            SpawnParticleServerRpc(transform.position);
        }

    [ServerRpc]
     private void SpawnParticleServerRpc(Vector3 position)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) { return; }
        SpawnParticleClientRpc(position);
    }

    [ClientRpc]
    private void SpawnParticleClientRpc(Vector3 position)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) { return; }
        // Spawns one unit below the reported position. The object is local to each client and not
        // network-spawned.
        Instantiate(particle, position + Vector3.down * 1f, Quaternion.identity);
    }
 
}
