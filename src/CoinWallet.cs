/*
 * Gathers coins the player touches. Each peer runs Collect locally, and only the owner hears the
 * pickup sound. Only the server adds the returned value to the networked total. ReduceCoins lets
 * other code subtract spending from that same total.
 */
using Unity.Netcode;
using UnityEngine;

public class CoinWallet : NetworkBehaviour
{
    [SerializeField] private Health health;
    [SerializeField] private PlayerAudio playerAudio;

    public NetworkVariable<int> TotalCoins = new NetworkVariable<int>();

    internal void ReduceCoins(int spendValue)
    {
        TotalCoins.Value -= spendValue;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (!col.TryGetComponent(out Coin coin))
            return;

        if (coin.alreadyCollected) return;

        int coinValue = coin.Collect();

        if (IsOwner)
        {
            playerAudio.PlayCollectedCoinClip();
        }

        if (!IsServer)
        {
            return;
        }

        TotalCoins.Value += coinValue;

    }

}
