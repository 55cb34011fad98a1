/*
 * Short push on an enemy. OnApply clears the NavMeshAgent path and sets its velocity to direction
 * times force. Tick then eases that velocity linearly to zero over 0.3 s, and the effect then
 * expires. An enemy without an agent is not moved.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class KnockbackEffect : IStatusEffect
    {
        private readonly Vector3 _direction;
        private readonly float _force;
        private const float Duration = 0.3f;
        private NavMeshAgent _agent;
        private float _elapsed;

        public bool IsExpired => _elapsed >= Duration;

        public KnockbackEffect(Vector3 direction, float force)
        {
            // A zero direction falls back to world forward, so the vector is never normalized from
            // zero.
            _direction = direction == Vector3.zero ? Vector3.forward : direction.normalized;
            _force = force;
        }

        public void OnApply(EnemyController enemy)
        {
            _elapsed = 0f;
            _agent = enemy.GetComponent<NavMeshAgent>();
            if (_agent != null)
            {
                _agent.ResetPath();
                _agent.velocity = _direction * _force;
            }
        }

        public void Tick(float deltaTime)
        {
            _elapsed += deltaTime;
            // Decay velocity over time
            if (_agent != null)
                _agent.velocity = Vector3.Lerp(_direction * _force, Vector3.zero, _elapsed / Duration);
        }

        public void OnRemove(EnemyController enemy) { }
    }
}
