// Stand-in for Unity's rendering types: materials, renderers, meshes with real data, cameras and effects keep state and draw nothing.
// Host entry points: new Material(name), new Mesh(), new Sprite(); Camera.main is the first enabled Camera;
//   ParticleSystem.isPlaying, VisualEffect.isPlaying, MaterialPropertyBlock.GetColor (a renderer's block after GetPropertyBlock).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// The value is ignored, unlike Unity, which sets the named exposed float on the effect.
        /// </summary>
        public void SetFloat(string name, float f) { }
    }
}

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new();
        public static int PropertyToID(string name) => ids.TryGetValue(name, out var id) ? id : ids[name] = ids.Count + 1;
    }

    public class Material : Object
    {
        internal readonly Dictionary<int, object> props = new();
        public Material(string name) => this.name = name;
        public Material(Material source) : this(source.name) { foreach (var p in source.props) props[p.Key] = p.Value; }
        public void SetInt(int nameID, int value) => props[nameID] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> props = new();
        public void SetInt(int nameID, int value) => props[nameID] = value;
        public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => props.TryGetValue(Shader.PropertyToID(name), out var c) && c is Color k ? k : default;
        internal static void CopyTo(Dictionary<int, object> from, Dictionary<int, object> to) { to.Clear(); foreach (var p in from) to[p.Key] = p.Value; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] mats = { };
        readonly HashSet<Material> own = new();
        readonly Dictionary<int, object> block = new();
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
        // Like Unity, reading materials gives this renderer its own copies of the shared ones.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++)
                    if (mats[i] != null && !own.Contains(mats[i])) own.Add(mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" });
                return (Material[])mats.Clone();
            }
            set => sharedMaterials = value;
        }
        public Material material
        {
            get => mats.Length > 0 ? materials[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties) => MaterialPropertyBlock.CopyTo(properties.props, block);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => MaterialPropertyBlock.CopyTo(block, dest.props);
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh own;
        public Mesh sharedMesh { get; set; }
        // Like Unity, mesh gives this filter its own copy of the shared mesh on first access.
        public Mesh mesh
        {
            get { if (own == null || own != sharedMesh) sharedMesh = own = sharedMesh != null ? sharedMesh.Copy() : new Mesh(); return own; }
            set => sharedMesh = own = value;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] v = { }, n = { };
        Color[] c = { };
        int[] tris = { };
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set { v = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])value.Clone(); }
        public Color[] colors { get => (Color[])c.Clone(); set => c = (Color[])value.Clone(); }
        public int[] triangles { get => (int[])tris.Clone(); set { tris = (int[])value.Clone(); RecalculateBounds(); } }
        internal Mesh Copy() => new() { name = name + " Instance", v = v, n = n, c = c, tris = tris, bounds = bounds };

        public void RecalculateBounds()
        {
            var b = new Bounds();
            if (v.Length > 0)
            {
                Vector3 lo = v[0], hi = v[0];
                foreach (var p in v) { lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p); }
                b.SetMinMax(lo, hi);
            }
            bounds = b;
        }

        // Each vertex gets the sum of the unit normals of its triangles (clockwise front faces), weighted by the corner angle.
        public void RecalculateNormals()
        {
            static Vector3 Unit(Vector3 x) { float m = x.magnitude; return m > 0 ? x / m : x; }
            var r = new Vector3[v.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                var f = Unit(Vector3.Cross(v[tris[i + 1]] - v[tris[i]], v[tris[i + 2]] - v[tris[i]]));
                for (int j = 0; j < 3; j++)
                {
                    int k = tris[i + j];
                    var dot = Vector3.Dot(Unit(v[tris[i + (j + 1) % 3]] - v[k]), Unit(v[tris[i + (j + 2) % 3]] - v[k]));
                    r[k] += f * MathF.Acos(Math.Clamp(dot, -1f, 1f));
                }
            }
            for (int i = 0; i < r.Length; i++) r[i] = Unit(r[i]);
            n = r;
        }
    }

    public sealed class Sprite : Object { }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// This gives the first active and enabled Camera of any tag, unlike Unity, which looks
        /// only for an enabled camera tagged MainCamera and gives null if there is none.
        /// </summary>
        public static Camera main => FindAll<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
    }
}
