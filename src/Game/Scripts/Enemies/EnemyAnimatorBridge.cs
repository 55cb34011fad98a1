/*
 * Passes an enemy's movement and events to its Animator. Each frame it feeds the NavMeshAgent's
 * speed into "Speed", and other scripts call the trigger methods for attack, hit and death. Both
 * components are looked up once in Awake, and the Animator may sit on a child object.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class EnemyAnimatorBridge : MonoBehaviour
    {
        /// <summary>
        /// Hashed once so the per-frame parameter calls avoid string lookups.
        /// </summary>
        private static readonly int HashSpeed = Animator.StringToHash("Speed");
        private static readonly int HashAttack = Animator.StringToHash("Attack");
        private static readonly int HashHit = Animator.StringToHash("Hit");
        private static readonly int HashDie = Animator.StringToHash("Die");

        private Animator _animator;
        private NavMeshAgent _agent;

        private void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
            _agent = GetComponent<NavMeshAgent>();
        }

        private void Update()
        {
            // Without both components the speed parameter is simply not driven.
            if (_animator == null || _agent == null)
            {
                return;
            }
            _animator.SetFloat(HashSpeed, _agent.velocity.magnitude);
        }

        public void TriggerAttack()
        {
            _animator?.SetTrigger(HashAttack);
        }

        public void TriggerHit()
        {
            _animator?.SetTrigger(HashHit);
        }

        public void TriggerDie()
        {
            // Clears any hit trigger still pending so it is not left queued alongside the death
            // trigger.
            _animator?.ResetTrigger(HashHit);
            _animator?.SetTrigger(HashDie);
        }
    }
}
