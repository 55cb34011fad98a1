// Stand-in for Unity's built-in components that the game touches: renderers, lights, camera, canvas,
// Animator (parameters are kept), ParticleSystem (plays for its duration, honours its stop action), AudioSource (records what it plays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        private List<Vector3> _positions = new List<Vector3>();

        public int positionCount
        {
            get => _positions.Count;
            set
            {
                while (_positions.Count < value) _positions.Add(Vector3.zero);
                if (_positions.Count > value) _positions.RemoveRange(value, _positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public enum LightType { Spot, Directional, Point }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main =>
            Engine.Live().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public sealed class Canvas : Behaviour { }

    /// <summary>
    /// Only parameter values are stored and no state machine runs here, so a trigger stays set
    /// until ResetTrigger. In Unity, a transition that uses a trigger consumes it.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<int, float> _values = new Dictionary<int, float>();
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char ch in name) hash = (hash ^ ch) * 16777619;
                return hash;
            }
        }

        public void SetBool(int id, bool value) => _values[id] = value ? 1f : 0f;
        public void SetFloat(int id, float value) => _values[id] = value;
        public void SetTrigger(int id) => _values[id] = 1f;
        public void ResetTrigger(int id) => _values[id] = 0f;
        public bool GetBool(int id) => _values.TryGetValue(id, out var v) && v != 0f;
        public float GetFloat(int id) => _values.TryGetValue(id, out var v) ? v : 0f;
    }

    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public sealed class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public ParticleSystemStopAction stopAction;
        public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
        [NonSerialized] private float _elapsed;
        [NonSerialized] private bool _stopped;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) => _ps = ps;
            public ParticleSystemStopAction stopAction { get => _ps.stopAction; set => _ps.stopAction = value; }
            public ParticleSystemScalingMode scalingMode { get => _ps.scalingMode; set => _ps.scalingMode = value; }
            public bool loop { get => _ps.loop; set => _ps.loop = value; }
            public float duration { get => _ps.duration; set => _ps.duration = value; }
        }

        /// <summary>
        /// Both arguments are ignored here, and the stop action runs at once. Unity applies the
        /// stop action only after the remaining particles have died.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            if (_stopped) return;
            _stopped = true;
            if (stopAction == ParticleSystemStopAction.Destroy) Object.Destroy(gameObject);
            else if (stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
        }

        internal override void EngineUpdate()
        {
            if (_stopped || loop) return;
            _elapsed += Time.deltaTime;
            if (_elapsed >= duration) Stop();
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] private bool _playing;

        /// <summary>
        /// Here it stays true after Play until Stop is called. In Unity it turns false once a
        /// non-looping clip ends.
        /// </summary>
        public bool isPlaying => _playing;

        public void Play()
        {
            _playing = true;
            EngineHost.Played.Add((this, clip, volume));
        }

        public void Stop() => _playing = false;

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) =>
            EngineHost.Played.Add((this, oneShot, volume * volumeScale));
    }
}
