/*
 * Server-side trigger that takes StealAmount coins from a wallet entering it and tells every
 * client to show the theft effect; a wallet too poor to pay takes damage instead.
 */
using Unity.Netcode;
using UnityEngine;
public class StealCoinOnContact : NetworkBehaviour
{
    [SerializeField] private GameObject stolenCoinAnimation;
    public int StealAmount = 0;
    public int DamageIfNotEnoughCoins = 100;

    private void OnTriggerEnter(Collider col)
    {
        if (!IsServer)
        {
            return;
        }

        if (col.attachedRigidbody == null) return;
        
        if (col.attachedRigidbody.TryGetComponent(out CoinWallet player))
        {
            // Example: with 3 coins and StealAmount 5, 3 - 5 = -2, so the player takes
            // DamageIfNotEnoughCoins damage and keeps the coins; with exactly 5 coins the wallet
            // drops to 0.
            if(player.TotalCoins.Value - StealAmount < 0)
            {
                if (col.attachedRigidbody.TryGetComponent(out Health health))
                {
                    health.TakeDamage(DamageIfNotEnoughCoins);
                }
            }
            else
            {
                player.ReduceCoins(StealAmount);
                SpawnParticleClientRpc(transform.position);
            }
        }
    }

    [ClientRpc]
    private void SpawnParticleClientRpc(Vector3 position)
    {
        Instantiate(stolenCoinAnimation, position + Vector3.up * 1f, Quaternion.identity);
    }
}
