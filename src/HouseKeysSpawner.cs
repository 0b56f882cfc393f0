/*
 * The server spawns one set of keys at the spawn point and listens for their collection; the
 * collector, read from the keys' owner, becomes the winner and the game moves to ShowingWinner
 * before the keys are destroyed.
 */
using Unity.Netcode;
using UnityEngine;

public class HouseKeysSpawner : NetworkBehaviour
{
    [SerializeField] private HouseKeys houseKeys;
    [SerializeField] private Transform keysSpawnpoint;
    
    public override void OnNetworkSpawn()
    {
        if(!IsServer) return;

        HouseKeys keys = Instantiate(houseKeys, keysSpawnpoint.position, Quaternion.identity);
        keys.GetComponent<NetworkObject>().Spawn();
        keys.onCollected += HandleKeysCollected;
        
    }
    
    private void HandleKeysCollected(HouseKeys keys)
    {
        // Spawned keys reaching here had their ownership set to the collector in
        // HouseKeys.ProcessCollection, so OwnerClientId names that collector.
        if (keys.NetworkObject != null && keys.NetworkObject.IsSpawned)
        {
            // If a player key was collected
            if (NetworkManager.Singleton.ConnectedClients.TryGetValue(keys.OwnerClientId, out var networkClient))
            {
                Debug.Log($"Keys collected by client {keys.OwnerClientId}");
                GameStateManager.Instance.SetWinner(keys.OwnerClientId);
                // SetWinner comes first so winnerId is in place when the state change brings up
                // the winner display.
                GameStateManager.Instance.SetGameState(GameState.ShowingWinner);
            }
            else
            {
                Debug.LogError("Player not found when trying to collect the keys");
            }
            
            Destroy(keys.gameObject);
        }
        else
        {
            // The keys were not destroyed already:
            // No player has collected the keys, and the timer has finished.
            Destroy(keys.gameObject);
        }
    }
}
