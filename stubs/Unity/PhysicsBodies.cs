// Stand-in for the Unity engine's Rigidbody, Collision and ContactPoint: a body's state, moved by Physics.Simulate.
// Contacts are reported as Unity does, by message to the GameObject of each collider and of its Rigidbody:
// OnCollisionEnter(Collision) (or no-arg) when a contact starts, OnTriggerEnter/OnTriggerExit(Collider) when a trigger overlap starts/ends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// RigidbodyInterpolation here has only None, unlike Unity, where it also has Interpolate and
    /// Extrapolate.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        [SerializeField] bool kinematic;
        public RigidbodyInterpolation interpolation;
        internal float rub;
        public Rigidbody() => Physics.registry.Add(this);

        public Vector3 linearVelocity { get => velocity; set => velocity = value; }
        // As the engine's: a body made kinematic stops.
        public bool isKinematic { get => kinematic; set { kinematic = value; if (value) velocity = Vector3.zero; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            var m = mode is ForceMode.Force or ForceMode.Impulse ? mass : 1;
            // The velocity changes at once, unlike Unity, where an added force takes effect at the
            // next physics step, so velocity read right after AddForce does not yet show it.
            velocity += force / m * (mode is ForceMode.Force or ForceMode.Acceleration ? Time.fixedDeltaTime : 1);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    /// <summary>
    /// Only gameObject, transform and contacts are set, unlike Unity's Collision, which also
    /// reports the collider, rigidbody, relativeVelocity and impulse.
    /// </summary>
    public class Collision
    {
        public GameObject gameObject;
        public Transform transform;
        public ContactPoint[] contacts;
    }

    public static partial class Physics
    {
        /// <summary>
        /// One friction factor is used for every contact, unlike Unity, where friction comes from
        /// the colliders' physics materials.
        /// </summary>
        const float Skin = 0.01f, Friction = 0.5f;
        internal static Vector3 gravity = new(0, -9.81f, 0);
        static readonly int[] ignored = new int[32];
        static HashSet<(Collider, Collider)> touching = new(), inside = new();

        // Host: the project's layer collision matrix (pairs of layers that neither collide nor trigger).
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1] = ignore ? ignored[layer1] | 1 << layer2 : ignored[layer1] & ~(1 << layer2);
            ignored[layer2] = ignore ? ignored[layer2] | 1 << layer1 : ignored[layer2] & ~(1 << layer1);
        }

        static bool Dyn(Rigidbody rb) => rb != null && !rb.isKinematic;
        static bool Skip(Col a, Col b) => b.rb == a.rb || (ignored[a.c.gameObject.layer] >> b.c.gameObject.layer & 1) != 0;

        static bool Near(in Shape a, in Shape b, float m)
        {
            Bounds x = a.Bounds, y = b.Bounds;
            var d = x.center - y.center;
            var e = x.extents + y.extents + Vector3.one * m;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }

        // Penetration depth of a into b (> 0 when they overlap), n the direction that moves a out of b, p a contact point.
        static float Pen(in Shape a, in Shape b, out Vector3 n, out Vector3 p)
        {
            if (!a.box)
            {
                float lo = 0, hi = 1;
                if (a.a != a.b)
                    for (int i = 0; i < 30; i++)
                    {
                        float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                        if (b.Dist(a.Seg(m1), out _) < b.Dist(a.Seg(m2), out _)) hi = m2; else lo = m1;
                    }
                var c = a.Seg((lo + hi) / 2);
                var d = b.Dist(c, out n);
                p = c - n * d;
                return a.r - d;
            }
            if (!b.box) { var r = Pen(b, a, out n, out p); n = -n; return r; }
            float best = float.MaxValue;
            n = Vector3.up;
            for (int i = 0; i < 15; i++)
            {
                var l = (i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3)));
                if (l.sqrMagnitude < 1e-6f) continue;
                l = l.normalized;
                float ca = Vector3.Dot(a.c, l), cb = Vector3.Dot(b.c, l), o = a.Extent(l) + b.Extent(l) - Math.Abs(ca - cb);
                if (o < best) { best = o; n = ca < cb ? -l : l; }
            }
            p = (a.Closest(b.c) + b.Closest(a.c)) / 2;
            return best;
        }

        // Separates dynamic body a from b (dynamic, or null for static/kinematic) and removes the approach speed.
        static void Push(Rigidbody a, Rigidbody b, Vector3 n, float depth)
        {
            float ia = 1 / a.mass, ib = b == null ? 0 : 1 / b.mass, sum = ia + ib;
            // Contacts move bodies only in position and never turn them, unlike Unity, where a
            // contact off the center of mass also changes rotation and angular velocity.
            a.position += n * (depth * ia / sum);
            if (b != null) b.position -= n * (depth * ib / sum);
            var vn = Vector3.Dot(a.velocity - (b == null ? Vector3.zero : b.velocity), n);
            if (vn >= 0) return;
            a.velocity -= n * (vn * ia / sum);
            a.rub -= vn;
            if (b != null) b.velocity += n * (vn * ib / sum);
        }

        // One fixed step (the loop calls it after FixedUpdate): gravity, motion, push-out, then contact and trigger messages.
        public static void Simulate(float step)
        {
            var cols = Live(-1, true);
            var bodies = registry.OfType<Rigidbody>().Where(b => Dyn(b) && Alive(b)).ToList();
            var steps = new int[bodies.Count];
            for (int i = 0; i < bodies.Count; i++)
            {
                var rb = bodies[i];
                if (rb.useGravity) rb.velocity += gravity * step;
                rb.rub = 0;
                steps[i] = Math.Clamp((int)MathF.Ceiling(rb.velocity.magnitude * step / 0.2f), 1, 10);
            }
            for (int k = 0; k < steps.DefaultIfEmpty().Max(); k++)
            {
                for (int i = 0; i < bodies.Count; i++) if (k < steps[i]) bodies[i].position += bodies[i].velocity * (step / steps[i]);
                for (int i = 0; i < cols.Count; i++)
                {
                    var a = cols[i];
                    if (a.c.isTrigger || !Dyn(a.rb)) continue;
                    a.c.Get(out var sa);
                    for (int j = 0; j < cols.Count; j++)
                    {
                        var b = cols[j];
                        if (b.c.isTrigger || Dyn(b.rb) && j < i || Skip(a, b)) continue;
                        var sb = b.s;
                        if (Dyn(b.rb)) b.c.Get(out sb);
                        if (!Near(sa, sb, 0)) continue;
                        var depth = Pen(sa, sb, out var n, out _);
                        if (depth <= 0) continue;
                        Push(a.rb, Dyn(b.rb) ? b.rb : null, n, depth);
                        a.c.Get(out sa);
                    }
                }
            }
            foreach (var rb in bodies) { var v = rb.velocity.magnitude; if (v > 0) rb.velocity *= Math.Max(0, 1 - Friction * rb.rub / v); }

            cols = Live(-1, true);
            var byCol = cols.ToDictionary(c => c.c);
            HashSet<(Collider, Collider)> nowTouch = new(), nowIn = new();
            var events = new List<Action>();
            for (int i = 0; i < cols.Count; i++)
            {
                var a = cols[i];
                if (a.rb == null) continue;
                for (int j = 0; j < cols.Count; j++)
                {
                    var b = cols[j];
                    if (b.rb != null && j <= i || Skip(a, b) || !Near(a.s, b.s, Skin)) continue;
                    var depth = Pen(a.s, b.s, out var n, out var p);
                    var key = a.c.GetInstanceID() < b.c.GetInstanceID() ? (a.c, b.c) : (b.c, a.c);
                    if (a.c.isTrigger || b.c.isTrigger)
                    {
                        if (depth > 0 && nowIn.Add(key) && !inside.Contains(key))
                            events.Add(() => { Send(a, "OnTriggerEnter", b.c); Send(b, "OnTriggerEnter", a.c); });
                    }
                    else if ((Dyn(a.rb) || Dyn(b.rb)) && depth > -Skin && nowTouch.Add(key) && !touching.Contains(key))
                        events.Add(() => { Send(a, "OnCollisionEnter", Hit(b, p, n)); Send(b, "OnCollisionEnter", Hit(a, p, -n)); });
                }
            }
            foreach (var (x, y) in inside)
                if (!nowIn.Contains((x, y)) && byCol.TryGetValue(x, out var a) && byCol.TryGetValue(y, out var b))
                    events.Add(() => { Send(a, "OnTriggerExit", y); Send(b, "OnTriggerExit", x); });
            touching = nowTouch;
            inside = nowIn;
            foreach (var e in events) e();
        }

        static Collision Hit(Col other, Vector3 p, Vector3 n)
        {
            var g = other.rb != null ? other.rb.gameObject : other.c.gameObject;
            return new Collision { gameObject = g, transform = g.transform, contacts = new[] { new ContactPoint { point = p } } };
        }

        static void Send(Col self, string method, object arg)
        {
            var g = self.c.gameObject;
            if (!g.destroyed) g.Message(method, arg);
            if (self.rb != null && self.rb.gameObject != g) self.rb.gameObject.Message(method, arg);
        }
    }
}
