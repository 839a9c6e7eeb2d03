// Stand-in for Forge Networking (BeardedManStudios.Network): a client's Connect sends one UDP
// datagram to the server address given and waits for the server's answer: connected when a datagram
// comes back from that address, connectTimeout when none does within ConnectTimeout (real time),
// error for an address that can't be read. Only this machine is ever a target: an address that is
// not a loopback one (127.x.x.x, ::1, "localhost") gets an error and nothing is sent; names are not
// looked up. Without a connection this peer is the server and owns its objects.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Debug = UnityEngine.Debug;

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

        /// <summary>How long a client waits for the server's answer.</summary>
        public static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(2);

        private static readonly byte[] s_ConnectRequest = System.Text.Encoding.ASCII.GetBytes("FORGE_CONNECT");
        private Socket m_Socket;

        /// <summary>A client's attempt: one datagram to the server, then each frame a look for its answer.</summary>
        internal void StartConnecting()
        {
            IPEndPoint server;
            try
            {
                server = new IPEndPoint(LoopbackAddress(Host), Port);
                m_Socket = new Socket(server.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                m_Socket.Bind(new IPEndPoint(server.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Loopback : IPAddress.Loopback, 0));
                m_Socket.SendTo(s_ConnectRequest, server);
            }
            catch (Exception e) when (e is FormatException || e is SocketException || e is ArgumentException)
            {
                Disconnect();
                // The handlers are attached after Connect returns: they hear of it on the next frame.
                EngineLoop.Post(() => error?.Invoke(e));
                return;
            }

            var socket = m_Socket;
            var clock = Stopwatch.StartNew();
            var buffer = new byte[1024];
            EngineLoop.AddTicker(() =>
            {
                if (m_Socket != socket) return false;
                while (socket.Poll(1000, SelectMode.SelectRead))
                {
                    EndPoint from = new IPEndPoint(server.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                    try
                    {
                        socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }
                    if (!from.Equals(server)) continue;
                    Connected = true;
                    connected?.Invoke();
                    return false;
                }
                if (clock.Elapsed < ConnectTimeout) return true;
                Debug.Log($"Forge stand-in: no answer from {Host}:{Port} in {ConnectTimeout.TotalSeconds} s");
                Disconnect();
                connectTimeout?.Invoke();
                return false;
            });
        }

        /// <summary>The address of host if it is this machine's; any other is refused.</summary>
        private static IPAddress LoopbackAddress(string host)
        {
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return IPAddress.Loopback;
            if (!IPAddress.TryParse(host, out var address)) throw new FormatException($"\"{host}\" is not an IP address");
            if (!IPAddress.IsLoopback(address)) throw new ArgumentException($"{host} is not this machine: only loopback addresses are reached from here");
            return address;
        }

        internal void Disconnect()
        {
            Connected = false;
            m_Socket?.Close();
            m_Socket = null;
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
