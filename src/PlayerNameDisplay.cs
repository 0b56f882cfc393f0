/*
 * Keeps a text label in step with the player's replicated name: Start writes the current value
 * once, then the handler rewrites the text on every change until the object is destroyed.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class PlayerNameDisplay : MonoBehaviour
{
    [SerializeField] private WizardPlayer player;
    [SerializeField] private TMPro.TMP_Text playerNameText;

    private void Start()
    {
        HandlePlayerNameChanged(string.Empty, player.PlayerName.Value);
        player.PlayerName.OnValueChanged += HandlePlayerNameChanged;
    }

    private void HandlePlayerNameChanged(FixedString32Bytes oldName, FixedString32Bytes newName)
    {
        playerNameText.text = newName.ToString();
    }

    private void OnDestroy()
    {
        player.PlayerName.OnValueChanged -= HandlePlayerNameChanged;
    }
}
