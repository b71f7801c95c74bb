// Stand-in for the Unity Input System: named actions and keyboard keys that the host presses instead of a device.
// Host entry points:
//   var asset = ScriptableObject.CreateInstance<InputActionAsset>(); asset.AddActionMap("Player").AddAction("Jump");
//   InputAction.Press() / Release() / SetValue(float): IsPressed and ReadValue change at once, started/performed/canceled
//     fire at once while the action is enabled, WasPressedThisFrame / WasReleasedThisFrame are true during the next frame.
//   Keyboard.current["k"].Press() / Release(): keys by name (kKey is "k", tabKey is "tab"), same timing.
// Each game instance (EngineLoop.instance) has a keyboard of its own: FindActionMap and Keyboard.current give that instance's copy,
// and an action's callbacks run as its instance.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new();
        readonly Dictionary<object, List<InputActionMap>> copies = new();
        public InputActionMap AddActionMap(string name) { var m = new InputActionMap(name); maps.Add(m); return m; }
        List<InputActionMap> Maps() => EngineLoop.instance is not { } who ? maps
            : copies.TryGetValue(who, out var c) ? c : copies[who] = maps.ConvertAll(m => m.Copy(who));
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            Maps().Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"Cannot find action map '{nameOrId}'") : null);
    }

    public class InputActionMap
    {
        readonly List<InputAction> actions = new();
        public string name { get; }
        public InputActionMap(string name) => this.name = name;
        public InputAction AddAction(string name) { var a = new InputAction(name); actions.Add(a); return a; }
        internal InputActionMap Copy(object who)
        {
            var m = new InputActionMap(name);
            foreach (var a in actions) m.AddAction(a.name).instance = who;
            return m;
        }
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
            actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"Cannot find action '{actionNameOrId}'") : null);
    }

    public class InputAction
    {
        public struct CallbackContext { }

        readonly ButtonControl state = new();
        internal object instance;
        public string name { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;
        public InputAction(string name = null) => this.name = name;

        public void Enable() => enabled = true;
        public void Disable()
        {
            if (enabled && state.value != 0) Fire(canceled);
            enabled = false;
        }
        public bool IsPressed() => enabled && state.isPressed;
        public bool WasPressedThisFrame() => enabled && state.wasPressedThisFrame;
        public bool WasReleasedThisFrame() => enabled && state.wasReleasedThisFrame;
        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)(enabled ? state.value : 0f);

        public void Press() => SetValue(1);
        public void Release() => SetValue(0);
        public void SetValue(float value)
        {
            float old = state.value;
            state.Set(value);
            if (!enabled || old == value) return;
            if (old == 0) Fire(started);
            Fire(value != 0 ? performed : canceled);
        }

        void Fire(Action<CallbackContext> e)
        {
            var who = EngineLoop.instance;
            EngineLoop.instance = instance;
            try { e?.Invoke(new CallbackContext()); } finally { EngineLoop.instance = who; }
        }
    }

    public class Keyboard
    {
        static readonly Keyboard host = new();
        static readonly Dictionary<object, Keyboard> others = new();
        readonly Dictionary<string, KeyControl> keys = new(StringComparer.OrdinalIgnoreCase);
        public static Keyboard current => EngineLoop.instance is not { } who ? host : others.TryGetValue(who, out var k) ? k : others[who] = new();
        public KeyControl this[string key] => keys.TryGetValue(key, out var k) ? k : keys[key] = new KeyControl();
        public KeyControl kKey => this["k"];
        public KeyControl tabKey => this["tab"];
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        internal float value;
        int down = -1, up = -1;
        // The frame loop counts the frame up as it starts, so a change between frames shows in the next one.
        internal void Set(float v)
        {
            bool was = isPressed;
            value = v;
            if (isPressed != was) { if (was) up = Time.frameCount + 1; else down = Time.frameCount + 1; }
        }
        public bool isPressed => Math.Abs(value) >= 0.5f;
        public bool wasPressedThisFrame => down == Time.frameCount;
        public bool wasReleasedThisFrame => up == Time.frameCount;
        public void Press() => Set(1);
        public void Release() => Set(0);
    }

    public class KeyControl : ButtonControl { }
}
