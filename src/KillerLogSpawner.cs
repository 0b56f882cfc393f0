/*
 * On the server, spawns a moving log when the game starts and removes it when the game ends. A
 * game-state listener drives everything. GameStarted instantiates the prefab, loads the configured
 * waypoints into its mover and spawns it over the network. ShowingWinner stops its movement, and
 * GameEnded destroys it. A flag blocks a second log while one exists.
 */
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

public class KillerLogSpawner : NetworkBehaviour
{

    [SerializeField] private GameObject LogPrefab;
    [SerializeField] private Transform logSpawnpoint;
    /// <summary>
    /// logInstanced and spawnedLog refer to the same log; the first is used to freeze it and the
    /// second to destroy it.
    /// </summary>
    private GameObject logInstanced;
    private GameObject spawnedLog;
    public List<GameObject> logPositions = new List<GameObject>();
    private bool logAlreadySpawned = false;

    public override void OnNetworkSpawn()
    {
        if (!IsServer)
            return;

        GameStateManager.Instance.gameState.OnValueChanged += HandleGameStateChange;
    }

    private void HandleGameStateChange(GameState previousValue, GameState newValue)
    {
        switch (newValue)
        {
            case GameState.GameStarted:
                if (!logAlreadySpawned)
                {
                    SpawnLog();
                }
                break;
            case GameState.ShowingWinner:
                // Freezes the log in place while the winner is shown; a log that already reached
                // its last position is gone.
                if (logInstanced != null)
                {
                    logInstanced.GetComponent<MoveTowardsPositions>().Speed = 0;
                }
                break;

            case GameState.GameEnded:
                if (logAlreadySpawned)
                {
                    DestroyLog();
                }
                break;

        }
    }

    private void SpawnLog()
    {
        GameObject log = Instantiate(LogPrefab, logSpawnpoint.position, Quaternion.identity);

        // The prefab must carry a MoveTowardsPositions, or the waypoint loop below fails;
        // waypoints are appended in the order of logPositions.
        log.TryGetComponent(out MoveTowardsPositions moveTowards);

        logInstanced = log;

        logAlreadySpawned = true;

        for (int i = 0; i < logPositions.Count; i++)
        {
            moveTowards.positions.Add(logPositions[i]);
        }


        NetworkObject nObj = log.GetComponent<NetworkObject>();

        // Passing false means the log is not destroyed together with the scene.
        nObj.Spawn(false);
        

        spawnedLog = log;

        // Teleporting after the spawn lets NetworkTransform place the log at the spawn point
        // without interpolating it from elsewhere.
        log.GetComponent<NetworkTransform>().Teleport(logSpawnpoint.position, Quaternion.identity, log.transform.localScale);


    }

    private void DestroyLog()
    {
        if (spawnedLog != null)
        {
            // The flags are cleared when the spawned log is destroyed, or below when it already
            // destroyed itself, which lets the next GameStarted spawn a new one.
            if (spawnedLog.GetComponent<NetworkObject>().IsSpawned)
            {
                Destroy(spawnedLog);
                spawnedLog = null;
                logAlreadySpawned = false;
            }
        }
        else
        {
            logAlreadySpawned = false;
        }
    }

    public override void OnNetworkDespawn()
    {
        GameStateManager.Instance.gameState.OnValueChanged -= HandleGameStateChange;
    }



}
