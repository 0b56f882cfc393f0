/*
 * Runs the race's shared state machine over networked variables that only the server writes, while
 * every instance reacts to their changes. A headless instance (no graphics device) counts down
 * once a client is connected and then moves to GameStarting; instances with graphics only display
 * that countdown. When the ready-zone flag turns true, the server schedules GameStarted five
 * seconds later while each instance runs its own matching on-screen countdown. ShowingWinner plays
 * a sound and points the spectator HUD at winnerId, and the server moves on to GameEnded seven
 * seconds later.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;
using TMPro;

public class GameStateManager : NetworkBehaviour
{
    /// <summary>
    /// Cached by Instance after the first successful scene lookup.
    /// </summary>
    private static GameStateManager instance;

    [SerializeField] private Texture2D wandCursor;
    [SerializeField] private GameObject spectatorHUDGameobject;
    [SerializeField] private TMP_Text statusText;
    [SerializeField] AudioClip gameStartedClip;
    [SerializeField] AudioClip playerWinClip;

    /// <summary>
    /// Seconds left in the local pre-race countdown; set to StartGameCountDown in Start and only
    /// decreased by UpdateCountdownTimer.
    /// </summary>
    private float StartGameCountDownTimer;
    /// <summary>
    /// Keeps HandleGameStarted from acting twice per start; cleared whenever the ready-zone flag
    /// turns true.
    /// </summary>
    private bool gameStartedHandled;
    
    public NetworkVariable<GameState> gameState = new NetworkVariable<GameState>(GameState.WaitingForPlayers, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    /// <summary>
    /// Seconds until GameStarting as counted on the headless instance; a negative value means the
    /// countdown is over and makes clients hide it.
    /// </summary>
    public NetworkVariable<float> DedicatedServerCountdownTimer = new NetworkVariable<float>(0f, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    /// <summary>
    /// Raised when the headless countdown ends and lowered by the server once all players reach the
    /// ready zone.
    /// </summary>
    public NetworkVariable<bool> movingPlayersToStartPosition = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<bool> AllPlayersInReadyZoneTriggered = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<ulong> winnerId = new NetworkVariable<ulong>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    
    private readonly float DedicatedServerCountdown = 25;
    private readonly float StartGameCountDown = 5;
    /// <summary>
    /// Update ticks the headless countdown at most once per this many seconds, subtracting exactly
    /// this amount each tick.
    /// </summary>
    private readonly float DedicatedServerCountdownUpdateInterval = 0.1f;
    private float DedicatedServerCountdownUpdateTimer = 0f;
    
    public static GameStateManager Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            // The first call searches the scene and caches the result; a miss returns null and the
            // search runs again on the next call.
            instance = FindFirstObjectByType<GameStateManager>();

            if (instance == null)
            {
                return null;
            }

            return instance;
        }
    }

    private void Start()
    {
        StartGameCountDownTimer = StartGameCountDown;
        // Subscribe to events
        gameState.OnValueChanged += handleGameStateChanged;
        AllPlayersInReadyZoneTriggered.OnValueChanged += handleAllPlayersInReadyZoneTriggered;
        
        // A Null graphics device marks a headless build: rendering instances subscribe to show the
        // countdown, while the headless one seeds it with 25 seconds.
        if (SystemInfo.graphicsDeviceType != UnityEngine.Rendering.GraphicsDeviceType.Null)
        {
            DedicatedServerCountdownTimer.OnValueChanged += HandleServerCountdownStartingNetChanged;
        }
        else
        {
            DedicatedServerCountdownTimer.Value = DedicatedServerCountdown;
        }
        
        // Handle initial game state
        handleGameStateChanged(GameState.WaitingForPlayers, gameState.Value);
    }

    private void Update()
    {
        // Update the server countdown timer
        DedicatedServerCountdownUpdateTimer += Time.deltaTime;
        // Resetting to zero rather than subtracting the interval drops any overshoot, and each
        // tick removes a fixed 0.1 whatever time really passed, so the countdown can run slightly
        // slower than wall-clock time.
        if (DedicatedServerCountdownUpdateTimer >= DedicatedServerCountdownUpdateInterval)
        {
            DedicatedServerCountdownUpdateTimer = 0f;

            // Check if the game state is waiting for players in the server
            if (gameState.Value == GameState.WaitingForPlayers && SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
            {
                // If the countdown has reached 0, set the game state to GameStarting
                if (NetworkManager.Singleton.ConnectedClientsList.Count >= 1)
                {
                    // From 25 this takes about 250 ticks to reach zero; the value still passes
                    // this check there, so one more tick takes it to about -0.1 and the next tick
                    // ends the countdown.
                    if (DedicatedServerCountdownTimer.Value >= 0f)
                    {
                        DedicatedServerCountdownTimer.Value -= DedicatedServerCountdownUpdateInterval;
                    }
                    else
                    {
                        // Setting -1 makes clients hide the countdown text; the state change below
                        // ends further ticks because the state is no longer WaitingForPlayers.
                        DedicatedServerCountdownTimer.Value = -1f;
                        SetGameState(GameState.GameStarting);
                        movingPlayersToStartPosition.Value = true;
                    }
                }
            }
        }
    }

    private void HandleServerCountdownStartingNetChanged(float previousValue, float newValue)
    {
        // Shown with one decimal, so 12.34 displays as 12.3.
        if (newValue >= 0)
        {
            statusText.gameObject.SetActive(true);
            statusText.text = $"The race will start in {newValue:F1}";
        }
        else
        {
            statusText.gameObject.SetActive(false);
        }
    }
    
    private void handleGameStateChanged(GameState previousValue, GameState newValue)
    {
        // WaitingForPlayers and GameStarting have no reaction here; their text comes from the
        // countdown handlers.
        switch (newValue)
        {
            case GameState.WaitingForPlayers:
                break;
            case GameState.GameStarting:
                break;
            case GameState.GameStarted:
                HandleGameStarted();
                break;
            case GameState.ShowingWinner:
                HandleShowingWinner();
                break;
            case GameState.GameEnded:
                HandleGameEnded();
                break;
        }
    }

    private void handleAllPlayersInReadyZoneTriggered(bool previousValue, bool newValue)
    {
        if (newValue)
        {
            // Re-arms the start guard so this round's local countdown and the GameStarted change
            // together play the start cue once.
            gameStartedHandled = false;
            if (IsServer)
            {
                movingPlayersToStartPosition.Value = false;
                // Only the server schedules the real state change; its five-second wait runs
                // alongside every instance's local countdown, so both end at about the same time.
                StartCoroutine(ChangeGameStateAfterDelay(StartGameCountDown, GameState.GameStarted));
            }
            // Update UI
            
            StartCoroutine(UpdateCountdownTimer());

        }
    }

    /// <summary>
    /// Decreases by frame time and relabels each frame; when it reaches zero it plays the start cue
    /// locally without waiting for the networked state.
    /// </summary>
    private IEnumerator UpdateCountdownTimer()
    {
        statusText.gameObject.SetActive(true);
        while (StartGameCountDownTimer > 0)
        {
            statusText.text = $"The race will start in {StartGameCountDownTimer:F1}";
            StartGameCountDownTimer -= Time.deltaTime;
            yield return null;
        }
        // Handle game start
        HandleGameStarted();
    }
    
    private void HandleGameStarted()
    {
        // The countdown's end and the change to GameStarted both call this; only the first one acts.
        if (gameStartedHandled) return;
        gameStartedHandled = true;
        SoundFXManager.instance.PlaySoundFXClip(gameStartedClip, transform, 1f);
        statusText.text = "GO!";
        StartCoroutine(DeactivateStatusTextAfterDelay(3));
    }
    
    private IEnumerator DeactivateStatusTextAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        statusText.gameObject.SetActive(false);
    }

    private void HandleShowingWinner()
    {
        SoundFXManager.instance.PlaySoundFXClip(playerWinClip, transform, 1f);
        
        SpectatorHUD spectatorHUD = GetSpectatorHUD();
        
        spectatorHUD.HideSpectatorButtons();
        // On the server, SetWinner runs before the state changes to ShowingWinner, so winnerId
        // already holds the winner here.
        spectatorHUD.SpectateWinner(winnerId.Value);
        
        // Only the server advances to GameEnded, seven seconds after the winner is shown.
        if(IsServer)
            StartCoroutine(ChangeGameStateAfterDelay(7, GameState.GameEnded));
    }
    private void HandleGameEnded()
    {
        SpectatorHUD spectatorHUD = GetSpectatorHUD();
        
        spectatorHUD.ChangeTexts("Game Ended", "Please return to lobby");
        spectatorHUD.HideSpectatorButtons();
    }
    
    public void SetGameState(GameState gameState)
    {
        // Writing succeeds only on the server, matching the variable's write permission; every
        // instance then reacts through handleGameStateChanged.
        this.gameState.Value = gameState;
        Debug.Log($"GameState changed to: {gameState}");
    }
    
    private IEnumerator ChangeGameStateAfterDelay(float delay, GameState newState)
    {
        yield return new WaitForSeconds(delay);
        SetGameState(newState);
    }
    
    public void SetWinner(ulong winner)
    {
        winnerId.Value = winner;
        Debug.Log($"WinnerId changed to: {winner}");
    }

    /// <summary>
    /// The RPC is delivered only to ownerClientId, using the targeting built by
    /// MakeClientParamsSingleClient.
    /// </summary>
    public void StartSpectating(ulong ownerClientId)
    {
        // Call the RPC only for the winner client
        StartSpectatingClientRpc(MakeClientParamsSingleClient(ownerClientId));
    }

    [ClientRpc]
    private void StartSpectatingClientRpc(ClientRpcParams clientRpcParams = default)
    {
        StartSpectatingInClient();
        
        // Headless instances skip the cursor; the hotspot sits at 25% of the texture width and 30%
        // of its height, so a 64x64 cursor points at (16, 19.2).
        if (SystemInfo.graphicsDeviceType != UnityEngine.Rendering.GraphicsDeviceType.Null)
            Cursor.SetCursor(wandCursor, new Vector2(wandCursor.width * 0.25f, wandCursor.height * 0.3f), CursorMode.Auto);
    }

    private void StartSpectatingInClient()
    {
        SpectatorHUD spectatorHUD = GetSpectatorHUD();
        spectatorHUD.StartSpectating();
    }
    
    private SpectatorHUD GetSpectatorHUD()
    {
        // Activates the HUD before returning it, so callers get a visible HUD; returns null when
        // the object is unassigned or has no SpectatorHUD component.
        if (spectatorHUDGameobject != null)
        {
            // Activate the GameObject if it is not active
            if (!spectatorHUDGameobject.activeSelf)
                spectatorHUDGameobject.SetActive(true);

            if (spectatorHUDGameobject.TryGetComponent(out SpectatorHUD spectatorHUD))
            {
                return spectatorHUD;
            }
        }
        else
        {
            Debug.LogWarning("Spectator HUD GameObject is not assigned!");
        }

        return null;
    }
    
    private ClientRpcParams MakeClientParamsSingleClient(ulong playerId)
    {
        var clientRpcSendParams = new ClientRpcSendParams
        {
            TargetClientIds = new[] { playerId }
        };
        var clientRpcParams = new ClientRpcParams
        {
            Send = clientRpcSendParams
        };
        return clientRpcParams;
    }
    public override void OnNetworkDespawn()
    {
        // Unsubscribe from events
        gameState.OnValueChanged -= handleGameStateChanged;
        AllPlayersInReadyZoneTriggered.OnValueChanged -= handleAllPlayersInReadyZoneTriggered;
        // Mirrors the condition in Start, so only the subscriptions actually made are removed.
        if (SystemInfo.graphicsDeviceType != UnityEngine.Rendering.GraphicsDeviceType.Null)
            DedicatedServerCountdownTimer.OnValueChanged -= HandleServerCountdownStartingNetChanged;
    }
}
