// Stand-in for Netcode for GameObjects in one process: the server (or host, client 0) and its
// clients share this world, so network variables and RPCs are plain values and calls. A remote
// client connects through ConnectRemoteClient with its payload; its player is spawned here but
// owned by it. Also Unity.Collections' FixedString32Bytes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }

        public NetworkConfig NetworkConfig = new();
        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;
        private readonly Dictionary<ulong, NetworkClient> connectedClients = new();
        private readonly List<NetworkClient> connectedClientsList = new();
        private ulong nextClientId = 1;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening => IsServer || IsClient;
        /// <summary>
        /// Always client 0 here, where Netcode gives each client its own id, so IsOwner holds only
        /// for objects owned by the host.
        /// </summary>
        public ulong LocalClientId => ServerClientId;
        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => connectedClients;
        public IReadOnlyList<NetworkClient> ConnectedClientsList => connectedClientsList;

        private void Awake() => Singleton = this;
        private void OnDestroy()
        {
            if (ReferenceEquals(Singleton, this)) Singleton = null;
        }

        public bool StartHost()
        {
            IsServer = IsClient = true;
            SpawnSceneObjects();
            Connect(ServerClientId, NetworkConfig.ConnectionData);
            return true;
        }

        public bool StartServer()
        {
            IsServer = true;
            SpawnSceneObjects();
            return true;
        }

        /// <summary>Stand-in: another client connects with its connection payload; returns its client id.</summary>
        public ulong ConnectRemoteClient(byte[] connectionData)
        {
            ulong clientId = nextClientId++;
            Connect(clientId, connectionData);
            return clientId;
        }

        private static void SpawnSceneObjects()
        {
            foreach (NetworkObject networkObject in FindObjectsByType<NetworkObject>(FindObjectsSortMode.None).Where(n => !n.IsSpawned)) networkObject.Spawn();
        }

        private void Connect(ulong clientId, byte[] payload)
        {
            // The callback's presence alone turns approval on here, with no
            // NetworkConfig.ConnectionApproval flag, and the response is read right after the
            // call, with no pending state.
            var response = new ConnectionApprovalResponse { Approved = ConnectionApprovalCallback == null, CreatePlayerObject = ConnectionApprovalCallback == null };
            ConnectionApprovalCallback?.Invoke(new ConnectionApprovalRequest { ClientNetworkId = clientId, Payload = payload }, response);
            if (!response.Approved)
            {
                Debug.Log($"Client {clientId} was not approved");
                return;
            }
            var client = new NetworkClient();
            connectedClients[clientId] = client;
            connectedClientsList.Add(client);
            if (!response.CreatePlayerObject) return;
            GameObject player = Instantiate(NetworkConfig.PlayerPrefab, response.Position ?? Vector3.zero, response.Rotation ?? Quaternion.identity);
            player.GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId);
        }

        public struct ConnectionApprovalRequest
        {
            public byte[] Payload;
            public ulong ClientNetworkId;
        }

        public class ConnectionApprovalResponse
        {
            public bool Approved;
            public bool CreatePlayerObject;
            public Vector3? Position;
            public Quaternion? Rotation;
        }
    }

    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
        public byte[] ConnectionData = Array.Empty<byte>();
    }

    public class NetworkClient
    {
        public NetworkObject PlayerObject;
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }
        public bool IsSpawned { get; private set; }

        /// <summary>
        /// destroyWithScene is ignored, here and in SpawnAsPlayerObject.
        /// </summary>
        public void Spawn(bool destroyWithScene = false) => SpawnWithOwner(NetworkManager.ServerClientId);

        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false)
        {
            NetworkManager.Singleton.ConnectedClients[clientId].PlayerObject = this;
            SpawnWithOwner(clientId);
        }

        /// <summary>
        /// Only the id changes: no server check and no ownership-change callbacks, which Netcode
        /// has.
        /// </summary>
        public void ChangeOwnership(ulong newOwnerClientId) => OwnerClientId = newOwnerClientId;

        public void Despawn(bool destroy = true)
        {
            Despawned();
            if (destroy) Destroy(gameObject);
        }

        private void SpawnWithOwner(ulong clientId)
        {
            OwnerClientId = clientId;
            IsSpawned = true;
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>(true)) Engine.Call(behaviour.OnNetworkSpawn);
        }

        internal void Despawned()
        {
            if (!IsSpawned) return;
            IsSpawned = false;
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>(true)) Engine.Call(behaviour.OnNetworkDespawn);
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        public bool IsOwner => NetworkManager != null && NetworkManager.IsListening && OwnerClientId == NetworkManager.LocalClientId;
        public ulong OwnerClientId => NetworkObject.OwnerClientId;
        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        private T value;

        /// <summary>
        /// Both permissions are dropped, so any caller may write Value; Netcode rejects writes
        /// without write permission.
        /// </summary>
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server) => this.value = value;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    /// <summary>
    /// Nothing here reads RequireOwnership; Netcode checks it before running a server RPC.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)] public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcParams { public ServerRpcReceiveParams Receive; }
    public struct ServerRpcReceiveParams { public ulong SenderClientId; }
    public struct ClientRpcParams { public ClientRpcSendParams Send; }
    public struct ClientRpcSendParams { public IReadOnlyList<ulong> TargetClientIds; }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        /// <summary>
        /// Sets the transform directly, with no check that the caller has authority, which Netcode
        /// requires for a teleport.
        /// </summary>
        public void Teleport(Vector3 newPosition, Quaternion newRotation, Vector3 newScale)
        {
            transform.position = newPosition;
            transform.rotation = newRotation;
            transform.localScale = newScale;
        }
    }
}

namespace Unity.Collections
{
    public struct FixedString32Bytes : IEquatable<FixedString32Bytes>
    {
        private readonly string value;
        /// <summary>
        /// Any length is kept here; Unity's type holds at most 29 bytes of UTF-8.
        /// </summary>
        public FixedString32Bytes(string source) => value = source;
        public static implicit operator FixedString32Bytes(string source) => new(source);
        public override string ToString() => value ?? string.Empty;
        public bool Equals(FixedString32Bytes other) => ToString() == other.ToString();
        public override bool Equals(object obj) => obj is FixedString32Bytes other && Equals(other);
        public override int GetHashCode() => ToString().GetHashCode();
    }
}
