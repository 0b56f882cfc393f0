/*
 * An asset that holds spell sprites looked up by index; an index outside the array throws.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSpellImageList", menuName = "Spell Image List")]
public class SpellImageList : ScriptableObject
{
    [SerializeField]
    private Sprite[] spellImages;

    public Sprite GetSpellImage(int spellIndex)
    {
        return spellImages[spellIndex];
    }
}
