/*
 * A single slot in the spell bar, holding the key-number text, the spell icon and a selection
 * marker that ShowIndicator toggles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;

public class SpellItemDisplay : MonoBehaviour
{
    public TMP_Text keyBindText;
    public UnityEngine.UI.Image spellImage;
    public GameObject SpellSelectedIndicator;

    public void ShowIndicator(bool shouldShow)
    {
        SpellSelectedIndicator.SetActive(shouldShow);
    }
}
