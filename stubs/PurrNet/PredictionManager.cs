// Stand-in for PurrNet's PredictionManager: ticks every registered predicted identity at the fixed step inside the Unity loop (host authoritative, no rollback).
// Host / test entry points (place one PredictionManager in each scene that has predicted identities; set Time.fixedDeltaTime for the tick rate):
//   public uint randomSeed (random.seed is derived from it and the tick), public int tick.
// Input: identities owned by the local player gather it through their own UpdateInput each frame, then GetFinalInput / SanitizeInput
// at the tick. Those of a joined instance's player do all three as that instance, on its own keyboard, at the end of its frame (before
// the host's view), and send it for the next tick; without a new one, a player's last input repeats.
// Loop: each FixedUpdate is one tick (before the physics step): SimulationStart for new identities, input, Simulate + timers,
// GetUnityState. LateUpdate: UpdateInput of the local identities, then UpdateView (+ timers' view event) and LateUpdateView.
// Identities register when the manager awakes (all live objects) or when they are enabled later; hierarchy.Create registers a whole prefab.
using System;
using System.Collections.Generic;
using System.Linq;
using PurrNet.Pooling;
using UnityEngine;

namespace PurrNet.Prediction
{
    public partial class PredictionManager : MonoBehaviour
    {
        internal static PredictionManager current;
        public uint randomSeed = 1234567;
        internal int creating;
        readonly List<PredictedIdentity> identities = new(), toAwake = new();
        internal readonly Dictionary<PredictedComponentID, PredictedIdentity> byId = new();
        readonly List<PredictedComponentID> deleted = new();
        internal readonly Dictionary<PredictedObjectID, (GameObject go, List<PredictedIdentity> members)> objects = new();
        readonly Dictionary<GameObject, PredictedObjectID> objectIds = new();
        NetworkManager _network;
        uint lastObject;

        public PredictedHierarchy hierarchy { get; private set; }
        public PredictedPlayers players { get; private set; }
        public PredictedRandomSystem random { get; private set; }
        public PredictedTime time { get; private set; }
        public NetworkManager networkManager => NetworkManager.acting ?? _network;
        public int tick { get; private set; }
        /// <summary>
        /// These are fixed values in this stub. In PurrNet, isReplaying and isVerified change while
        /// past ticks are resimulated during reconciliation.
        /// </summary>
        public bool isReplaying => false;
        public bool isVerified => true;
        public bool isServer => !networkManager || networkManager.isServer;
        public bool isSetup => networkManager && (networkManager.isServer || networkManager.isClient);
        public PlayerID? localPlayer => networkManager ? networkManager.playerModule.localPlayerId : null;
        public PlayerID localPlayerForced => localPlayer ?? default;

        public void SetOwnership(PredictedObjectID? id, PlayerID? owner)
        {
            if (id is { } o && objects.TryGetValue(o, out var e))
                foreach (var i in e.members.ToArray()) i.owner = owner;
        }

        void Awake()
        {
            current = this;
            Packing.Packer.Scan();
            hierarchy = new PredictedHierarchy(this);
            random = new PredictedRandomSystem();
            time = new PredictedTime();
            players = gameObject.AddComponent<PredictedPlayers>();
            Hook();
            foreach (var g in GameObject.allLive)
                foreach (var i in g.GetComponents<PredictedIdentity>())
                    if (!i.registered) Register(i, g);
        }

        void Start() => Flush();

        void OnDestroy()
        {
            if (current == this) current = null;
            Unhook();
        }

        // Follows NetworkManager.main's players (and a later main) as soon as there is one.
        void Hook()
        {
            var nm = NetworkManager.main;
            if (!nm || ReferenceEquals(nm, _network)) return;
            Unhook();
            _network = nm;
            nm.playerModule.onPlayerJoined += players.Add;
            nm.playerModule.onPlayerLeft += players.Remove;
            foreach (var p in nm.playerModule.players) players.Add(p);
        }

        void Unhook()
        {
            if (_network is null) return;
            _network.playerModule.onPlayerJoined -= players.Add;
            _network.playerModule.onPlayerLeft -= players.Remove;
        }

        internal PredictedObjectID ObjectId(GameObject g)
        {
            if (!objectIds.TryGetValue(g, out var id))
            {
                objectIds[g] = id = new PredictedObjectID(++lastObject);
                objects[id] = (g, new List<PredictedIdentity>());
            }
            return id;
        }

        internal void Register(PredictedIdentity i, GameObject root, PlayerID? owner = null)
        {
            var oid = ObjectId(root);
            var members = objects[oid].members;
            i.Setup(this, new PredictedComponentID(oid, (ushort)members.Count), owner);
            members.Add(i);
            identities.Add(i);
            byId[i.id] = i;
            toAwake.Add(i);
        }

        internal void Unregister(PredictedIdentity i, bool notify)
        {
            if (!i.registered || i.gone) return;
            i.gone = true;
            identities.Remove(i);
            toAwake.Remove(i);
            deleted.Add(i.id); // still found by id until the tick ends, as a destroyed Unity object lives to the frame's end
            if (objects.TryGetValue(i.id.objectId, out var e) && e.members.Remove(i) && e.members.Count == 0)
            {
                objects.Remove(i.id.objectId);
                objectIds.Remove(e.go);
            }
            if (!notify) return;
            try { i.DoDestroyed(); }
            catch (Exception ex) { Debug.LogException(ex, i); }
        }

        internal void Flush()
        {
            while (toAwake.Count > 0)
            {
                var a = toAwake.ToArray();
                toAwake.Clear();
                foreach (var i in a) if (!i.gone) Run(i, i.DoLateAwake);
            }
        }

        PredictedIdentity[] Live()
        {
            foreach (var dead in identities.Where(i => !i).ToArray()) Unregister(dead, false);
            foreach (var id in deleted) byId.Remove(id);
            deleted.Clear();
            return identities.ToArray();
        }

        bool Local(PredictedIdentity i) => i.owner is { } o && o == localPlayer;

        static void Run(PredictedIdentity i, Action a)
        {
            if (i.gone) return;
            try { a(); }
            catch (Exception e) { Debug.LogException(e, i); }
        }

        void FixedUpdate()
        {
            Hook();
            Flush();
            float dt = Time.fixedDeltaTime;
            tick++;
            random.seed = Mix(randomSeed + (ulong)tick * 0x9E3779B97F4A7C15UL);
            var all = Live();
            foreach (var i in all) if (!i.simStarted) Run(i, i.DoStart);
            foreach (var i in all) Run(i, () => i.PrepareInput(Local(i)));
            foreach (var i in all)
                Run(i, () =>
                {
                    i.Tick(dt);
                    foreach (var t in i.timers.ToArray()) t.Tick(dt);
                });
            foreach (var i in all) Run(i, i.CaptureUnity);
            time.time += dt;
        }

        static uint Mix(ulong x)
        {
            x = (x ^ (x >> 30)) * 0xBF58476D1CE4E5B9UL;
            x = (x ^ (x >> 27)) * 0x94D049BB133111EBUL;
            return (uint)(x ^ (x >> 31));
        }

        void LateUpdate()
        {
            Hook();
            Flush();
            var all = Live();
            foreach (var i in all) if (Local(i)) Run(i, i.GatherInput);
            foreach (var i in all)
                if (NetworkManager.InstanceOf(i.owner) is { } m) Run(i, () => NetworkManager.As(m, () => { i.GatherInput(); i.SendInput(); }));
            foreach (var i in all)
                Run(i, () =>
                {
                    i.View(false);
                    foreach (var t in i.timers.ToArray()) t.View();
                });
            foreach (var i in all) Run(i, () => i.View(true));
        }
    }

    public class PredictedHierarchy
    {
        readonly PredictionManager manager;
        internal PredictedHierarchy(PredictionManager manager) => this.manager = manager;

        public PredictedObjectID? Create(GameObject prefab, PlayerID? owner = null) => Spawn(() => UnityEngine.Object.Instantiate(prefab), owner);

        public PredictedObjectID? Create(GameObject prefab, Vector3 position, Quaternion rotation, PlayerID? owner = null) =>
            Spawn(() => UnityEngine.Object.Instantiate(prefab, position, rotation), owner);

        PredictedObjectID? Spawn(Func<GameObject> make, PlayerID? owner)
        {
            GameObject g;
            manager.creating++;
            try { g = make(); }
            finally { manager.creating--; }
            var id = manager.ObjectId(g);
            foreach (var i in g.GetComponentsInChildren<PredictedIdentity>(true))
                if (!i.registered) manager.Register(i, g, owner);
            manager.Flush();
            return id;
        }

        public GameObject GetGameObject(PredictedObjectID? id) => id is { } o && manager.objects.TryGetValue(o, out var e) && e.go ? e.go : null;

        public void Delete(PredictedObjectID? id) => Delete(GetGameObject(id));

        public void Delete(GameObject go)
        {
            if (!go) return;
            foreach (var i in go.GetComponentsInChildren<PredictedIdentity>(true)) manager.Unregister(i, true);
            UnityEngine.Object.Destroy(go);
        }
    }

    public record struct PredictedObjectID(uint id);

    public record struct PredictedComponentID(PredictedObjectID objectId, ushort componentId)
    {
        public PredictedIdentity GetIdentity(PredictionManager manager) => manager && manager.byId.TryGetValue(this, out var i) && i ? i : null;
        public T GetIdentity<T>(PredictionManager manager) where T : PredictedIdentity => GetIdentity(manager) as T;
        public bool TryGetIdentity<T>(PredictionManager manager, out T identity) where T : PredictedIdentity => (identity = GetIdentity<T>(manager)) != null;
    }

    public static class PredictedComponentIDExtensions
    {
        public static T GetIdentity<T>(this PredictedComponentID? id, PredictionManager manager) where T : PredictedIdentity => id?.GetIdentity<T>(manager);
    }

    public class PredictedPlayers : MonoBehaviour
    {
        public PredictedPlayersState currentState = new() { players = DisposableList<PlayerID>.Create() };
        public IReadOnlyList<PlayerID> players => currentState.players;
        public event Action<PlayerID> onPlayerAdded, onPlayerRemoved;

        internal void Add(PlayerID p)
        {
            if (currentState.players.Contains(p)) return;
            currentState.players.Add(p);
            onPlayerAdded?.Invoke(p);
        }

        internal void Remove(PlayerID p) { if (currentState.players.Remove(p)) onPlayerRemoved?.Invoke(p); }
    }

    public struct PredictedPlayersState : IPredictedData<PredictedPlayersState>
    {
        public DisposableList<PlayerID> players;
        public void Dispose() => players.Dispose();
    }

    public class PredictedRandomSystem { public uint seed { get; internal set; } }
    public class PredictedTime { public float time { get; internal set; } }
}
