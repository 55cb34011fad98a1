// Stand-in for Unity's player loop: object registry, lifecycle messages by reflection, deferred Start,
// coroutines on scaled time, Instantiate (hierarchy clone with serialized fields), deferred Destroy, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static int prefabDepth;
        internal static int deferDepth;
        internal static string pendingScene;
        internal static string activeScene;
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Behaviour> _deferred = new List<Behaviour>();
        private static readonly List<CoroutineState> _coroutines = new List<CoroutineState>();
        private static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static float _fixedAccumulator;

        internal sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public float waitUntil;
            public int resumeFrame;
            public Coroutine waitFor;
            public bool done;
        }

        internal static List<GameObject> Live() => _objects.Where(o => !o.destroyed && !o.isPrefab).ToList();

        internal static List<T> ActiveComponents<T>() where T : Component =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => !c.destroyed).ToList();

        internal static void Register(GameObject go) => _objects.Add(go);

        // ---- lifecycle -------------------------------------------------------------------

        internal static void Call(Behaviour b, string method, params object[] args)
        {
            if (!(b is MonoBehaviour)) return;
            var m = FindMethod(b.GetType(), method);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if ((found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name)) != null) break;
            return _methods[(type, name)] = found;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is Behaviour b) || c.go.isPrefab) return;
            if (deferDepth > 0) _deferred.Add(b);
            else if (c.go.activeInHierarchy) Wake(b);
        }

        private static void Wake(Behaviour b)
        {
            if (b.awoken || b.destroyed) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Call(b, "OnEnable");
        }

        private static void FlushDeferred()
        {
            while (deferDepth == 0 && _deferred.Count > 0)
            {
                var b = _deferred[0];
                _deferred.RemoveAt(0);
                if (!b.destroyed && b.go.activeInHierarchy) Wake(b);
            }
        }

        private static IEnumerable<GameObject> ActiveTree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                if (child.go.activeSelf)
                    foreach (var g in ActiveTree(child.go)) yield return g;
        }

        private static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.go)));

        internal static void Activated(GameObject go)
        {
            foreach (var g in ActiveTree(go).ToList())
                foreach (var b in g.components.OfType<Behaviour>().ToList())
                {
                    if (b.destroyed || !g.activeInHierarchy) continue;
                    if (!b.awoken)
                    {
                        if (deferDepth > 0) _deferred.Add(b);
                        else Wake(b);
                    }
                    else if (b.enabled) Call(b, "OnEnable");
                }
        }

        internal static void Deactivating(GameObject go, bool wasActive)
        {
            if (!wasActive) return;
            foreach (var g in ActiveTree(go).ToList())
                foreach (var b in g.components.OfType<Behaviour>().ToList())
                {
                    if (b.awoken && b.enabled && !b.destroyed) Call(b, "OnDisable");
                    if (b is MonoBehaviour mb) StopAllCoroutines(mb);
                }
        }

        internal static void Reparented(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (wasActive && !now) Deactivating(go, true);
            else if (!wasActive && now) Activated(go);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go != null) go.dontDestroy = true;
        }

        internal static T FindObjectOfType<T>() where T : Object =>
            ActiveComponents<Component>().OfType<T>().FirstOrDefault();

        // ---- frame -------------------------------------------------------------------------

        internal static void Step(float dt)
        {
            Time.frameCount++;
            if (pendingScene != null) LoadPendingScene();
            RunStarts();
            EngineHost.ApplyInput();

            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            _fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            CallAll("Update");
            foreach (var c in ActiveComponents<Component>())
                if (!c.destroyed && c.go.activeInHierarchy) c.EngineUpdate();
            ResumeCoroutines();
            CallAll("LateUpdate");
            ProcessDestroys(false);
            EngineHost.EndFrame();
        }

        private static void RunStarts()
        {
            // Start chains that need more than eight passes leave the rest for the next frame;
            // Unity sets no such limit.
            for (int pass = 0; pass < 8; pass++)
            {
                var pending = ActiveComponents<MonoBehaviour>().Where(b => b.awoken && !b.started && b.enabled).ToList();
                if (pending.Count == 0) return;
                foreach (var b in pending)
                {
                    if (b.destroyed || !b.go.activeInHierarchy || !b.enabled) continue;
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        private static void CallAll(string method)
        {
            foreach (var g in Live())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                    if (b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy)
                        Call(b, method);
        }

        internal static void Broadcast(string method, params object[] args)
        {
            foreach (var g in Live())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                    if (b.awoken && !b.destroyed) Call(b, method, args);
        }

        // ---- scenes ------------------------------------------------------------------------

        private static void LoadPendingScene()
        {
            var name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var root in Live().Where(g => g.transform.parent == null && !g.dontDestroy))
                DestroyNow(root);
            activeScene = name;
            Deferred(build);
        }

        internal static void Deferred(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            FlushDeferred();
        }

        // ---- instantiate ---------------------------------------------------------------------

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? ((Component)(Object)original).go;
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            Deferred(() =>
            {
                root = CloneTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c) CopyFields(c, pair.Value, map);
                root.name = source.name + "(Clone)";
                root.transform.SetParent(parent, false);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            });
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (src.transform.GetType() != typeof(Transform)) go.AddComponent(src.transform.GetType());
            map[src] = go;
            map[src.transform] = go.transform;
            if (!src.activeSelf) go.SetActive(false);
            foreach (var c in src.components.Skip(1).Where(c => !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                ComponentAdded(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
                CloneTree(child.go, map).transform.SetParent(go.transform, false);
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(dst, MapValue(f.GetValue(src), map));
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            // Every field of a type from this assembly counts as serialized, private ones
            // included, apart from the exclusions above. Unity copies only public or
            // SerializeField fields.
            if (f.DeclaringType.Assembly == typeof(Engine).Assembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                // The clone gets a fresh, empty event, so listeners set on the original are not
                // carried over. Unity's Instantiate copies persistent listeners.
                case Events.UnityEventBase e:
                    return Activator.CreateInstance(e.GetType());
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(MapValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsClass && type != typeof(string) && type.IsSerializable)
            {
                var clone = Activator.CreateInstance(type, true);
                CopyFields(value, clone, map);
                return clone;
            }
            return value;
        }

        // ---- destroy -------------------------------------------------------------------------

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            _destroyQueue.Add((obj, delay > 0f ? Time.time + delay : float.MinValue));
        }

        internal static void ProcessDestroys(bool all)
        {
            var due = _destroyQueue.Where(d => all || d.at <= Time.time).ToList();
            _destroyQueue.RemoveAll(d => due.Contains(d));
            foreach (var (obj, _) in due)
            {
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c && !c.destroyed) DestroyComponent(c);
                else obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            var go = c.go;
            if (c is Behaviour b && b.awoken)
            {
                if (b.enabled && go.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            c.destroyed = true;
            go.components.Remove(c);
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            Deactivating(go, go.activeInHierarchy);
            var tree = Tree(go).ToList();
            foreach (var g in tree)
                foreach (var b in g.components.OfType<Behaviour>().ToList())
                    if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
            go.transform.parent?.children.Remove(go.transform);
            foreach (var g in tree)
            {
                foreach (var c in g.components)
                {
                    if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    c.destroyed = true;
                }
                g.destroyed = true;
                _objects.Remove(g);
            }
        }

        internal static void Reset()
        {
            foreach (var root in Live().Where(g => g.transform.parent == null)) DestroyNow(root);
            _objects.Clear();
            _deferred.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            scenes.Clear();
            pendingScene = activeScene = null;
            _fixedAccumulator = 0f;
            Time.time = 0f;
            Time.timeScale = 1f;
            Physics.Clear();
        }

        // ---- coroutines ----------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var state = new CoroutineState { owner = owner };
            state.stack.Push(routine);
            _coroutines.Add(state);
            Advance(state);
            return new Coroutine { state = state };
        }

        internal static void StopCoroutine(Coroutine routine)
        {
            if (routine?.state != null) routine.state.done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in _coroutines.Where(c => c.owner == (object)owner)) c.done = true;
        }

        private static void Advance(CoroutineState state)
        {
            while (!state.done)
            {
                if (state.stack.Count == 0)
                {
                    state.done = true;
                    return;
                }
                var top = state.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    state.done = true;
                    return;
                }
                if (!moved)
                {
                    state.stack.Pop();
                    continue;
                }
                state.resumeFrame = Time.frameCount + 1;
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        state.waitUntil = Time.time + wait.seconds;
                        return;
                    case IEnumerator nested:
                        state.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        state.waitFor = other;
                        return;
                    default:
                        return;
                }
            }
        }

        private static void ResumeCoroutines()
        {
            foreach (var state in _coroutines.ToList())
            {
                if (!state.done && (state.owner.destroyed || !state.owner.go.activeInHierarchy)) state.done = true;
                if (state.done || Time.frameCount < state.resumeFrame || Time.time < state.waitUntil) continue;
                if (state.waitFor != null && !state.waitFor.state.done) continue;
                state.waitFor = null;
                state.waitUntil = 0f;
                Advance(state);
            }
            _coroutines.RemoveAll(c => c.done);
        }
    }
}
