/*
 * Runs a slideshow of text objects while the game state is WaitingForPlayers. Each text is shown
 * for six seconds over the enabled background. After the last text, the background is hidden for
 * six seconds, and the cycle repeats until the state changes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogDiapositives : MonoBehaviour
{
    [SerializeField] List<TMP_Text> dialogs;
    int currentDialogIndex = 0;
    [SerializeField] Image background;
    /// <summary>
    /// One instance is reused for every wait, so each slide and each pause lasts six seconds.
    /// </summary>
    WaitForSeconds delay = new WaitForSeconds(6f);
    void Start()
    {
        StartCoroutine(DialogueCoroutine());
    }

    private IEnumerator DialogueCoroutine()
    {
        // The state is checked only between full passes, so a round always finishes before the
        // slideshow stops.
        while (GameStateManager.Instance.gameState.Value == GameState.WaitingForPlayers)
        {
            background.enabled = true;
            for (currentDialogIndex = 0; currentDialogIndex < dialogs.Count; currentDialogIndex++)
            {
                ShowCurrentDialog();
                yield return delay;  // Attend que le délai soit écoulé
                HideCurrentDialog();
            }
            background.enabled = false;
            yield return delay;  // Attend que le délai soit écoulé
        }
        background.enabled = false;
    }


    private void ShowCurrentDialog()
    {
        if (dialogs.Count == 0) return;
        dialogs[currentDialogIndex].gameObject.SetActive(true);
    }

    private void HideCurrentDialog()
    {
        if (dialogs.Count == 0) return;
        dialogs[currentDialogIndex].gameObject.SetActive(false);
    }
}
