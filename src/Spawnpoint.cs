/*
 * Enabled instances register themselves in a static list so any code can pick one of their
 * positions at random; disabling an instance removes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawnpoint : MonoBehaviour
{
    private static List<Spawnpoint> spawnPoints = new();

    private void OnEnable()
    {
        spawnPoints.Add(this);
    }

    private void OnDisable()
    {
        spawnPoints.Remove(this);
    }

    public static Vector3 GetRandomSpawnPos()
    {
        if (spawnPoints.Count == 0)
        {
            Debug.LogWarning("There are no SpawnPoints, defaulting to 0,0,0");
            return Vector3.zero;
        }

        // Integer Random.Range excludes the upper bound, so with three points the drawn index is
        // 0, 1 or 2.
        return spawnPoints[Random.Range(0, spawnPoints.Count)].transform.position;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
