/*
 * Slows an enemy for a set time. On apply it multiplies both the NavMeshAgent speed and the child
 * Animator speed by (1 − slowPercent). On removal it restores the values it saved.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class SlowEffect : IStatusEffect
    {
        private readonly float _slowPercent;
        private readonly float _duration;
        private float _elapsed;
        private NavMeshAgent _agent;
        private Animator _animator;
        private float _originalSpeed;
        private float _originalAnimatorSpeed;

        public bool IsExpired => _elapsed >= _duration;

        public SlowEffect(float slowPercent, float duration)
        {
            // A fraction, not a percentage: 0.3 turns agent speed 3 into 2.1.
            _slowPercent = slowPercent;
            _duration = duration;
        }

        public void OnApply(EnemyController enemy)
        {
            _elapsed = 0f;
            _agent = enemy.GetComponent<NavMeshAgent>();
            _animator = enemy.GetComponentInChildren<Animator>();

            if (_agent != null)
            {
                // OnRemove writes back this saved value instead of dividing back out, so any speed
                // change made while slowed is overwritten on removal.
                _originalSpeed = _agent.speed;
                _agent.speed *= (1f - _slowPercent);
            }
            if (_animator != null)
            {
                _originalAnimatorSpeed = _animator.speed;
                _animator.speed *= (1f - _slowPercent);
            }
        }

        public void Tick(float deltaTime) => _elapsed += deltaTime;

        public void OnRemove(EnemyController enemy)
        {
            if (_agent != null)
                _agent.speed = _originalSpeed;
            if (_animator != null)
                _animator.speed = _originalAnimatorSpeed;
        }
    }
}
