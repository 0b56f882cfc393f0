/*
 * The server instantiates one thief, copies the control point positions into its ThiefAI, spawns
 * it on the network and then teleports it to the spawn point through its NetworkTransform.
 */
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.AI;

public class ThiefSpawner : NetworkBehaviour
{
    [SerializeField] private GameObject ThiefPrefab;
    [SerializeField] private Transform spawnPoint;
    public List<Transform> ControlPoints = new List<Transform>();

    public override void OnNetworkSpawn()
    {
        if(!IsServer) return;
        
        SpawnThief();
    }

    private void SpawnThief()
    {
        GameObject go = Instantiate(ThiefPrefab, spawnPoint.position, Quaternion.identity);

        go.TryGetComponent(out ThiefAI thiefAI);
        
        // Positions are copied as Vector3 values, so moving the control point transforms later
        // does not change the thief's route.
        for (int i = 0; i < ControlPoints.Count; i++)
        {
            thiefAI.ControlPoints.Add(ControlPoints[i].position);
        }
        
        NetworkObject thief = go.GetComponent<NetworkObject>();
        thief.Spawn();

        go.GetComponent<NetworkTransform>().Teleport(spawnPoint.position, Quaternion.identity, go.transform.localScale);

    }
}
