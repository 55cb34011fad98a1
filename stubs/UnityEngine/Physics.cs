// Stand-in for Unity physics: sphere colliders, OverlapSphere, SphereCast, trigger enter/exit and a Rigidbody
// that moves by velocity and MovePosition; plus the flat NavMesh and NavMeshAgent of UnityEngine.AI.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal abstract Vector3 WorldCenter { get; }
        internal abstract float WorldRadius { get; }
        internal bool Live => enabled && !destroyed && go.activeInHierarchy;
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 WorldCenter => transform.TransformPoint(center);

        internal override float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public bool isKinematic;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>
        /// The transform moves at once, whereas Unity applies MovePosition during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 target) => transform.position = target;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        private static List<Collider> Colliders() =>
            Engine.ActiveComponents<Collider>().Where(c => c.enabled).ToList();

        private static bool InMask(Collider c, int mask) => (mask & (1 << c.go.layer)) != 0;

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
            Colliders().Where(c => InMask(c, layerMask) && Vector3.Distance(c.WorldCenter, position) <= radius + c.WorldRadius).ToArray();

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default;
            var dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var c in Colliders().Where(c => InMask(c, layerMask)))
            {
                var toCenter = c.WorldCenter - origin;
                float along = Vector3.Dot(toCenter, dir);
                float reach = radius + c.WorldRadius;
                float perpSqr = toCenter.sqrMagnitude - along * along;
                if (perpSqr > reach * reach) continue;
                // A collider that already overlaps the starting sphere hits at distance 0, while
                // Unity's SphereCast skips such colliders; the hit also carries only the collider,
                // with no point, normal or distance.
                float distance = Mathf.Max(0f, along - Mathf.Sqrt(reach * reach - perpSqr));
                if (distance > maxDistance || along < -reach || distance >= best) continue;
                best = distance;
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider != null;
        }

        internal static void Simulate(float dt)
        {
            // Bodies move by velocity alone, with none of the gravity, drag or solid collision
            // response of Unity's Rigidbody.
            foreach (var rb in Engine.ActiveComponents<Rigidbody>())
                if (!rb.isKinematic && !rb.destroyed && rb.linearVelocity != Vector3.zero)
                    rb.transform.position += rb.linearVelocity * dt;

            var cols = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a.go == b.go) continue;
                    if (Vector3.Distance(a.WorldCenter, b.WorldCenter) <= a.WorldRadius + b.WorldRadius) now.Add((a, b));
                }

            var previous = _touching;
            _touching = now;
            // Only enter and exit messages are sent; Unity also sends OnTriggerStay on each step
            // while a pair overlaps.
            foreach (var (a, b) in now.Where(p => !previous.Contains(p)).ToList())
                Send(a, b, "OnTriggerEnter");
            foreach (var (a, b) in previous.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList())
                Send(a, b, "OnTriggerExit");
        }

        private static void Send(Collider a, Collider b, string message)
        {
            foreach (var mb in a.go.components.OfType<MonoBehaviour>().Where(m => m.awoken).ToList())
                if (!b.destroyed) Engine.Call(mb, message, b);
            foreach (var mb in b.go.components.OfType<MonoBehaviour>().Where(m => m.awoken).ToList())
                if (!a.destroyed) Engine.Call(mb, message, a);
        }

        internal static void Clear() => _touching.Clear();
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    // A flat walkable plane at y = 0.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// areaMask is ignored, and any point within maxDistance of y = 0 succeeds.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            var onMesh = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
            bool found = Mathf.Abs(sourcePosition.y) <= maxDistance;
            hit = found ? new NavMeshHit { position = onMesh } : default;
            return found;
        }
    }

    // Walks straight to its destination at its speed; without a path it drifts by its velocity, slowing by acceleration.
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8f;
        public float stoppingDistance;
        private Vector3 _destination;
        private Vector3 _velocity;
        private bool _hasPath;

        public bool hasPath => _hasPath;
        public Vector3 destination { get => _destination; set => SetDestination(value); }

        public float remainingDistance
        {
            get
            {
                if (!_hasPath) return 0f;
                var d = _destination - transform.position;
                d.y = 0f;
                return d.magnitude;
            }
        }

        public Vector3 velocity
        {
            get => _velocity;
            set => _velocity = value;
        }

        public bool SetDestination(Vector3 target)
        {
            if (!enabled) throw new InvalidOperationException("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
            _destination = target;
            _hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            _hasPath = false;
            _velocity = Vector3.zero;
        }

        internal override void EngineUpdate()
        {
            if (!enabled) return;
            float dt = Time.deltaTime;
            if (_hasPath)
            {
                float dist = remainingDistance;
                if (dist <= stoppingDistance || dt <= 0f)
                {
                    _velocity = Vector3.zero;
                    return;
                }
                var dir = _destination - transform.position;
                dir.y = 0f;
                dir = dir.normalized;
                // The agent moves at full speed at once, with acceleration used only when
                // drifting, whereas Unity's agent speeds up by acceleration and steers around
                // obstacles.
                float step = Mathf.Min(speed * dt, dist - stoppingDistance);
                transform.position += dir * step;
                _velocity = dir * (step / dt);
                transform.rotation = Quaternion.LookRotation(dir);
            }
            else if (_velocity != Vector3.zero)
            {
                transform.position += _velocity * dt;
                _velocity = Vector3.MoveTowards(_velocity, Vector3.zero, acceleration * dt);
            }
        }
    }
}
