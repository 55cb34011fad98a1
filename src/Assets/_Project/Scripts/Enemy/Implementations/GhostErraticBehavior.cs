/*
 * Moves a ghost enemy erratically. In Idle it wanders around wherever it currently is, in Chase it
 * repeatedly picks sidestep or weaving goals beside the player, and in Attack it turns to face the
 * player and lands delayed melee hits. Wander and ErraticChase share the _retarget countdown, so
 * time left over from one state carries into the other. Each strike starts in Attack and lands in
 * the DealDamage coroutine, with _isAttacking keeping strikes from overlapping.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class GhostErraticBehavior : MonoBehaviour, IEnemyBehavior
    {
        [SerializeField] private float jitterRadius  = 3f;
        [SerializeField] private float retargetEvery = 0.6f;
        [SerializeField] private float dodgeChance   = 0.4f;
        [SerializeField] private float weaveAmount   = 3f;

        private EnemyController _controller;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;
        private float _retarget;
        private float _attackCooldown;
        /// <summary>
        /// The side of the player to weave toward, +1 or −1. It flips at random, so successive
        /// goals switch sides unpredictably.
        /// </summary>
        private float _weaveSign = 1f;
        private bool _isAttacking;

        public void Initialize(EnemyController controller)
        {
            _controller = controller;
            _agent      = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
        }

        public void OnEnterState(EnemyState state)
        {
            if (state == EnemyState.Chase)
                _agent.speed = _controller.Def.MoveSpeed;
            else if (state == EnemyState.Idle)
                _agent.speed = _controller.Def.MoveSpeed * 0.5f;
            else if (state == EnemyState.Attack)
            {
                _agent.ResetPath();
                _attackCooldown = _controller.Def.AttackWindup;
            }
            else if (state == EnemyState.Dead)
            {
                _agent.ResetPath();
                StopAllCoroutines(); // a strike that is winding up never lands
            }
        }

        public void OnUpdateState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:   Wander(); break;
                case EnemyState.Chase:  ErraticChase(); break;
                case EnemyState.Attack: Attack(); break;
            }
        }

        public void OnExitState(EnemyState state) { }

        private void Wander()
        {
            _retarget -= Time.deltaTime;
            if (_retarget > 0f) return;
            // Wandering retargets on a fixed period of twice retargetEvery (1.2 s by default)
            // whether or not the agent arrived. It centres on the current position, so the ghost
            // drifts instead of staying near its spawn.
            _retarget = retargetEvery * 2f;

            Vector3 rand = Random.insideUnitSphere * _controller.Def.PatrolRadius;
            rand.y = 0f;
            if (NavMesh.SamplePosition(transform.position + rand,
                    out NavMeshHit hit, _controller.Def.PatrolRadius, NavMesh.AllAreas))
                _agent.SetDestination(hit.position);
        }

        private void ErraticChase()
        {
            _retarget -= Time.deltaTime;
            if (_retarget > 0f) return;
            // Chase goals refresh every 0.25–0.5 s, independent of retargetEvery.
            _retarget = Random.Range(0.25f, 0.5f);

            Vector3 target  = _controller.PlayerTransform.position;
            Vector3 toTarget = target - transform.position;
            toTarget.y = 0f;
            Vector3 dir = toTarget.sqrMagnitude > 0.001f
                ? toTarget.normalized
                : transform.forward;

            // Cross(up, dir) is the horizontal right-hand side of the direction to the player; for
            // dir along +Z it gives +X.
            Vector3 right = Vector3.Cross(Vector3.up, dir);

            if (Random.value < 0.5f)
                _weaveSign = -_weaveSign;

            Vector3 goal;
            // With dodgeChance 0.4, the ghost sidesteps from its own position by jitterRadius ×
            // 1.5 (4.5 units by default). Otherwise it aims 0.5 units short of the player, offset
            // sideways by weaveAmount.
            if (Random.value < dodgeChance)
                goal = transform.position + right * (_weaveSign * jitterRadius * 1.5f);
            else
                goal = target - dir * 0.5f + right * (_weaveSign * weaveAmount);

            // The search radius jitterRadius + 1.5 covers the sidestep distance. A goal with no
            // NavMesh nearby leaves the previous destination in place.
            if (NavMesh.SamplePosition(goal, out NavMeshHit hit,
                    jitterRadius + 1.5f, NavMesh.AllAreas))
                _agent.SetDestination(hit.position);
        }

        private void Attack()
        {
            // The cooldown counts down even while a strike is in flight, so AttackCooldown runs
            // from the moment the strike started; the first strike waits AttackWindup.
            _attackCooldown -= Time.deltaTime;

            Vector3 dir = _controller.PlayerTransform.position - transform.position;
            dir.y = 0f;
            if (dir != Vector3.zero)
                transform.rotation = Quaternion.Slerp(
                    transform.rotation, Quaternion.LookRotation(dir),
                    Time.deltaTime * 10f);

            if (_attackCooldown > 0f || _isAttacking)
                return;

            _attackCooldown = _controller.Def.AttackCooldown;
            _isAttacking = true;
            _animBridge?.TriggerAttack();
            Sfx.Play(SfxType.EnemyAttack);

            StartCoroutine(DealDamage());
        }

        private System.Collections.IEnumerator DealDamage()
        {
            // Damage lands 0.25 s after the swing starts, in a sphere half AttackRange in front,
            // using AttackHitRadius when positive and AttackRange otherwise.
            yield return new WaitForSeconds(0.25f);

            float hitRadius = _controller.Def.AttackHitRadius > 0f
                ? _controller.Def.AttackHitRadius
                : _controller.Def.AttackRange;

            var hits = Physics.OverlapSphere(
                transform.position + transform.forward * _controller.Def.AttackRange * 0.5f,
                hitRadius,
                LayerMask.GetMask("Player"));

            var dmg = new DamageData
            {
                Amount = _controller.ScaledDamage,
                Type   = DamageType.Physical,
                Source = gameObject
            };
            foreach (var hit in hits)
            {
                var damageable = hit.GetComponent<IDamageable>();
                damageable?.TakeDamage(dmg);
            }

            _isAttacking = false;
        }
    }
}
