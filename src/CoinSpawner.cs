using Unity.Netcode;
using UnityEngine;

/// <summary>
/// On the server, places the coins at free points on the ground inside its ranges and moves each
/// collected coin to a new one.
/// </summary>
public class CoinSpawner : NetworkBehaviour
{
    [SerializeField] private RespawningCoin coinPrefab;
    [SerializeField] private int maxCoins = 10;
    [SerializeField] private int coinValue = 10;
    [SerializeField] private float raycastStartHeight;
    [SerializeField] private Vector2 xSpawnRange;
    [SerializeField] private Vector2 zSpawnRange;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private LayerMask collisionLayer;

    private Collider[] coinBuffer = new Collider[1];

    private float coinRadius;

    public override void OnNetworkSpawn()
    {
        if (!IsServer) return;

        coinRadius = coinPrefab.GetComponent<SphereCollider>().radius;

        for (int i = 0; i < maxCoins; i++)
        {
            SpawnCoin();
        }
    }

    private void SpawnCoin()
    {
        RespawningCoin coinInstance = Instantiate(coinPrefab, GetSpawnPoint(), Quaternion.identity);

        coinInstance.SetValue(coinValue);

        coinInstance.GetComponent<NetworkObject>().Spawn();

        coinInstance.OnCollected += HandleCoinCollected;
    }

    private void HandleCoinCollected(RespawningCoin coin)
    {
        // The move shows the coin again on clients (see RespawningCoin.Update).
        coin.transform.position = GetSpawnPoint();
        coin.Reset();
    }

    /// <summary>
    /// A point on the ground where nothing on collisionLayer lies; after 40 tries, the last point
    /// found on the ground, occupied or not.
    /// </summary>
    private Vector3 GetSpawnPoint()
    {
        Vector3 spawnPoint = Vector3.zero;

        for (int i = 0; i < 40; i++)
        {
            float xPos = Random.Range(xSpawnRange.x, xSpawnRange.y);
            float zPos = Random.Range(zSpawnRange.x, zSpawnRange.y);

            Vector3 raycastPos = new Vector3(xPos, raycastStartHeight, zPos);

            if (Physics.Raycast(raycastPos, Vector3.down, out RaycastHit hit, 200, groundLayer))
            {
                spawnPoint = hit.point + Vector3.up * 1;

                if (Physics.OverlapSphereNonAlloc(spawnPoint, coinRadius, coinBuffer, collisionLayer) == 0)
                {
                    break;
                }
            }
        }

        return spawnPoint;
    }
}
