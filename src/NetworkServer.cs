using System.Collections.Generic;
using System.Text;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Approves each connecting client on the server, keeping the UserData of its connection payload
/// by client id.
/// </summary>
public class NetworkServer
{
    private readonly Dictionary<ulong, UserData> clientIdToUserData = new Dictionary<ulong, UserData>();

    public NetworkServer(NetworkManager networkManager)
    {
        networkManager.ConnectionApprovalCallback = ApprovalCheck;
    }

    private void ApprovalCheck(NetworkManager.ConnectionApprovalRequest request, NetworkManager.ConnectionApprovalResponse response)
    {
        // The payload is the client's UserData as JSON.
        string payload = Encoding.UTF8.GetString(request.Payload);
        UserData userData = JsonUtility.FromJson<UserData>(payload);

        clientIdToUserData[request.ClientNetworkId] = userData;

        response.Approved = true;
        response.Position = Spawnpoint.GetRandomSpawnPos();
        response.Rotation = Quaternion.identity;
        response.CreatePlayerObject = true;
    }

    /// <summary>
    /// Null for a client that never connected.
    /// </summary>
    public UserData GetUserDataByClientId(ulong clientId)
    {
        if (clientIdToUserData.TryGetValue(clientId, out UserData userData))
        {
            return userData;
        }

        return null;
    }
}
