// Stand-in for the Unity engine's colliders: box, sphere, capsule and mesh-bounds shapes in world space with their transform.
using System;

namespace UnityEngine
{
    // World shape: an oriented box (c, q, half extents h) or a segment a..b inflated by r (sphere when a == b).
    internal struct Shape
    {
        public bool box;
        public Vector3 c, h, a, b;
        public Quaternion q;
        public float r;

        public Vector3 Axis(int i) => q * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
        public Vector3 Seg(float t) => a + (b - a) * t;
        Vector3 Seg(Vector3 p) { var d = b - a; var l = Vector3.Dot(d, d); return l < 1e-12f ? a : Seg(Mathf.Clamp01(Vector3.Dot(p - a, d) / l)); }

        // Signed distance from p to the shape and the outward normal there.
        public float Dist(Vector3 p, out Vector3 n)
        {
            float m;
            if (!box)
            {
                var d = p - Seg(p);
                m = d.magnitude;
                n = m > 1e-6f ? d / m : Vector3.up;
                return m - r;
            }
            var l = Quaternion.Inverse(q) * (p - c);
            var o = l;
            for (int i = 0; i < 3; i++) o[i] -= Mathf.Clamp(l[i], -h[i], h[i]);
            if ((m = o.magnitude) > 1e-7f) { n = q * (o / m); return m; }
            int k = 0;
            for (int i = 1; i < 3; i++) if (Math.Abs(l[i]) - h[i] > Math.Abs(l[k]) - h[k]) k = i;
            n = Axis(k) * (l[k] < 0 ? -1 : 1);
            return Math.Abs(l[k]) - h[k];
        }

        public Vector3 Closest(Vector3 p) { var d = Dist(p, out var n); return d <= 0 ? p : p - n * d; }

        public float Extent(Vector3 n) => Math.Abs(Vector3.Dot(Axis(0), n)) * h.x + Math.Abs(Vector3.Dot(Axis(1), n)) * h.y + Math.Abs(Vector3.Dot(Axis(2), n)) * h.z;

        public Bounds Bounds
        {
            get
            {
                if (!box) { var bb = new Bounds(a, Vector3.zero); bb.Encapsulate(b); bb.extents += Vector3.one * r; return bb; }
                return new Bounds(c, 2 * new Vector3(Extent(Vector3.right), Extent(Vector3.up), Extent(Vector3.forward)));
            }
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger, enabled = true;
        protected Collider() => Physics.registry.Add(this);

        internal Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t is not null; t = t.parent) if (t.gameObject.GetComponent<Rigidbody>() is { } rb) return rb; return null; }
        }
        public Bounds bounds => Get(out var s) ? s.Bounds : new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPoint(Vector3 position) => Get(out var s) ? s.Closest(position) : position;

        internal abstract bool Get(out Shape s);

        internal static Vector3 Abs(Vector3 v) => new(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal bool Box(Vector3 center, Vector3 size, out Shape s)
        {
            var t = transform;
            s = new Shape { box = true, c = t.TransformPoint(center), q = t.rotation, h = Abs(Vector3.Scale(size, t.lossyScale)) / 2 };
            return true;
        }

        internal bool Round(Vector3 center, float radius, float height, int dir, out Shape s)
        {
            var t = transform;
            var sc = Abs(t.lossyScale);
            float r = radius * Math.Max(dir == 0 ? 0 : sc.x, Math.Max(dir == 1 ? 0 : sc.y, dir == 2 ? 0 : sc.z));
            var c = t.TransformPoint(center);
            var ax = t.rotation * (dir == 0 ? Vector3.right : dir == 1 ? Vector3.up : Vector3.forward) * Math.Max(0, height * sc[dir] / 2 - r);
            s = new Shape { a = c - ax, b = c + ax, r = r };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override bool Get(out Shape s) => Box(center, size, out s);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override bool Get(out Shape s) => Round(center, radius, 0, 3, out s);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1;
        internal override bool Get(out Shape s) => Round(center, radius, height, direction, out s);
    }

    // A concave one (convex false) on a body the physics step moves is not supported, as in Unity: it takes no part in physics.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        internal override bool Get(out Shape s)
        {
            s = default;
            // The shape is the box of the mesh's bounds, unlike Unity, which uses the mesh's
            // triangles, or their convex hull when convex is set.
            return sharedMesh != null && (convex || attachedRigidbody is not { isKinematic: false }) && Box(sharedMesh.bounds.center, sharedMesh.bounds.size, out s);
        }
    }
}
