/*
 * On the server only, waits five seconds and then tries to place maxSpells random pickups, one
 * every 100 ms. Each placement samples up to 40 random columns in the x and z ranges and drops a
 * ray onto the ground layer. The hit point is lifted by one unit and accepted when nothing on the
 * collision layer lies within the clearance radius. Each spawned pickup gets a spell index and is
 * despawned through its OnCollected event.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using System.Threading.Tasks;

public class CollectableSpellSpawner : NetworkBehaviour
{
    [SerializeField] private CollectableSpell[] spellPrefabList;
    [SerializeField] private int maxSpells = 10;
    [SerializeField] private float raycastStartHeight;
    [SerializeField] private Vector2 xSpawnRange;
    [SerializeField] private Vector2 zSpawnRange;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private LayerMask collisionLayer;

    private Collider[] spellBuffer = new Collider[1];
    private HashSet<Vector3> usedSpawnPoints = new HashSet<Vector3>();

    private float collectableSpellRadius;

    public override void OnNetworkSpawn()
    {
        if (!IsServer) return;

        // Clearance is fifteen times the first prefab's sphere radius, so a radius of 0.5 keeps
        // pickups 7.5 units away from anything on the collision layer.
        collectableSpellRadius = spellPrefabList[0].GetComponent<SphereCollider>().radius * 15;

        // Faults in the background spawn loop are logged rather than lost.
        SpawnCollectableSpellsAsync().ContinueWith(task => Debug.LogException(task.Exception), TaskContinuationOptions.OnlyOnFaulted); // Se ejecuta de forma asíncrona en segundo plano.
    }

    private async Task SpawnCollectableSpellsAsync()
    {
        await Task.Delay(5000);

        for (int i = 0; i < maxSpells; i++)
        {
            Vector3 spawnPoint = GetSpawnPoint();

            // A zero vector means no free point was found, and that slot is skipped rather than
            // retried.
            if (spawnPoint != Vector3.zero)
            {
                SpawnCollectableSpell(spawnPoint);
            }

            await Task.Delay(100);
        }
    }

    private void SpawnCollectableSpell(Vector3 spawnPoint)
    {
        int index = Random.Range(0, spellPrefabList.Length);

        CollectableSpell spellInstance = Instantiate(spellPrefabList[index], spawnPoint, Quaternion.identity);

        // This maps prefab i to entry i+1 of the server and client spell lists used by
        // SpellLauncher.
        spellInstance.SetSpellIndex(index + 1); // 0 es el "sin hechizo".

        spellInstance.GetComponent<NetworkObject>().Spawn();

        spellInstance.OnCollected += HandleSpellCollected;
    }


    private void HandleSpellCollected(CollectableSpell spell)
    {
        spell.OnCollected -= HandleSpellCollected;

        if (spell.NetworkObject != null && spell.NetworkObject.IsSpawned)
        {
            spell.NetworkObject.Despawn();
        }
    }

    private Vector3 GetSpawnPoint()
    {
        for (int i = 0; i < 40; i++)
        {
            float xPos = Random.Range(xSpawnRange.x, xSpawnRange.y);
            float zPos = Random.Range(zSpawnRange.x, zSpawnRange.y);

            Vector3 raycastPos = new Vector3(xPos, raycastStartHeight, zPos);

            if (Physics.Raycast(raycastPos, Vector3.down, out RaycastHit hit, 200, groundLayer))
            {
                Vector3 posToSpawn = hit.point + Vector3.up * 1;

                // The one-slot buffer only needs to show whether anything overlaps.
                int hits = Physics.OverlapSphereNonAlloc(posToSpawn, collectableSpellRadius, spellBuffer, collisionLayer);

                if (hits == 0 && !usedSpawnPoints.Contains(posToSpawn))
                {
                    usedSpawnPoints.Add(posToSpawn);
                    return posToSpawn;
                }
            }
        }

        return Vector3.zero;
    }
}
