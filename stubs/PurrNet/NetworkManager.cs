// Stand-in for PurrNet's NetworkManager and its modules: servers, clients and players of one process, talking in process.
// Host entry points: a GameObject with NetworkManager (+ LocalTransport or UDPTransport, + an AuthenticationBehaviour) and StartHost();
// another manager's StartClient() connects to the first manager running a server on the same kind of transport. Messages between
// two managers are delivered in the receiver's Update on a later frame; a host's server and its own client talk at once.
// main: the first manager to awake, replaced by one that starts a server while main runs none. A started manager is DontDestroyOnLoad.
// main spawns the live NetworkIdentities: server side while its server runs, client side once its own client is a player.
// Every other manager is a joined game instance (another player's machine) sharing main's objects: what is delivered to it, its
// player's input and owner callbacks, and its OnEarlySpawn run as that instance (EngineLoop.instance; there `main` is that manager).
using System;
using System.Collections.Generic;
using System.Linq;
using PurrNet.Authentication;
using PurrNet.Logging;
using PurrNet.Modules;
using PurrNet.Packing;
using PurrNet.Steam;
using PurrNet.Transports;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PurrNet
{
    public interface IPurrEvents
    {
        void Subscribe(NetworkManager manager, bool asServer);
        void Unsubscribe(NetworkManager manager, bool asServer);
    }

    public partial class NetworkManager : MonoBehaviour
    {
        static NetworkManager _main;
        public static NetworkManager main => acting ?? host;
        internal static NetworkManager host => _main ? _main : null;
        internal static NetworkManager acting => EngineLoop.instance is NetworkManager m && m ? m : null;

        [SerializeField] GenericTransport _transport;
        PlayersManager _players;
        ScenesModule _scenes;
        BroadcastModule _serverBroadcast, _clientBroadcast;
        readonly List<IPurrEvents> events = new();
        readonly Queue<(int frame, Action act)> inbox = new();
        bool serverOn, hosting;
        ConnectionState _clientState = ConnectionState.Disconnected;
        internal readonly Dictionary<Connection, NetworkManager> conns = new();
        internal readonly Dictionary<PlayerID, Connection> playerConns = new();
        int nextConn;
        ulong nextPlayer;
        NetworkManager server;
        Connection serverConn;

        public GenericTransport transport
        {
            get => _transport ? _transport : _transport = GetComponent<GenericTransport>() ?? gameObject.AddComponent<LocalTransport>();
            set => _transport = value;
        }
        public PlayersManager playerModule => _players ??= new PlayersManager(this);
        public ScenesModule sceneModule => _scenes ??= new ScenesModule();
        BroadcastModule Broadcast(bool asServer) => asServer ? _serverBroadcast ??= new(this, true) : _clientBroadcast ??= new(this, false);
        public bool isServer => serverOn;
        public bool isClient => _clientState == ConnectionState.Connected;
        public bool isHost => isServer && isClient;
        public ConnectionState clientState => _clientState;
        public event Action<ConnectionState> onClientConnectionState;
        public int playerCount => playerModule.players.Count;

        void Awake()
        {
            if (!_main) _main = this;
            Rpcs.Patch();
        }

        void OnDestroy()
        {
            StopClient();
            StopServer();
            if (ReferenceEquals(_main, this)) _main = null;
        }

        void Update()
        {
            while (inbox.Count > 0 && inbox.Peek().frame < Time.frameCount)
            {
                var act = inbox.Dequeue().act;
                try { As(ReferenceEquals(this, _main) ? null : this, act); } catch (Exception e) { Debug.LogException(e); }
            }
            SpawnPass();
        }

        internal static void Later(NetworkManager to, Action act) => to.inbox.Enqueue((Time.frameCount, act));
        void Post(NetworkManager to, Action act) { if (ReferenceEquals(to, this)) act(); else Later(to, act); }
        void SetClientState(ConnectionState s) { _clientState = s; onClientConnectionState?.Invoke(s); }
        IEnumerable<NetworkManager> Peers() => playerConns.Values.Select(k => conns[k]).Where(m => !ReferenceEquals(m, this)).ToArray();

        // Runs a as the game instance of m (null: the host's).
        internal static void As(NetworkManager m, Action a)
        {
            var who = EngineLoop.instance;
            EngineLoop.instance = m;
            try { a(); } finally { EngineLoop.instance = who; }
        }

        // InstanceOf: the joined instance whose player is p (null for the host's own player, or none). Player: p's instance, the host's too.
        internal static NetworkManager InstanceOf(PlayerID? p) =>
            p is { } id && _main && _main.playerConns.TryGetValue(id, out var k) && _main.conns.TryGetValue(k, out var m) && !ReferenceEquals(m, _main) ? m : null;
        internal static NetworkManager Player(PlayerID p) => InstanceOf(p) ?? (_main && _main.playerModule.localPlayerId == p ? _main : null);

        public void RegisterEvents(IPurrEvents e)
        {
            events.Add(e);
            if (serverOn) e.Subscribe(this, true);
            if (_clientState != ConnectionState.Disconnected) e.Subscribe(this, false);
        }

        public bool TryGetModule<T>(bool asServer, out T module) where T : class
        {
            object m = typeof(T) == typeof(BroadcastModule) ? Broadcast(asServer)
                : typeof(T) == typeof(PlayersManager) ? playerModule : typeof(T) == typeof(ScenesModule) ? sceneModule : null;
            module = (asServer ? serverOn : _clientState != ConnectionState.Disconnected) ? m as T : null;
            return module != null;
        }

        public void StartHost()
        {
            hosting = true;
            StartServer();
            StartClient();
            hosting = false;
            SpawnPass();
        }

        public void StartServer()
        {
            if (serverOn) return;
            // A SteamTransport never starts a server in this stub, unlike PurrNet's, which hosts
            // over Steam networking.
            if (transport is SteamTransport) { PurrLogger.Log($"{transport.GetType().Name} can't start a server here (no Steam client)."); return; }
            serverOn = true;
            if (!_main || !_main.isServer) _main = this;
            DontDestroyOnLoad(gameObject);
            foreach (var e in events.ToArray()) e.Subscribe(this, true);
            if (!hosting) SpawnPass();
        }

        public void StartClient()
        {
            if (_clientState != ConnectionState.Disconnected) return;
            DontDestroyOnLoad(gameObject);
            SetClientState(ConnectionState.Connecting);
            foreach (var e in events.ToArray()) e.Subscribe(this, false);
            var s = transport is SteamTransport ? null : serverOn ? this
                : GameObject.allLive.SelectMany(g => g.GetComponents<NetworkManager>()).FirstOrDefault(m => m.serverOn && m.transport.GetType() == transport.GetType());
            server = s;
            if (s) Post(s, () => s.Accept(this));
            else
            {
                PurrLogger.Log($"{transport.GetType().Name}: no server to connect to.");
                Later(this, () => Dropped(null, default));
            }
        }

        public void StopClient()
        {
            if (_clientState == ConnectionState.Disconnected) return;
            var (s, conn) = (server, serverConn);
            Dropped(s, conn);
            if (s) Post(s, () => s.Close(conn));
        }

        public void StopServer()
        {
            if (!serverOn) return;
            foreach (var conn in conns.Keys.ToArray()) Close(conn);
            serverOn = false;
            foreach (var e in events.ToArray()) e.Unsubscribe(this, true);
        }

        // server side: a client manager arrives, is authenticated, becomes a player or is dropped
        void Accept(NetworkManager c)
        {
            if (!serverOn) { Post(c, () => c.Dropped(this, default)); return; }
            var conn = new Connection(nextConn++);
            conns[conn] = c;
            Post(c, () => c.Connected(this, conn));
        }

        async void Validate(Connection conn, object payload)
        {
            var auth = GetComponent<AuthenticationBehaviour>();
            bool ok = !auth || await auth.Check(conn, payload);
            if (!conns.TryGetValue(conn, out var c)) return;
            if (!ok) { Close(conn); return; }
            var id = new PlayerID(++nextPlayer);
            playerConns[id] = conn;
            foreach (var peer in Peers()) if (!ReferenceEquals(peer, c)) Post(peer, () => peer.playerModule.Join(id));
            if (ReferenceEquals(c, this)) playerModule.localPlayerId = id;
            playerModule.Join(id);
            if (ReferenceEquals(c, this)) SpawnPass();
            else
            {
                var all = playerModule.list.ToArray();
                Post(c, () => c.Welcome(this, conn, id, all));
            }
        }

        void Close(Connection conn)
        {
            if (!conns.Remove(conn, out var c)) return;
            GetComponent<AuthenticationBehaviour>()?.Drop(conn);
            foreach (var (p, k) in playerConns.ToArray())
            {
                if (k != conn) continue;
                playerConns.Remove(p);
                playerModule.Leave(p);
                foreach (var peer in Peers()) Post(peer, () => peer.playerModule.Leave(p));
            }
            Post(c, () => c.Dropped(this, conn));
        }

        // client side
        async void Connected(NetworkManager s, Connection conn)
        {
            if (!ReferenceEquals(server, s) || _clientState != ConnectionState.Connecting) return;
            serverConn = conn;
            SetClientState(ConnectionState.Connected);
            object payload = null;
            if (GetComponent<AuthenticationBehaviour>() is { } auth) payload = await auth.Payload();
            if (ReferenceEquals(server, s) && serverConn == conn) Post(s, () => s.Validate(conn, payload));
        }

        void Welcome(NetworkManager s, Connection conn, PlayerID id, PlayerID[] all)
        {
            if (!ReferenceEquals(server, s) || serverConn != conn) return;
            playerModule.localPlayerId = id;
            foreach (var p in all) playerModule.Join(p);
        }

        void Dropped(NetworkManager s, Connection conn)
        {
            if (_clientState == ConnectionState.Disconnected || !ReferenceEquals(server, s) || serverConn != conn) return;
            server = null;
            serverConn = default;
            playerModule.localPlayerId = null;
            if (!serverOn) playerModule.list.Clear();
            foreach (var e in events.ToArray()) e.Unsubscribe(this, false);
            SetClientState(ConnectionState.Disconnected);
        }

        // The data travels packed, as on a network: the receiver reads its own copy out of the bits.
        internal void Deliver<T>(bool fromServer, Connection conn, T data)
        {
            var packet = new BitPacker();
            Packer<T>.Write(packet, data);
            T Unpack() { T v = default; packet.positionInBits = 0; Packer<T>.Read(packet, ref v); return v; }
            if (fromServer)
            {
                if (serverOn && conns.TryGetValue(conn, out var c))
                    Post(c, () => { if (ReferenceEquals(c.server, this)) c.Broadcast(false).Receive(c.serverConn, Unpack()); });
            }
            else if (server && _clientState != ConnectionState.Disconnected)
            {
                var (s, sc) = (server, serverConn);
                Post(s, () => { if (s.serverOn && s.conns.ContainsKey(sc)) s.Broadcast(true).Receive(sc, Unpack()); });
            }
        }

        internal void SpawnPass()
        {
            if (!ReferenceEquals(_main, this)) return;
            bool s = serverOn, c = playerModule.localPlayerId.HasValue;
            if (!s && !c) return;
            NetworkIdentity.all.RemoveAll(i => i.destroyed);
            var joined = Peers().Where(p => p.playerModule.localPlayerId.HasValue).ToArray();
            foreach (var i in NetworkIdentity.all.ToArray())
                if (i.awoken && !i.destroyed && !i.gameObject.isAsset)
                {
                    i.Spawn(this, s, c);
                    foreach (var p in joined) i.SpawnOn(p);
                }
        }
    }
}

namespace PurrNet.Modules
{
    public delegate void BroadcastDelegate<T>(Connection conn, T data, bool asServer);

    public class BroadcastModule
    {
        readonly NetworkManager manager;
        readonly bool asServer;
        readonly Dictionary<Type, Delegate> subs = new();
        internal BroadcastModule(NetworkManager manager, bool asServer) { this.manager = manager; this.asServer = asServer; }
        public void Subscribe<T>(BroadcastDelegate<T> callback) => subs[typeof(T)] = Delegate.Combine(subs.GetValueOrDefault(typeof(T)), callback);
        public void Unsubscribe<T>(BroadcastDelegate<T> callback) => subs[typeof(T)] = Delegate.Remove(subs.GetValueOrDefault(typeof(T)), callback);
        /// <summary>
        /// This stub ignores the channel and delivers every message in order, unlike PurrNet, where
        /// the channel sets reliability and ordering.
        /// </summary>
        public void Send<T>(Connection conn, T data, Channel channel = Channel.ReliableOrdered) => manager.Deliver(asServer, conn, data);
        internal void Receive<T>(Connection conn, T data) => (subs.GetValueOrDefault(typeof(T)) as BroadcastDelegate<T>)?.Invoke(conn, data, asServer);
    }

    public class PlayersManager
    {
        readonly NetworkManager manager;
        internal readonly List<PlayerID> list = new();
        internal PlayersManager(NetworkManager manager) => this.manager = manager;
        public IReadOnlyList<PlayerID> players => list;
        public PlayerID? localPlayerId { get; internal set; }
        public event Action<PlayerID> onPlayerJoined, onPlayerLeft;
        public bool TryGetConnection(PlayerID player, out Connection conn) => manager.playerConns.TryGetValue(player, out conn);
        internal void Join(PlayerID p) { if (list.Contains(p)) return; list.Add(p); onPlayerJoined?.Invoke(p); }
        internal void Leave(PlayerID p) { if (list.Remove(p)) onPlayerLeft?.Invoke(p); }
    }

    // Remote clients build no scenes here, so a network scene load is the host's own load.
    public class ScenesModule
    {
        public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => SceneManager.LoadSceneAsync(sceneName, mode);
    }
}
