// Stand-in for the Input System: action assets, maps and actions whose values and presses the host sets
// (EngineHost.SetValue / Perform), and a keyboard whose keys the host presses (EngineHost.PressKey).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();

        /// <summary>
        /// Maps here are matched only by exact, case-sensitive name, whereas the Input System also
        /// matches an ID and ignores case.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            maps.FirstOrDefault(m => m.name == nameOrId)
            ?? (throwIfNotFound ? throw new ArgumentException($"Cannot find action map '{nameOrId}'") : (InputActionMap)null);
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> actions = new List<InputAction>();
        public string name { get; internal set; }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
            actions.FirstOrDefault(a => a.name == actionNameOrId)
            ?? (throwIfNotFound ? throw new ArgumentException($"Cannot find action '{actionNameOrId}'") : (InputAction)null);
    }

    public sealed class InputAction
    {
        internal object value;
        public string name { get; internal set; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public T ReadValue<T>() where T : struct => enabled && value is T v ? v : default;

        internal void Perform()
        {
            if (enabled) performed?.Invoke(new CallbackContext());
        }

        public struct CallbackContext { }
    }

    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            var map = new InputActionMap { name = name };
            asset.maps.Add(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name)
        {
            var action = new InputAction { name = name };
            map.actions.Add(action);
            return action;
        }
    }

    public sealed class Keyboard
    {
        /// <summary>
        /// This is never null here, whereas in the Input System it is null when no keyboard is
        /// connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        internal readonly Dictionary<string, KeyControl> keys = new Dictionary<string, KeyControl>();

        internal KeyControl Key(string name) => keys.TryGetValue(name, out var k) ? k : keys[name] = new KeyControl();
        public KeyControl eKey => Key("e");
        public KeyControl escapeKey => Key("escape");
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public sealed class KeyControl
    {
        public bool wasPressedThisFrame { get; internal set; }
    }
}
