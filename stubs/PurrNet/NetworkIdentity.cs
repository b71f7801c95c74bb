// Stand-in for PurrNet's identities and helpers: spawn callbacks, ownership, RPC attributes (an RPC is a plain call, run on the host),
// SyncVar, SyncDictionary, InstanceHandler, UnityProxy, the clone context (PURRNET_CLONE=1, default off; settable by the host).
using System;
using System.Collections.Generic;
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
        public NetworkIdentity() => all.Add(this);

        public NetworkManager networkManager => _manager ? _manager : NetworkManager.main;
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

    // An RPC runs as a local call on the host: its info names main and main's own player.
    public struct RPCInfo
    {
        public NetworkManager manager => NetworkManager.main;
        public PlayerID sender => manager ? manager.playerModule.localPlayerId ?? default : default;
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
        public static bool isClone { get; set; } = Environment.GetEnvironmentVariable("PURRNET_CLONE") is "1" or "true";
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
