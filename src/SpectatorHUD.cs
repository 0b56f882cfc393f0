/*
 * Runs the spectator screen purely through Cinemachine priorities, since the live virtual camera
 * with the highest priority is shown. StartSpectating gathers every virtual camera in the scene
 * and raises one to 15. The next and last buttons cycle that raised camera through the list,
 * dropping the previous one back to 10. SpectateWinner finds the camera following the winning
 * player, raises it to 20, hides the buttons and shows a win or loss message.
 */
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class SpectatorHUD : MonoBehaviour
{
    [SerializeField] private Button LastPlayerButton;
    [SerializeField] private Button NextPlayerButton;
    [SerializeField] private Button LeaveGameButton;

    public TMP_Text primaryText;
    public TMP_Text secondaryText;

    private List<CinemachineVirtualCamera> cinemachineVirtualCameras = new List<CinemachineVirtualCamera>();
    private CinemachineVirtualCamera spectatingCamera;
    /// <summary>
    /// Index into cinemachineVirtualCameras of the raised camera; the modulo in the cycling methods
    /// keeps it in range.
    /// </summary>
    private int currentCameraIndex = 0;

    public void StartSpectating()
    {
        ChangeTexts("Spectator Mode", 
                    "You can continue spectating or leave the game");
        FindCameras();
        // With no cameras found nothing is raised, and both cycling methods return early.
        if (cinemachineVirtualCameras.Count > 0)
        {
            spectatingCamera = cinemachineVirtualCameras[currentCameraIndex];
            spectatingCamera.Priority = 15;
        }

    }

    public void ChangeTexts(string primaryText, string secondaryText)
    {
        this.primaryText.text = primaryText;
        this.secondaryText.text = secondaryText;
    }

    private void FindCameras()
    {
        // FindObjectsSortMode.None gives no guaranteed order, so the cycling order is whatever
        // Unity returns; the results are appended to the existing list.
        CinemachineVirtualCamera[] vcam = FindObjectsByType<CinemachineVirtualCamera>(FindObjectsSortMode.None);
        foreach(CinemachineVirtualCamera camera in vcam)
        {
            cinemachineVirtualCameras.Add(camera);
        }

    }

    public void SpectateNext()
    {
        if(cinemachineVirtualCameras.Count == 0) return;
        spectatingCamera.Priority = 10;
        // Wraps forward: with 3 cameras, index 2 moves to 0.
        currentCameraIndex = (currentCameraIndex + 1) % cinemachineVirtualCameras.Count;
        spectatingCamera = cinemachineVirtualCameras[currentCameraIndex];
        spectatingCamera.Priority = 15;
    }

    public void SpectateLast()
    {
        if(cinemachineVirtualCameras.Count == 0) return;
        spectatingCamera.Priority = 10;
        // With 3 cameras, index 0 gives (0 - 1 + 3) % 3 = 2.
        currentCameraIndex = (currentCameraIndex - 1 + cinemachineVirtualCameras.Count) % cinemachineVirtualCameras.Count; // prevent negative numbers when subtracting
        spectatingCamera = cinemachineVirtualCameras[currentCameraIndex];
        spectatingCamera.Priority = 15;
    }

    internal void SpectateWinner(ulong winnerId)
    {
        // Fills the list when StartSpectating has not already done so.
        if (cinemachineVirtualCameras.Count == 0) 
        {
            FindCameras();
        }
        foreach (CinemachineVirtualCamera camera in cinemachineVirtualCameras)
        {
            // A camera whose Follow target is unset or destroyed throws when it is read; the
            // exception is logged and the loop moves on to the next camera.
            try
            {
                if (camera.Follow.gameObject != null)
                {
                    camera.Follow.gameObject.TryGetComponent(out WizardPlayer player);

                    if (player != null)
                    {
                        // The winner is matched by owning client id; the local client gets the win
                        // text only when its own id is the winner's.
                        if (player.OwnerClientId == winnerId)
                        {
                            HideSpectatorButtons();
                            if (NetworkManager.Singleton.LocalClientId == winnerId)
                            {
                                ChangeTexts("You won the inheritance!", 
                                            "Grandma would be happy");
                                Debug.Log("You won!");
                            }
                            else
                            {
                                ChangeTexts($"{player.PlayerName.Value} won the inheritance!", 
                                            "Grandma would be disappointed");
                                Debug.Log($"Player {player.PlayerName.Value} (playerID: {winnerId}) won the inheritance!");
                            }

                            if(spectatingCamera != null)
                            {
                                spectatingCamera.Priority = 10;
                            }
                            spectatingCamera = camera;
                            // Priority 20 outranks the 15 used while spectating, so the winner's
                            // camera is shown even if another camera stays raised.
                            spectatingCamera.Priority = 20;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex);
            }
        }
    }

    public void HideSpectatorButtons()
    {
        LastPlayerButton.gameObject.SetActive(false);
        NextPlayerButton.gameObject.SetActive(false);
        LeaveGameButton.gameObject.SetActive(false);
    }
}
