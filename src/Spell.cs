/*
 * Initialize sets each spell's state once: it records the team and owner, and gives forward-moving
 * spells a velocity along their facing.
 */
using UnityEngine;

public class Spell : MonoBehaviour
{
    [SerializeField]
    private Rigidbody rb;

    public int TeamIndex { get; private set; }
    public ulong OwnerPlayer { get; private set; }
    public Sprite SpellImage;
    public int SpellIndexInLists;

    public int Speed;

    public SpellMovement spellMovement;

    public void Initialize(int teamIndex, ulong player)
    {
        TeamIndex = teamIndex;
        OwnerPlayer = player;

        switch(spellMovement)
        {
            case SpellMovement.forward:
                // Forward is a unit vector, so a Speed of 5 gives 5 units per second.
                rb.velocity = rb.transform.forward * Speed;
                break;
            case SpellMovement.none:
                break;
        }
    }
}
