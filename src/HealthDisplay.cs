/*
 * Keeps a client's health bar filled in proportion to current health, listening for changes from
 * spawn until despawn and drawing it once at spawn.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class HealthDisplay : NetworkBehaviour
{
    [SerializeField] private Health health;
    [SerializeField] private Image healthBarImage;

    public override void OnNetworkSpawn()
    {
        if (!IsClient) return;
        health.CurrentHealth.OnValueChanged += HandleHealthChanged;
        HandleHealthChanged(0, health.CurrentHealth.Value);
    }

    public override void OnNetworkDespawn()
    {
        if (!IsClient) return;
        health.CurrentHealth.OnValueChanged -= HandleHealthChanged;
    }

    private void HandleHealthChanged(int oldHealth, int newHealth)
    {
        // The float cast avoids integer division: 30 of 100 gives 0.3, not 0.
        healthBarImage.fillAmount = (float)newHealth / health.MaxHealth;
    }
}
