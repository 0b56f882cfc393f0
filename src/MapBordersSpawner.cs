/*
 * On the server only, waits three seconds after every player is reported in the ready zone and
 * then spawns the map borders as a networked object at a fixed world position.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

public class MapBordersSpawner : NetworkBehaviour
{
    [SerializeField] private PlayersInZoneManager zoneManager;
    [SerializeField] private GameObject MapBorders;
    
    private Vector3 gameStartedPosition = new Vector3(100, 145, 260);
    
    public override void OnNetworkSpawn()
    {
        // Clients never subscribe, so only the server instantiates and spawns the borders.
        if(!IsServer) return;
        // Subscribe to the event
        zoneManager.onAllPlayersInReadyZone += HandleAllPlayersInReadyZone;
    }
    
    void HandleAllPlayersInReadyZone()
    {
        // Perform actions when all players are in the zone
        StartCoroutine(HandleAllPlayersInReadyZoneCoroutine());
    }
    
    IEnumerator HandleAllPlayersInReadyZoneCoroutine()
    {
        yield return new WaitForSeconds(3f);
        
        GameObject mapBordersInstance = Instantiate(MapBorders, gameStartedPosition, Quaternion.identity);
        mapBordersInstance.GetComponent<NetworkObject>().Spawn();
        
    }
}
