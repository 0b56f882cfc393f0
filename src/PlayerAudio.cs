/*
 * Plays the player's one-shot sound effects through the shared SoundFXManager at the player's
 * transform and full volume. On the owner it subscribes to PlayerAiming's three reload events, so
 * the reload down, up and cancel clips play on the machine doing the gesture. The other Play
 * methods are public entry points, such as PlayJumpAudioClip, which PlayerMovement calls after
 * each jump.
 */
using UnityEngine;
using Unity.Netcode;

public class PlayerAudio : NetworkBehaviour
{
    [SerializeField] private PlayerAiming playerAiming;

    [Header("Reload Audio")]
    public AudioClip ReloadDownAudio;
    public AudioClip ReloadUpAudio;
    public AudioClip ReloadUpFasterAudio;
    public AudioClip ReloadCancelledAudio;


    [SerializeField] private AudioClip[] hitAudioClips;
    [SerializeField] private AudioClip collectedSpellClip;
    [SerializeField] private AudioClip jumpAudioClip;
    [SerializeField] private AudioClip coinCollectedClip;

    public override void OnNetworkSpawn()
    {
        if(!IsOwner) { return; }
        
        // Subscribed only on the owner, matching PlayerAiming, which runs its reload logic only on
        // the owner.
        playerAiming.ReloadDownAudioEvent += HandleReloadDownAudioEvent;
        playerAiming.ReloadUpAudioEvent += HandleReloadUpAudioEvent;
        playerAiming.ReloadCancelledAudioEvent += HandleReloadCancelledAudioEvent;
    }
    public override void OnNetworkDespawn()
    {
        // Mirrors the owner-only subscription so the same handlers are removed.
        if(!IsOwner) { return; }

        playerAiming.ReloadDownAudioEvent -= HandleReloadDownAudioEvent;
        playerAiming.ReloadUpAudioEvent -= HandleReloadUpAudioEvent;
        playerAiming.ReloadCancelledAudioEvent -= HandleReloadCancelledAudioEvent;
    }
    public void PlayHitAudioClip()
    {
        // The whole hitAudioClips array is handed to the manager rather than a single clip.
        SoundFXManager.instance.PlayRandomSoundFXClip(hitAudioClips, transform, 1.0f);
    }
    public void PlayAddedToInventoryAudioClip()
    {
        SoundFXManager.instance.PlaySoundFXClip(collectedSpellClip, transform, 1.0f);
    }
    public void PlayJumpAudioClip()
    {
        SoundFXManager.instance.PlaySoundFXClip(jumpAudioClip, transform, 1.0f);
    }
    public void PlayCollectedCoinClip()
    {
        SoundFXManager.instance.PlaySoundFXClip(coinCollectedClip, transform, 1.0f);
    }

    private void HandleReloadDownAudioEvent()
    {
        SoundFXManager.instance.PlaySoundFXClip(ReloadDownAudio, transform, 1f);
    }
    private void HandleReloadUpAudioEvent(float reloadUpTime)
    {
        // reloadUpTime is the seconds the upward stroke took; 0.35 s or less plays the faster reload clip.
        if(reloadUpTime <= 0.35f)
        {
            SoundFXManager.instance.PlaySoundFXClip(ReloadUpFasterAudio, transform, 1f);
        }
        else
        {
            SoundFXManager.instance.PlaySoundFXClip(ReloadUpAudio, transform, 1f);
        }
    }

    private void HandleReloadCancelledAudioEvent()
    {
        SoundFXManager.instance.PlaySoundFXClip(ReloadCancelledAudio, transform, 1f);
    }

}
