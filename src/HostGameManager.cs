using System.Text;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The host's side of the match: it serves and plays as client 0.
/// </summary>
public class HostGameManager
{
    public NetworkServer NetworkServer { get; private set; }

    public void StartHost(UserData userData)
    {
        NetworkServer = new NetworkServer(NetworkManager.Singleton);

        // The host approves its own connection too, so its UserData travels in the payload.
        string payload = JsonUtility.ToJson(userData);
        NetworkManager.Singleton.NetworkConfig.ConnectionData = Encoding.UTF8.GetBytes(payload);

        NetworkManager.Singleton.StartHost();
    }
}
