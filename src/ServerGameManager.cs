using Unity.Netcode;

/// <summary>
/// The dedicated server's side of the match: it serves without a local player.
/// </summary>
public class ServerGameManager
{
    public NetworkServer NetworkServer { get; private set; }

    public void StartServer()
    {
        NetworkServer = new NetworkServer(NetworkManager.Singleton);

        NetworkManager.Singleton.StartServer();
    }
}
