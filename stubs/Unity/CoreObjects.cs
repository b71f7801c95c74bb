// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, ScriptableObject.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => id;
        internal static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (!Dead(obj)) EngineLoop.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var g = obj as GameObject ?? (obj as Component)?.gameObject;
            if (g) g.transform.root.gameObject.dontDestroy = true;
        }
        public static T FindFirstObjectByType<T>() where T : Object => FindAll<T>().FirstOrDefault();
        internal static IEnumerable<T> FindAll<T>(bool includeInactive = false) where T : Object =>
            GameObject.allLive.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();

        public static T Instantiate<T>(T original) where T : Object => Clone.Make(original, null, 0, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone.Make(original, parent, worldPositionStays ? 1 : 2, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone.Make(original, null, 3, position, rotation);
    }

    public sealed partial class GameObject : Object
    {
        static readonly List<GameObject> all = new();
        public static IEnumerable<GameObject> allLive => all.Where(g => !g.destroyed && !g.isAsset).ToArray();
        internal static IEnumerable<GameObject> allObjects => all;
        internal readonly List<Component> components = new();
        internal bool asset, dontDestroy, _active = true;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            all.Add(this);
            transform = (Transform)AddComponent(rect ? typeof(RectTransform) : typeof(Transform));
        }
        public static GameObject NewPrefab(string name) => new(name) { asset = true };
        internal bool isAsset => transform.root.gameObject.asset;
        internal static void Forget(GameObject g) => all.Remove(g);

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            EngineLoop.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && transform is { } and not RectTransform)
            {
                var (old, r) = (transform, new RectTransform { go = this });
                r.CopyLocal(old);
                old._parent?.children.Insert(old._parent.children.IndexOf(old), r);
                old._parent?.children.Remove(old);
                r._parent = old._parent;
                foreach (var c in old.children) { c._parent = r; r.children.Add(c); }
                components[0] = transform = r;
                old.destroyed = true;
                return r;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.types)
                    if (GetComponent(t) == null) AddComponent(t);
            return Attach((Component)Clone.New(type));
        }
        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            EngineLoop.Added(c);
            return c;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() { foreach (var c in components) if (!c.destroyed && c is T t) return t; return default; }
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                list.AddRange(g.GetComponents<T>());
                foreach (var c in g.transform.children) Walk(c.gameObject);
            }
            Walk(this);
            return list.ToArray();
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t is not null; t = t.parent)
                if ((includeInactive || t.gameObject.activeInHierarchy) && t.gameObject.GetComponent<T>() is T c && c != null) return c;
            return default;
        }

        internal void Message(string method, object arg = null)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour b && b.enabled && !b.destroyed) EngineLoop.Call(b, method, arg);
        }
    }

    public partial class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    }

    public partial class Behaviour : Component
    {
        internal bool _enabled = true, awoken, started, live, pending;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; EngineLoop.Refresh(this); }
        }
        public bool isActiveAndEnabled => live && !destroyed;
        // Called before every message the engine sends this behaviour (even if the class has no such method).
        internal virtual void OnEngineMessage(string message, object arg) { }
    }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// The new instance is named after its type here, while Unity's CreateInstance leaves the
        /// name empty.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { var s = (ScriptableObject)Clone.New(type); s.name = type.Name; return s; }
    }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._parent is not null) t = t._parent; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.Find(c => c.name == part)) is null) return null;
            return t;
        }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            var wr = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var s = p is null ? Vector3.one : p.lossyScale;
                ls = new(s.x == 0 ? 0 : ws.x / s.x, s.y == 0 ? 0 : ws.y / s.y, s.z == 0 ? 0 : ws.z / s.z);
            }
            EngineLoop.RefreshTree(go);
        }
        internal void SetParentRaw(Transform p) { _parent = p; p.children.Add(this); }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = Quaternion.Normalize(value); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => _parent is null ? lp : _parent.TransformPoint(lp);
            set => lp = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent is null ? lr : _parent.rotation * lr;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent is null ? ls : Vector3.Scale(_parent.lossyScale, ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public void SetLocalPositionAndRotation(Vector3 p, Quaternion r) { lp = p; localRotation = r; }
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return _parent is null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(lr) * ((_parent is null ? p : _parent.InverseTransformPoint(p)) - lp);
            return new(ls.x == 0 ? 0 : v.x / ls.x, ls.y == 0 ? 0 : v.y / ls.y, ls.z == 0 ? 0 : v.z / ls.z);
        }
        internal void CopyLocal(Transform o) { lp = o.lp; lr = o.lr; ls = o.ls; }
    }

    public partial class RectTransform : Transform
    {
        /// <summary>
        /// A plain stored value in this stub with no link to the transform's position, whereas in
        /// Unity anchoredPosition is worked out from the anchors and pivot, and setting it moves
        /// the object.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        /// <summary>
        /// Does nothing here, while Unity recomputes the rect transforms at once instead of waiting
        /// for the next layout pass.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }

    // Instantiate's deep copy: hierarchy, serialized fields, references redirected into the copy.
    static class Clone
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is { } c
                ? c.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        // mode: 0 original pose, 1 parent + world pose kept, 2 parent + local pose kept, 3 given world pose
        internal static T Make<T>(T original, Transform parent, int mode, Vector3 pos, Quaternion rot) where T : Object
        {
            if (Object.Dead(original)) throw new ArgumentException("Instantiate: the original is null or destroyed.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var s = (ScriptableObject)New(so.GetType());
                map[so] = s;
                CopyFields(so, s, so.GetType(), map, 0);
                s.name = so.name + "(Clone)";
                return (T)(Object)s;
            }
            var src = original as GameObject ?? ((Component)(Object)original).gameObject;
            EngineLoop.defer++;
            try
            {
                var pairs = new List<(Component, Component)>();
                var root = Skeleton(src, map, pairs);
                root.name = src.name + "(Clone)";
                foreach (var (a, b) in pairs) CopyFields(a, b, a.GetType(), map, 0);
                var t = root.transform;
                if (mode == 0) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
                if (parent is not null) t.SetParentRaw(parent);
                if (mode == 1) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
                if (mode == 3) { t.position = pos; t.rotation = rot; }
            }
            finally { EngineLoop.EndDefer(); }
            return (T)map[original];
        }

        static GameObject Skeleton(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, src.transform is RectTransform) { _active = src._active, layer = src.layer };
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.CopyLocal(src.transform);
            pairs.Add((src.transform, g.transform));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)New(c.GetType());
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                map[c] = n;
                pairs.Add((c, n));
                g.Attach(n);
            }
            foreach (var ch in src.transform.children.ToArray())
                Skeleton(ch.gameObject, map, pairs).transform.SetParentRaw(g.transform);
            return g;
        }

        static bool Core(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);

        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            return fieldCache[t] = t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                    && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || (t.Assembly == stubs && f.Name.EndsWith("k__BackingField"))))
                .ToArray();
        }

        static void CopyFields(object src, object dst, Type t, Dictionary<object, object> map, int depth)
        {
            for (; t != null && !Core(t); t = t.BaseType)
                foreach (var f in Fields(t))
                    if (Copy(f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
        }

        static bool Plain(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System");

        static bool Copy(object v, Dictionary<object, object> map, int depth, out object r)
        {
            r = v;
            if (v is null || depth > 10) return false;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1, out var e) ? e : a.GetValue(i), i);
                r = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)New(t);
                foreach (var x in (IList)v) nl.Add(Copy(x, map, depth + 1, out var e) ? e : x);
                r = nl;
                return true;
            }
            if (!Plain(t)) return t.IsValueType;
            if (t.IsValueType && t.Assembly == stubs) return true;
            r = t.IsValueType ? v : New(t);
            CopyFields(v, r, t, map, depth + 1);
            return true;
        }
    }
}
