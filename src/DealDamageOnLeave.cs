/*
 * Punishes leaving this trigger. Every peer plays the fall sound when a rigidbody exits. Only the
 * server damages that rigidbody's Health, and it skips the damage once the game is showing the
 * winner or has ended.
 */
using Unity.Netcode;
using UnityEngine;

public class DealDamageOnLeave : NetworkBehaviour
{
    [SerializeField] private int damage = 10;
    [SerializeField] private AudioClip fallAudioClip;

    private void OnTriggerExit(Collider col)
    {
        if (col.attachedRigidbody == null) return;

        SoundFXManager.instance.PlaySoundFXClip(fallAudioClip, gameObject.transform, 1f);

        if (!IsServer)
            return;

        if (GameStateManager.Instance.gameState.Value == GameState.GameEnded ||
            GameStateManager.Instance.gameState.Value == GameState.ShowingWinner)
            return;

        if (col.attachedRigidbody.TryGetComponent(out Health health))
        {
            health.TakeDamage(damage);
        }
    }
}
