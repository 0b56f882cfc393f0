/*
 * Serializable player data: a name, an auth id, a team index that defaults to -1, and game
 * preferences whose queue converts to a string.
 */
using System;

[Serializable]
public class UserData {
    public string userName;
    public string userAuthId;
    public int teamIndex = -1;
    public GameInfo userGamePreferences = new GameInfo();
}

[Serializable]
public class GameInfo {
    public Map map;
    public GameMode gameMode;
    public GameQueue gameQueue;
    public string ToMultiplayQueue() {
        // Any value other than Team, including an unlisted one, yields "solo-queue".
        return gameQueue switch {
            GameQueue.Solo => "solo-queue",
            GameQueue.Team => "team-queue",
            _ => "solo-queue"
        };
    }
}
