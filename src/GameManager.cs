/*
 * Declares enumerations for game state, queue type, mode, map, spell movement, authentication
 * status and matchmaker polling outcomes.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum GameState
{
    WaitingForPlayers,
    GameStarting,
    GameStarted,
    ShowingWinner,
    GameEnded
}

public enum GameQueue
{
    Solo,
    Team
}

public enum GameMode
{
    Default
}

public enum Map
{
    Default
}

public enum SpellMovement
{
    forward,
    none
}

public enum AuthState
{
    NotAuthenticated,
    Authenticating,
    Authenticated,
    Error,
    Timeout
}

/// <summary>
/// Success takes value zero, so a default-initialized result reads as Success.
/// </summary>
public enum MatchmakerPollingResult
{
    Success,
    TicketCreationError,
    TicketCancellationError,
    TicketRetrievalError,
    MatchAssignmentError,
}
