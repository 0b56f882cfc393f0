using System;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The player's health, written by the server: it starts full on spawn, stays within 0..MaxHealth,
/// and raises OnDie once when it reaches 0.
/// </summary>
public class Health : NetworkBehaviour
{
    [SerializeField] private PlayerAudio playerAudio;

    [field: SerializeField] public int MaxHealth { get; private set; } = 100;

    public NetworkVariable<int> CurrentHealth = new NetworkVariable<int>();

    public event Action<Health> OnDie;

    private bool isDead;

    public override void OnNetworkSpawn()
    {
        if (!IsServer) { return; }

        CurrentHealth.Value = MaxHealth;
    }

    public void TakeDamage(int damageValue)
    {
        ModifyHealth(-damageValue);
        playerAudio.PlayHitAudioClip();
    }

    public void RestoreHealth(int healValue)
    {
        ModifyHealth(healValue);
    }

    private void ModifyHealth(int value)
    {
        if (isDead) { return; }

        CurrentHealth.Value = Mathf.Clamp(CurrentHealth.Value + value, 0, MaxHealth);

        if (CurrentHealth.Value == 0)
        {
            isDead = true;
            OnDie?.Invoke(this);
        }
    }
}
