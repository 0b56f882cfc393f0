/*
 * Fires a copy of the spell prefab from this object's position and rotation on Start, then again
 * every shootingInterval seconds. When the copy has a Rigidbody, its velocity is set along this
 * object's forward axis.
 */
using UnityEngine;

public class CastSpellInDirectionAtIntervals : MonoBehaviour
{
    [SerializeField] private GameObject spell;
    public float spellSpeed = 10f;
    public float shootingInterval = 10f;
    private float shootTimer;

    void Start()
    {
        FireSpell();
        shootTimer = shootingInterval;
    }

    void Update()
    {
        shootTimer -= Time.deltaTime;

        if (shootTimer <= 0)
        {
            FireSpell();
            // Resetting to the full interval discards any overshoot past zero.
            shootTimer = shootingInterval;
        }
    }

    private void FireSpell()
    {
        GameObject clonedSpell = Instantiate(spell, transform.position, transform.rotation);

        Rigidbody rb = clonedSpell.GetComponent<Rigidbody>();

        if (rb != null)
        {
            rb.velocity = transform.forward * spellSpeed;
        }
    }
}
