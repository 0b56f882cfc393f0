/*
 * Launches any player whose rigidbody enters this trigger along the trigger's forward axis,
 * passing the movement code an impulse and a recovery time, and plays the cannon sound at this
 * object.
 */
using UnityEngine;

public class Cannon : MonoBehaviour
{
    [SerializeField] private AudioClip cannonClip;
    [SerializeField] private float recoveryTime;
    [SerializeField] private float cannonPower;

    private void OnTriggerEnter(Collider col)
    {
        if (col.attachedRigidbody == null) return;

        if (col.attachedRigidbody.TryGetComponent(out PlayerMovement player))
        {
            // Give Force to player in the forward direction
            player.ApplyImpulse(transform.forward * cannonPower, recoveryTime);
            SoundFXManager.instance.PlaySoundFXClip(cannonClip, transform, 1f);
        }
    }
}
