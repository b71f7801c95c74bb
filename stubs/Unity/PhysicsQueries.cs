// Stand-in for the Unity engine's physics queries and layers: ray, line and sphere casts and overlaps over the live colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new() { value = v };
        public static void SetLayerName(int layer, string name) => names[layer] = name;
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.attachedRigidbody is { } rb ? rb.transform : collider.transform;
    }

    public static partial class Physics
    {
        internal struct Col { public Collider c; public Rigidbody rb; public Shape s; }

        // Every Collider and Rigidbody ever made; the live ones are picked per query.
        internal static readonly List<Component> registry = new();
        internal static bool Alive(Component c) => c.gameObject is { } g && !g.isAsset && g.activeInHierarchy;

        // Enabled colliders with a shape on active live objects whose layer is in mask.
        internal static List<Col> Live(int mask, bool bodies = false)
        {
            registry.RemoveAll(c => c.destroyed);
            var l = new List<Col>();
            foreach (var k in registry)
                if (k is Collider c && c.enabled && (mask >> c.gameObject.layer & 1) != 0 && Alive(c) && c.Get(out var s))
                    l.Add(new Col { c = c, s = s, rb = bodies ? c.attachedRigidbody : null });
            return l;
        }

        // Every collider hit by a sphere of radius R (0: a ray) swept from o along dir, nearest first, or in the colliders' order when not sorted.
        static List<RaycastHit> Sweep(Vector3 o, Vector3 dir, float R, float max, int mask, bool sorted = true)
        {
            var hits = new List<RaycastHit>();
            var d = dir.normalized;
            if (d == Vector3.zero) return hits;
            foreach (var k in Live(mask))
            {
                var s = k.s;
                var bc = s.box ? s.c : (s.a + s.b) / 2;
                var br = s.box ? s.h.magnitude : (s.b - s.a).magnitude / 2 + s.r;
                if ((o + d * Mathf.Clamp(Vector3.Dot(bc - o, d), 0, max) - bc).magnitude > br + R) continue;
                if (s.Dist(o, out var n) - R < 1e-4f)
                {
                    if (R > 0) hits.Add(new RaycastHit { collider = k.c, normal = -d });
                    continue;
                }
                // The march stops after 100 steps, so a cast that only grazes a shape can report
                // no hit, whereas Unity's casts solve each shape exactly.
                for (float t = 0, i = 0; i < 100 && t <= max; i++)
                {
                    var p = o + d * t;
                    var dist = s.Dist(p, out n) - R;
                    if (dist < 1e-4f) { hits.Add(new RaycastHit { collider = k.c, distance = t, normal = n, point = p - n * (dist + R) }); break; }
                    t += dist;
                }
            }
            if (sorted) hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var h = Sweep(origin, direction, 0, maxDistance, layerMask);
            hitInfo = h.FirstOrDefault();
            return h.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => Sweep(start, end - start, 0, (end - start).magnitude, layerMask).Count > 0;

        // As PhysX does, the hits come in no set order.
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var h = Sweep(origin, direction, 0, maxDistance, layerMask, false);
            int n = Math.Min(h.Count, results.Length);
            h.CopyTo(0, results, 0, n);
            return n;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) =>
            Sweep(origin, direction, radius, maxDistance, layerMask).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Live(layerMask).Where(k => k.s.Dist(position, out _) <= radius).Select(k => k.c).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Live(layerMask).Exists(k => k.s.Dist(position, out _) <= radius);
    }
}
