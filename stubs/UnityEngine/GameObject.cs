// Stand-in for GameObject, Component, Behaviour, MonoBehaviour and Transform: hierarchy, active state,
// tags and layers, components (RequireComponent honoured); the lifecycle itself runs in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isPrefab;
        [NonSerialized] internal bool dontDestroy;
        private bool _activeSelf = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isPrefab = Engine.prefabDepth > 0;
            AddComponent(typeof(Transform));
            Engine.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && !isPrefab && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            if (!value) Engine.Deactivating(this, was);
            _activeSelf = value;
            if (value && activeInHierarchy) Engine.Activated(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent is read here, so a second or third
            // required type is never added, whereas Unity adds all three.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!type.IsAssignableFrom(req.m_Type0) && GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract)
                    AddComponent(req.m_Type0);

            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform t && components.Count > 0)
            {
                var old = transform;
                t.CopyTransform(old);
                components[0] = t;
                old.destroyed = true;
                return t;
            }
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go._activeSelf) return;
            foreach (var c in go.components)
                if (!c.destroyed && c is T t) result.Add(t);
            foreach (var child in go.transform.children)
                Collect(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent(typeof(T)) is T found) return found;
            return default;
        }

        /// <summary>
        /// An undefined tag just finds nothing and gives null in this stub, whereas Unity throws a
        /// UnityException saying the tag is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            Engine.Live().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject _gameObject;

        public GameObject gameObject
        {
            get => destroyed ? throw new MissingReferenceException(GetType().Name) : _gameObject;
            internal set => _gameObject = value;
        }

        internal GameObject go => _gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => _gameObject?.name; set => _gameObject.name = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        // Per-frame work of built-in components (agents, particles, camera), run by Engine after Update.
        internal virtual void EngineUpdate() { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string type) : base($"The object of type '{type}' has been destroyed but you are still trying to access it.") { }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && go.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] private Transform _parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasActive = go.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (newParent != null && newParent.go.isPrefab) go.isPrefab = true;
            Engine.Reparented(go, wasActive);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        /// <summary>
        /// Only direct children whose name matches exactly are found here; a path such as "a/b"
        /// finds nothing, whereas Unity's Transform.Find follows slash-separated paths down the
        /// hierarchy.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        internal void CopyTransform(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            _parent = other._parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (var c in children) c._parent = this;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMax = Vector2.one;
    }
}
