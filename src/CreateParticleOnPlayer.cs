/*
 * On Start, attaches a new instance of the particle prefab to each WizardPlayer whose owner client
 * id equals the spell's OwnerPlayer, centres and aligns it on that player, and plays it.
 */
using UnityEngine;

public class CreateParticleOnPlayer : MonoBehaviour
{
    [SerializeField] private Spell spell;
    [SerializeField] private ParticleSystem particlesPrefab;

    private void Start()
    {
        WizardPlayer[] players = FindObjectsByType<WizardPlayer>(FindObjectsSortMode.None);

        foreach (var player in players)
        {
            if (player.OwnerClientId == spell.OwnerPlayer)
            {
                ParticleSystem particles = Instantiate(particlesPrefab);

                particles.transform.SetParent(player.transform);
                particles.transform.localPosition = Vector3.zero;
                particles.transform.localRotation = Quaternion.identity;

                particles.Play();
            }
        }     
    }
}
