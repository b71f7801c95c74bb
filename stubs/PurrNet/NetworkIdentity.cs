// Stand-in for PurrNet's identities and helpers: spawn callbacks, ownership, RPCs (routed to the instance they run on, see Rpcs),
// SyncVar, SyncDictionary, InstanceHandler, UnityProxy, the clone context (PURRNET_CLONE=1, or a joined instance; default off).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using PurrNet.Prediction;
using PurrNet.Transports;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PurrNet
{
    // Spawned by NetworkManager.main (see there): OnEarlySpawn and OnSpawned() once, OnSpawned(asServer) per side.
    // The owner is that of the PredictedIdentity on the object or above it.
    public class NetworkIdentity : MonoBehaviour
    {
        internal static readonly List<NetworkIdentity> all = new();
        NetworkManager _manager;
        bool onServer, onClient;
        readonly HashSet<NetworkManager> joined = new();
        public NetworkIdentity() => all.Add(this);

        public NetworkManager networkManager => NetworkManager.acting ?? (_manager ? _manager : NetworkManager.main);
        public bool isSetup { get; private set; }
        public PlayerID? localPlayer => networkManager ? networkManager.playerModule.localPlayerId : null;
        public bool isOwner => localPlayer is { } l && GetComponentInParent<PredictedIdentity>(true) is { } p && p.owner == l;

        protected virtual void OnEarlySpawn() { }
        protected virtual void OnSpawned() { }
        protected virtual void OnSpawned(bool asServer) { }
        public virtual void OnReceivedRpc(int id, RPCPacket packet, RPCInfo info, bool asServer) { }
        protected virtual void OnDestroy() => all.Remove(this);

        internal void Spawn(NetworkManager m, bool asServer, bool asClient)
        {
            bool sv = asServer && !onServer, cl = asClient && !onClient;
            if (!sv && !cl) return;
            _manager = m;
            onServer |= sv;
            onClient |= cl;
            if (!isSetup) { isSetup = true; Run(OnEarlySpawn); Run(OnSpawned); }
            if (sv) Run(() => OnSpawned(true));
            if (cl) Run(() => OnSpawned(false));
        }

        // A joined instance spawns its own copy of this object (here the same one): its OnEarlySpawn runs as that instance.
        internal void SpawnOn(NetworkManager m)
        {
            if (isSetup && joined.Add(m)) NetworkManager.As(m, () => Run(OnEarlySpawn));
        }

        void Run(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e, this); } }
    }

    public class NetworkBehaviour : NetworkIdentity { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute
    {
        public bool RunLocally;
        public ServerRpcAttribute(Channel channel = Channel.ReliableOrdered, bool requireOwnership = true) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ObserversRpcAttribute : Attribute
    {
        public bool RunLocally, runLocally, requireServer;
        public ObserversRpcAttribute(Channel channel = Channel.ReliableOrdered, bool runOffline = false, bool bufferLast = false, bool runLocally = false) { }
    }

    [AttributeUsage(AttributeTargets.Method)] public sealed class BroadcastExceptAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class PurrSceneAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class PurrLockAttribute : Attribute { }

    public struct RPCPacket { }

    // Filled in by Rpcs: the manager of the instance the RPC runs on, and the player of the instance that called it.
    public struct RPCInfo
    {
        readonly NetworkManager _manager;
        readonly PlayerID? _sender;
        internal RPCInfo(NetworkManager manager, PlayerID? sender) { _manager = manager; _sender = sender; }
        public NetworkManager manager => _manager ? _manager : NetworkManager.main;
        public PlayerID sender => _sender ?? (manager ? manager.playerModule.localPlayerId ?? default : default);
    }

    // The game's RPC methods are plain calls: a Harmony prefix, set up when the first NetworkManager awakes, sends each call to the
    // instance it runs on. One aimed at a player (static, first parameter PlayerID target) runs on that player's instance only; any
    // other on the host's (the server, and the one screen all observers share). Called from another instance, it is delivered there
    // on a later frame.
    static class Rpcs
    {
        static bool patched, passing;

        internal static void Patch()
        {
            if (patched) return;
            patched = true;
            var harmony = new Harmony("PurrNet.Rpcs");
            var prefix = new HarmonyMethod(typeof(Rpcs).GetMethod(nameof(Route), BindingFlags.NonPublic | BindingFlags.Static));
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Stubs")))
                foreach (var m in asm.GetTypes().SelectMany(t => t.GetMethods(any)))
                    if (m.IsDefined(typeof(ServerRpcAttribute)) || m.IsDefined(typeof(ObserversRpcAttribute))) harmony.Patch(m, prefix);
        }

        static bool Route(MethodBase __originalMethod, object __instance, object[] __args)
        {
            if (passing) { passing = false; return true; }
            var ps = __originalMethod.GetParameters();
            var from = NetworkManager.main;
            bool aimed = __originalMethod.IsStatic && ps.Length > 0 && ps[0].ParameterType == typeof(PlayerID);
            var to = aimed ? NetworkManager.Player((PlayerID)__args[0]) : NetworkManager.host;
            if (!to) return !aimed;
            int at = Array.FindIndex(ps, p => p.ParameterType == typeof(RPCInfo));
            if (at >= 0) __args[at] = new RPCInfo(to, from ? from.playerModule.localPlayerId : null);
            if (ReferenceEquals(to, from)) return true;
            NetworkManager.Later(to, () => { passing = true; __originalMethod.Invoke(__instance, __args); });
            return false;
        }
    }

    public class SyncVar<T>
    {
        T _value;
        public SyncVar(T initialValue = default, float sendIntervalInSeconds = 0, bool ownerAuth = false) => _value = initialValue;
        public event Action<T> onChanged;
        public T value
        {
            get => _value;
            set { if (EqualityComparer<T>.Default.Equals(_value, value)) return; _value = value; onChanged?.Invoke(value); }
        }
    }

    public class SyncDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SyncDictionary(bool ownerAuth = false) { }
    }

    public struct SyncDictionaryChange<TKey, TValue> { }

    public static class NetworkRegister
    {
        public static void Hash(RuntimeTypeHandle type) { }
    }

    public static class InstanceHandler
    {
        static readonly Dictionary<Type, object> instances = new();
        public static NetworkManager NetworkManager => NetworkManager.main;
        public static void RegisterInstance<T>(T instance) => instances[typeof(T)] = instance;
        public static void UnregisterInstance<T>() => instances.Remove(typeof(T));
        public static bool TryGetInstance<T>(out T instance)
        {
            bool ok = instances.TryGetValue(typeof(T), out var o) && !(o is Object u && !u);
            instance = ok ? (T)o : default;
            return ok;
        }
    }

    public static class UnityProxy
    {
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Object.Instantiate(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Object.Instantiate(original, position, rotation);
        public static void Destroy(Object obj) => Object.Destroy(obj);
        public static void Destroy(Object obj, float t) => Object.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object obj) => Object.DontDestroyOnLoad(obj);
    }
}

namespace PurrNet.Utils
{
    public static class ApplicationContext
    {
        static readonly bool setting = Environment.GetEnvironmentVariable("PURRNET_CLONE") is "1" or "true";
        public static bool isClone => setting || NetworkManager.acting;
    }

    public static class ClonesContext
    {
        public static bool isClone => ApplicationContext.isClone;
    }
}

namespace PurrNet.Logging
{
    static class PurrLogger
    {
        internal static void Log(string message) => Debug.Log("[PurrNet] " + message);
    }
}
