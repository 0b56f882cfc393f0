/*
 * Emits particles under the player while they are on the floor. Each frame it turns emission on
 * only when the movement component reports being on the floor. It also sets the distance-based
 * emission rate to zero when the player has barely moved since the previous frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CreateParticleIfPlayerIsOnFloor : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem linkedParticleSystem;
    [SerializeField]
    private PlayerMovement playerMovement;
    [SerializeField]
    private Transform playerTransform;

    private ParticleSystem.EmissionModule emissionModule;
    private Vector3 lastPosition;

    private void Start()
    {
        emissionModule = linkedParticleSystem.emission;

        lastPosition = playerTransform.position;
    }

    // Update is called once per frame
    private void Update()
    {
        if (playerMovement != null)
        {
            emissionModule.enabled = playerMovement.OnFloor;

            // Squared distance avoids a square root; a threshold of 0.001 matches about 0.032
            // units of travel since the last frame.
            if ((playerTransform.position - lastPosition).sqrMagnitude < 0.001f)
            {
                emissionModule.rateOverDistance = 0.0f;
            }
            else
            {
                emissionModule.rateOverDistance = 0.4f;
            }

            // Stored after the check so the next frame measures movement from this frame's
            // position.
            lastPosition = playerTransform.position;
        }
    }
}
