/*
 * Drives a basic melee enemy. In Idle it patrols points around its spawn position, in Chase it
 * paths straight to the player, and in Attack it stops, turns toward the player and strikes on a
 * cooldown. The controller calls Initialize once, then OnEnterState on transitions and
 * OnUpdateState each frame. Each strike starts in UpdateAttack and lands in the DealMeleeDamage
 * coroutine, with _isAttacking keeping strikes from overlapping.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class MeleeChaserBehavior : MonoBehaviour, IEnemyBehavior
    {
        private EnemyController _controller;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;
        private float _attackCooldown;
        private float _patrolTimer;
        /// <summary>
        /// Fixed in Initialize, so patrol stays around where the enemy was at that moment.
        /// </summary>
        private Vector3 _patrolCenter;
        private bool _isAttacking;

        public void Initialize(EnemyController controller)
        {
            _controller = controller;
            _agent      = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
            _patrolCenter = transform.position;
        }

        public void OnEnterState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:
                    _agent.speed    = _controller.Def.MoveSpeed * 0.4f;
                    _patrolTimer    = 0f;
                    break;
                case EnemyState.Chase:
                    _agent.speed = _controller.Def.MoveSpeed;
                    break;
                case EnemyState.Attack:
                    _agent.ResetPath();
                    // Zeroing velocity as well as clearing the path stops the agent immediately
                    // instead of letting it coast into the player.
                    _agent.velocity = Vector3.zero;
                    // The first strike waits AttackWindup; later strikes use AttackCooldown.
                    _attackCooldown = _controller.Def.AttackWindup;
                    break;
                case EnemyState.Dead:
                    _agent.ResetPath();
                    StopAllCoroutines(); // a strike that is winding up never lands
                    break;
            }
        }

        public void OnUpdateState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:
                    UpdatePatrol();
                    break;
                case EnemyState.Chase:
                    UpdateChase();
                    break;
                case EnemyState.Attack:
                    UpdateAttack();
                    break;
            }
        }

        public void OnExitState(EnemyState state) { }

        private void UpdatePatrol()
        {
            // A new point is chosen only once the agent has no path or is within 0.1 of its
            // stopping distance, then after a 3–5 s wait. Entering Idle zeroes the wait, so the
            // first pick is immediate.
            if (_agent.hasPath &&
                _agent.remainingDistance > _agent.stoppingDistance + 0.1f) return;

            _patrolTimer -= Time.deltaTime;
            if (_patrolTimer > 0f) return;

            _patrolTimer = Random.Range(3f, 5f);
            Vector3 randomDir = Random.insideUnitSphere * _controller.Def.PatrolRadius;
            randomDir.y = 0f;
            // Zeroing y keeps the point on the spawn's height plane. SamplePosition then snaps it
            // to the NavMesh within PatrolRadius, and on failure the enemy stays put until the
            // next timer.
            Vector3 target = _patrolCenter + randomDir;

            if (NavMesh.SamplePosition(target, out NavMeshHit hit,
                    _controller.Def.PatrolRadius, NavMesh.AllAreas))
                _agent.SetDestination(hit.position);
        }

        private void UpdateChase()
        {
            // The destination is reissued every frame so the path follows a moving player.
            _agent.SetDestination(_controller.PlayerTransform.position);
        }

        private void UpdateAttack()
        {
            FacePlayer();

            _attackCooldown -= Time.deltaTime;
            // The cooldown keeps ticking during a pending strike, so AttackCooldown is measured
            // from the strike's start. For example, a cooldown of 1.2 gives a strike about every
            // 1.2 s while the player stays in range.
            if (_attackCooldown > 0f || _isAttacking)
                return;

            _attackCooldown = _controller.Def.AttackCooldown;
            _isAttacking = true;
            _animBridge?.TriggerAttack();
            Sfx.Play(SfxType.EnemyAttack);
            StartCoroutine(DealMeleeDamage());
        }

        private void FacePlayer()
        {
            Vector3 dir = (_controller.PlayerTransform.position - transform.position).normalized;
            dir.y = 0f;
            // The zero check avoids LookRotation on a zero vector when the player is directly
            // above the enemy or at its position. The Slerp at rate 10 turns gradually instead of
            // snapping.
            if (dir != Vector3.zero)
                transform.rotation = Quaternion.Slerp(transform.rotation,
                    Quaternion.LookRotation(dir), Time.deltaTime * 10f);
        }

        private System.Collections.IEnumerator DealMeleeDamage()
        {
            // The 0.3 s delay lets the swing play before damage is checked, in a sphere half
            // AttackRange ahead using AttackHitRadius when positive and AttackRange otherwise.
            yield return new WaitForSeconds(0.3f);

            float hitRadius = _controller.Def.AttackHitRadius > 0f
                ? _controller.Def.AttackHitRadius
                : _controller.Def.AttackRange;

            int playerMask = LayerMask.GetMask("Player");
            var hits = Physics.OverlapSphere(
                transform.position + transform.forward * _controller.Def.AttackRange * 0.5f,
                hitRadius, playerMask);

            var dmg = new DamageData
            {
                Amount  = _controller.ScaledDamage,
                Type    = DamageType.Physical,
                Source  = gameObject
            };

            foreach (var hit in hits)
            {
                IDamageable damageable = hit.GetComponent<IDamageable>();
                damageable?.TakeDamage(dmg);
            }
            _isAttacking = false;
        }
    }
}
