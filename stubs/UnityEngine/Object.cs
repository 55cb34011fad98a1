// Stand-in for UnityEngine.Object, ScriptableObject, the inspector attributes and small engine
// services (Debug, Time, Application, PlayerPrefs, Resources, LayerMask): only the members the game code calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Clone(original, parent, position, rotation);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);
        public static T FindObjectOfType<T>() where T : Object => Engine.FindObjectOfType<T>();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject =>
            (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal Engine.CoroutineState state; }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    /// <summary>
    /// Header, Tooltip and Range throw away their arguments here, while Unity's versions keep them
    /// in public fields such as header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Log(message?.ToString());
        /// <summary>
        /// The context object is ignored; in Unity it marks which object the editor highlights when
        /// the message is selected.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => EngineHost.Log("[Warning] " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => EngineHost.Log("[Error] " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => EngineHost.Log("[Exception] " + exception);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        /// <summary>
        /// Saved data goes to a folder under the system temp directory, not to Unity's per-platform
        /// persistent data folder.
        /// </summary>
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "PriroRex");
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    /// <summary>
    /// Only int values exist here, kept in one JSON file and written to disk only by Save; Unity's
    /// PlayerPrefs also stores floats and strings and can delete keys.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        private static Dictionary<string, int> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, int>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Forget() => _values = null;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Only TextAsset files ending in .json, .txt or .bytes load here, and any other type
            // gives null, while Unity loads every asset type and accepts more text extensions.
            if (typeof(T) != typeof(TextAsset)) return null;
            foreach (var ext in new[] { ".json", ".txt", ".bytes" })
            {
                var file = Path.Combine(EngineHost.ResourcesPath, path + ext);
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
            }
            return null;
        }
    }

    public struct LayerMask
    {
        internal static readonly string[] Names = new string[32];

        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
