// Stand-in for Forge Networking (BeardedManStudios.Network): a local stand-in. No connection ever
// leaves this machine: Connect opens no socket and reports, on a following frame, that the server did
// not answer (connectTimeout). Without a connection this peer is the server and owns its objects.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeardedManStudios.Network
{
    /// <summary>Marks a field whose value Forge would carry to the other peers.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NetSyncAttribute : Attribute
    {
    }

    public class NetWorker
    {
        public bool IsServer { get; }
        public bool Connected { get; private set; }
        public string Host { get; }
        public ushort Port { get; }
        /// <summary>This peer's player id (the server is 0).</summary>
        public ulong Uniqueidentifier { get; }

        public event Action connected;
        public event Action connectTimeout;
        public event Action<Exception> error;

        internal NetWorker(bool isServer, string host, ushort port)
        {
            IsServer = isServer;
            Host = host;
            Port = port;
            Uniqueidentifier = isServer ? 0UL : 1UL;
            Connected = isServer;
        }

        /// <summary>A client's attempt: no packet is sent, so the server never answers.</summary>
        internal void StartConnecting()
        {
            EngineLoop.Post(() =>
            {
                if (Connected) return;
                Debug.Log($"Forge stand-in: no connection to {Host}:{Port} is made on this machine");
                connectTimeout?.Invoke();
            });
        }

        internal void Disconnect()
        {
            Connected = false;
        }
    }

    public static class Networking
    {
        public enum TransportationProtocolType
        {
            UDP
        }

        /// <summary>The sockets opened by Connect, by port.</summary>
        public static readonly Dictionary<ushort, NetWorker> Sockets = new Dictionary<ushort, NetWorker>();

        /// <summary>The first socket opened, else the local peer acting as server.</summary>
        public static NetWorker PrimarySocket
        {
            get
            {
                foreach (var socket in Sockets.Values) return socket;
                return s_Local ?? (s_Local = new NetWorker(true, "local", 0));
            }
        }

        private static NetWorker s_Local;

        public static NetWorker Connect(string host, ushort port, TransportationProtocolType protocol)
        {
            var socket = new NetWorker(false, host, port);
            Sockets[port] = socket;
            socket.StartConnecting();
            return socket;
        }

        public static void Disconnect()
        {
            foreach (var socket in Sockets.Values) socket.Disconnect();
            Sockets.Clear();
        }
    }

    public class NetworkingManager : MonoBehaviour
    {
        private static NetworkingManager s_Instance;

        public static NetworkingManager Instance => s_Instance ? s_Instance : (s_Instance = FindObjectOfType<NetworkingManager>());

        public NetWorker OwningNetWorker => Networking.PrimarySocket;
    }

    /// <summary>Forge's network cache: values kept by key on this peer.</summary>
    public static class Cache
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void Set(string key, object value)
        {
            s_Values[key] = value;
        }

        /// <summary>Answers on the next frame with the value kept under key (default(T) when none).</summary>
        public static void Request<T>(string key, Action<object> callback)
        {
            EngineLoop.Post(() => callback(s_Values.TryGetValue(key, out var value) ? value : default(T)));
        }
    }

    public class NetworkedMonoBehavior : MonoBehaviour
    {
        /// <summary>The player id that owns this object (0, the server, by default).</summary>
        public ulong OwnerId { get; private set; }

        public NetWorker OwningNetWorker => Networking.PrimarySocket;

        public bool IsOwner => OwningNetWorker.Uniqueidentifier == OwnerId;

        /// <summary>Registers the once-a-frame owner step that Forge's manager would run.</summary>
        protected virtual void Awake()
        {
            EngineLoop.AddTicker(() =>
            {
                if (!this) return false;
                if (!isActiveAndEnabled || !IsOwner) return true;
                try
                {
                    OwnerUpdate();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                return true;
            }, true);
        }

        /// <summary>Only the server may hand an object to another player.</summary>
        public void ChangeOwner(ulong ownerId)
        {
            if (OwningNetWorker.IsServer) OwnerId = ownerId;
        }

        /// <summary>Runs once a frame on the peer that owns this object.</summary>
        protected virtual void OwnerUpdate()
        {
        }
    }
}
