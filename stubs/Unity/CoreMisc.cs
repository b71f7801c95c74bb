// Stand-in for the Unity engine's small services: attributes, Debug, Gizmos, Cursor, Application, PlayerPrefs, Resources, UnityEvents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    /// <summary>
    /// Header text is dropped here, while Unity's HeaderAttribute keeps it in a readonly header
    /// field; RangeAttribute below likewise drops its min and max, which Unity keeps in readonly
    /// fields.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : PropertyAttribute { }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type type) => types = new[] { type };
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public static class Debug
    {
        static void Write(string kind, object msg, Object ctx) =>
            Console.Error.WriteLine($"[{kind}] {msg}{(ctx is null ? "" : $" ({ctx.name})")}");
        public static void Log(object message) => Write("Log", message, null);
        public static void LogWarning(object message) => Write("Warning", message, null);
        public static void LogError(object message) => Write("Error", message, null);
        public static void LogError(object message, Object context) => Write("Error", message, context);
        public static void LogException(Exception exception) => Write("Exception", exception, null);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception, context);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing, unlike Unity, where this draws a wireframe sphere in the Scene view while
        /// gizmos are drawn.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum CursorLockMode { None, Locked }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        // The game's version: GAME_VERSION, else "1.0"; the host may set it.
        public static string version { get; set; } = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0";
        public static void Quit() { PlayerPrefs.Save(); EngineLoop.quitRequested = true; }
    }

    public static class Resources
    {
        /// <summary>
        /// Returns an already finished operation and frees nothing, whereas Unity unloads the
        /// assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();
    }

    // Kept in memory, written by Save() to UNITY_PLAYERPREFS_PATH (default ~/.config/Bladesmiths/playerprefs),
    // read back lazily on first use (again after EngineLoop.Reset).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string Path => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH") is { Length: > 0 } p ? p
            : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Bladesmiths", "playerprefs");
        static Dictionary<string, object> P
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new();
                if (File.Exists(Path))
                    foreach (var line in File.ReadAllLines(Path))
                    {
                        var f = line.Split('\t');
                        if (f.Length != 3) continue;
                        var key = Uri.UnescapeDataString(f[1]);
                        var inv = CultureInfo.InvariantCulture;
                        prefs[key] = f[0] switch { "i" => int.Parse(f[2], inv), "f" => float.Parse(f[2], inv), _ => (object)Uri.UnescapeDataString(f[2]) };
                    }
                return prefs;
            }
        }
        internal static void ResetMemory() => prefs = null;
        public static void Save()
        {
            var dir = System.IO.Path.GetDirectoryName(Path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllLines(Path, P.Select(kv => kv.Value switch
            {
                int i => $"i\t{Uri.EscapeDataString(kv.Key)}\t{i.ToString(CultureInfo.InvariantCulture)}",
                float x => $"f\t{Uri.EscapeDataString(kv.Key)}\t{x.ToString("R", CultureInfo.InvariantCulture)}",
                _ => $"s\t{Uri.EscapeDataString(kv.Key)}\t{Uri.EscapeDataString((string)kv.Value)}",
            }));
        }
        public static bool HasKey(string key) => P.ContainsKey(key);
        public static void DeleteKey(string key) => P.Remove(key);
        public static void SetInt(string key, int value) => P[key] = value;
        public static void SetFloat(string key, float value) => P[key] = value;
        public static void SetString(string key, string value) => P[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => P.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => P.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => P.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Serialization { static class Namespace { } }
namespace Unity.Mathematics { static class Namespace { } }

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> calls = new();
        internal void Add(Delegate d) => calls.Add(d);
        internal Delegate[] Calls() => calls.ToArray();
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        /// <summary>
        /// Only listeners added in code are called here; Unity's Invoke also calls the persistent
        /// listeners set up on the serialized event, and Unity offers RemoveListener and
        /// RemoveAllListeners, which this stub lacks.
        /// </summary>
        public void Invoke() { foreach (UnityAction c in Calls()) c(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls()) c(arg0); }
    }
}
