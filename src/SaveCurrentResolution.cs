/*
 * Keeps the last screen width reported by the HUD's resolution-changed event. It subscribes while
 * network-spawned and unsubscribes on despawn. The value is reached through a static instance that
 * is found on first use.
 */
using Unity.Netcode;
using UnityEngine;

public class SaveCurrentResolution : NetworkBehaviour
{
    public static SaveCurrentResolution Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            // The scene search result is cached once found; if there is none, null is returned and
            // the next access searches again.
            instance = FindFirstObjectByType<SaveCurrentResolution>();

            if (instance == null)
            {
                return null;
            }
            else
            {
                return instance;
            }
        }
    }
    private static SaveCurrentResolution instance;

    [SerializeField]
    private GameHUD gameHUD;

    public int CurrentWidthResolution;

    public override void OnNetworkSpawn()
    {
        gameHUD.ResolutionChangedEvent += OnResolutionChanged;
    }

    public override void OnNetworkDespawn()
    { 
        gameHUD.ResolutionChangedEvent -= OnResolutionChanged;
    }

    private void OnResolutionChanged(int widthResolution)
    {
        CurrentWidthResolution = widthResolution;
    }
}
