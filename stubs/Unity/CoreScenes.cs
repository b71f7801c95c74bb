// Stand-in for the Unity engine's scene management: scenes are builder callbacks the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also reports progress and raises a completed event; this stub has
        /// only isDone, which turns true when ProcessPending runs the load.
        /// </summary>
        public bool isDone { get; private set; }
        internal void Finish() => isDone = true;
        internal static AsyncOperation Done() { var o = new AsyncOperation(); o.Finish(); return o; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        public string name { get; internal set; }
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    // The host registers builders; a load requested now happens at the start of the next EngineLoop.Frame.
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new();
        static readonly Queue<(string, LoadSceneMode, AsyncOperation)> queue = new();
        static Scene active;
        static int handles;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static void RegisterScene(string name, Action build) => builders[name] = build;
        /// <summary>
        /// Before any load this returns the default Scene (handle 0, null name), whereas Unity
        /// always has an active scene.
        /// </summary>
        public static Scene GetActiveScene() => active;
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered.");
                return null;
            }
            var op = new AsyncOperation();
            queue.Enqueue((name, mode, op));
            return op;
        }

        internal static void ProcessPending()
        {
            while (queue.TryDequeue(out var q))
            {
                var (name, mode, op) = q;
                var scene = new Scene { name = name, handle = ++handles };
                var old = active;
                foreach (var g in GameObject.allLive.Where(g => g.transform.parent is null && !g.dontDestroy)) EngineLoop.DestroyNow(g);
                active = scene;
                EngineLoop.Build(builders[name]);
                op.Finish();
                activeSceneChanged?.Invoke(old, scene);
                sceneLoaded?.Invoke(scene, mode);
            }
        }

        internal static void ResetState()
        {
            queue.Clear();
            active = default;
        }
    }
}
