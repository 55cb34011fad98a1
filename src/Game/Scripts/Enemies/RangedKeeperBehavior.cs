/*
 * Enemy behaviour for a ranged shooter. While idle it patrols near its spawn point at reduced
 * speed. In Chase it repositions to stay at range from the player, and in Attack it also fires
 * projectiles on the definition's cooldown. EnemyController calls Initialize once, then
 * OnEnterState on each transition and OnUpdateState every frame.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class RangedKeeperBehavior : MonoBehaviour, IEnemyBehavior
    {
        [SerializeField] private GameObject projectilePrefab;
        [SerializeField] private Transform projectileSpawnPoint;

        /// <summary>
        /// Together with TooCloseDistance this sets a hold band of 3 to 9 units, since moving in
        /// starts only past PreferredDistance + 3.
        /// </summary>
        private const float PreferredDistance = 6f;
        private const float TooCloseDistance = 3f;

        private EnemyController _controller;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;
        private float _attackCooldown;
        private float _patrolTimer;
        private Vector3 _patrolCenter;

        public void Initialize(EnemyController controller)
        {
            _controller = controller;
            _agent = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
            // Patrol points are chosen around where this enemy stood when initialized.
            _patrolCenter = transform.position;
        }

        public void OnEnterState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:
                    // Idle movement is 40% of move speed; clearing the timer lets a new patrol
                    // point be picked once the agent has no path left.
                    _agent.speed = _controller.Def.MoveSpeed * 0.4f;
                    _patrolTimer = 0f;
                    break;
                case EnemyState.Chase:
                case EnemyState.Attack:
                    _agent.speed = _controller.Def.MoveSpeed;
                    break;
                case EnemyState.Dead:
                    // Called while the agent is still enabled, since EnemyController disables it
                    // only after the Dead transition.
                    _agent.ResetPath();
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
                    UpdateRangedMove();
                    break;
                case EnemyState.Attack:
                    UpdateRangedMove();
                    TryShoot();
                    break;
            }
        }

        public void OnExitState(EnemyState state) { }

        private void UpdatePatrol()
        {
            // While the patrol path still has more than stopping distance plus 0.1 left, the timer
            // does not tick, so each pause starts on arrival.
            if (_agent.hasPath && _agent.remainingDistance > _agent.stoppingDistance + 0.1f)
            {
                return;
            }

            _patrolTimer -= Time.deltaTime;
            if (_patrolTimer > 0f)
            {
                return;
            }

            // Gives a 3 to 5 second pause at each point.
            _patrolTimer = Random.Range(3f, 5f);
            Vector3 offset = Random.insideUnitSphere * _controller.Def.PatrolRadius;
            offset.y = 0f;

            // If no NavMesh point lies within PatrolRadius, no destination is set and the timer
            // has still restarted.
            if (NavMesh.SamplePosition(_patrolCenter + offset, out NavMeshHit hit, _controller.Def.PatrolRadius, NavMesh.AllAreas))
            {
                _agent.SetDestination(hit.position);
            }
        }

        private void UpdateRangedMove()
        {
            Transform player = _controller.PlayerTransform;
            // PlayerTransform is not null here because EnemyController only passes Chase and
            // Attack while the player exists.
            float dist = Vector3.Distance(transform.position, player.position);

            if (dist < TooCloseDistance)
            {
                // Back away to preferred distance
                Vector3 away = (transform.position - player.position).normalized * PreferredDistance;
                // At 2 units from the player the target lies about 8 units from the player.
                if (NavMesh.SamplePosition(transform.position + away, out NavMeshHit hit, PreferredDistance, NavMesh.AllAreas))
                {
                    _agent.SetDestination(hit.position);
                }
            }
            else if (dist > PreferredDistance + 3f)
            {
                // Move toward preferred distance
                Vector3 toward = player.position + (transform.position - player.position).normalized * PreferredDistance;
                // From 12 units away the enemy walks to the point 6 units from the player.
                _agent.SetDestination(toward);
            }
            else
            {
                // At good range — hold position and face player
                _agent.ResetPath();
                Vector3 lookDir = (player.position - transform.position).normalized;
                lookDir.y = 0f;
                if (lookDir != Vector3.zero)
                {
                    // At 60 fps the turn factor is about 0.13 of the remaining angle per frame.
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookDir), Time.deltaTime * 8f);
                }
            }
        }

        private void TryShoot()
        {
            // The cooldown starts at 0, so the first Attack frame fires at once.
            _attackCooldown -= Time.deltaTime;
            if (_attackCooldown > 0f)
            {
                return;
            }
            // The cooldown resets and the animation plays even when no projectile prefab is set.
            _attackCooldown = _controller.Def.AttackCooldown;
            _animBridge?.TriggerAttack();
            if (projectilePrefab == null)
            {
                return;
            }
            Vector3 spawn = projectileSpawnPoint != null ? projectileSpawnPoint.position : transform.position + Vector3.up * 1f;
            // Aims half a unit above the player's pivot.
            Vector3 dir = (_controller.PlayerTransform.position + Vector3.up * 0.5f - spawn).normalized;
            GameObject go = Instantiate(projectilePrefab, spawn, Quaternion.LookRotation(dir));
            Projectile proj = go.GetComponent<Projectile>();
            // ScaledDamage includes the difficulty multiplier.
            proj?.Initialize(dir, _controller.ScaledDamage);
            Sfx.Play(SfxType.ArrowShot);
        }
    }
}
