/*
 * Enemy behaviour for a ranged caster that also summons minions. While idle it wanders near its
 * spawn point at reduced speed. In Chase and Attack it backs off when closer than 3 units, walks
 * in to about 6 when farther than 9, and holds and turns toward the player in between. Only Attack
 * fires projectiles on the definition's cooldown, while both states spawn summons on a timer up to
 * a cap. EnemyController calls Initialize once, then OnEnterState on each transition and
 * OnUpdateState every frame. On death, the summons still tracked are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class NecromancerBehavior : MonoBehaviour, IEnemyBehavior
    {
        [Header("Ranged")]
        [SerializeField] private GameObject projectilePrefab;
        [SerializeField] private Transform projectileSpawnPoint;
        /// <summary>
        /// With TooCloseDistance 3, the hold band is 3 to 9 units, since moving in starts only past
        /// PreferredDistance + 3.
        /// </summary>
        private const float PreferredDistance = 6f;
        private const float TooCloseDistance = 3f;

        [Header("Summon")]
        [SerializeField] private EnemyDef summonDef;
        [SerializeField] private GameObject summonVfx;
        /// <summary>
        /// Seconds between summon waves; summonCount is spawned per wave, and maxSummons caps how
        /// many tracked summons may be alive.
        /// </summary>
        [SerializeField] private float summonInterval = 6f;
        [SerializeField] private int summonCount = 2;
        [SerializeField] private int maxSummons = 4;
        [SerializeField] private float summonVfxLifetime = 3f;

        private EnemyController _controller;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;

        private float _attackCooldown;
        private float _summonTimer;
        private float _patrolTimer;
        private Vector3 _patrolCenter;
        /// <summary>
        /// Tracks this enemy's summons so the cap counts only living ones and they can be removed
        /// on death.
        /// </summary>
        private readonly List<EnemyController> _summoned = new List<EnemyController>();

        public void Initialize(EnemyController controller)
        {
            _controller = controller;
            _agent = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
            _patrolCenter = transform.position;
            // The first wave waits a full interval instead of firing on the first Chase frame.
            _summonTimer = summonInterval;
        }

        public void OnEnterState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:
                    // Patrol runs at 40% of move speed; clearing the timer lets the next Idle
                    // update pick a point once the agent has no path left.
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
                    DespawnSummons();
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
                    TrySummon();
                    break;
                case EnemyState.Attack:
                    UpdateRangedMove();
                    TryShoot();
                    TrySummon();
                    break;
            }
        }

        public void OnExitState(EnemyState state) { }

        private void UpdatePatrol()
        {
            // While a patrol path still has more than stopping distance plus 0.1 left, the timer
            // does not tick, so the pause starts on arrival.
            if (_agent.hasPath && _agent.remainingDistance > _agent.stoppingDistance + 0.1f)
            {
                return;
            }
            _patrolTimer -= Time.deltaTime;
            if (_patrolTimer > 0f)
            {
                return;
            }
            // Gives a pause of 3 to 5 seconds at each patrol point before the next one.
            _patrolTimer = Random.Range(3f, 5f);
            Vector3 offset = Random.insideUnitSphere * _controller.Def.PatrolRadius;
            offset.y = 0f;
            // The random point is flattened and snapped to the NavMesh within PatrolRadius; if
            // none is found, no destination is set but the timer has already restarted.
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
                // The target is 6 units straight away from the player from the current position;
                // at 2 units from the player that lands about 8 away.
                if (NavMesh.SamplePosition(transform.position + away, out NavMeshHit hit, PreferredDistance, NavMesh.AllAreas))
                {
                    _agent.SetDestination(hit.position);
                }
            }
            else if (dist > PreferredDistance + 3f)
            {
                // Move toward preferred distance
                Vector3 toward = player.position + (transform.position - player.position).normalized * PreferredDistance;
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
                    // Turns part of the remaining angle each frame; at 60 fps the factor is about
                    // 0.13.
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookDir), Time.deltaTime * 8f);
                }
            }
        }

        private void TryShoot()
        {
            // The cooldown starts at 0, so the first Attack frame shoots at once.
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
            // Aims half a unit above the player's pivot, from the spawn point or from one unit
            // above this enemy.
            Vector3 dir = (_controller.PlayerTransform.position + Vector3.up * 0.5f - spawn).normalized;
            GameObject go = Instantiate(projectilePrefab, spawn, Quaternion.LookRotation(dir));
            Projectile proj = go.GetComponent<Projectile>();
            // Damage comes from the controller, so it includes the difficulty multiplier.
            proj?.Initialize(dir, _controller.ScaledDamage);
            Sfx.Play(SfxType.ArrowShot);
        }

        private void TrySummon()
        {
            // The timer only ticks during Chase and Attack, so idle time does not bring the next
            // wave closer.
            _summonTimer -= Time.deltaTime;
            if (_summonTimer > 0f)
            {
                return;
            }
            _summonTimer = summonInterval;

            // Destroyed summons compare equal to null in Unity, so this drops dead ones before the
            // cap check.
            _summoned.RemoveAll(e => e == null);
            if (summonDef == null || _summoned.Count >= maxSummons)
            {
                return;
            }

            // With summonCount 2, maxSummons 4 and 3 alive, one summon spawns.
            int toSpawn = Mathf.Min(summonCount, maxSummons - _summoned.Count);
            for (int i = 0; i < toSpawn; i++)
            {
                // Spreads summons evenly on a 2-unit circle; two go at 0° and 180°.
                float rotation = (360f / Mathf.Max(1, toSpawn)) * i;
                Vector3 offset = Quaternion.Euler(0f, rotation, 0f) * Vector3.forward * 2f;
                Vector3 spawnPos = transform.position + offset;

                // Snaps to the NavMesh within 3 units when possible, otherwise keeps the raw
                // circle point.
                if (NavMesh.SamplePosition(spawnPos, out NavMeshHit hit, 3f, NavMesh.AllAreas))
                {
                    spawnPos = hit.position;
                }

                // Summons get the default multiplier of 1 and share this enemy's parent.
                EnemyController summon = EnemyFactory.Spawn(summonDef, spawnPos, parent: transform.parent);
                if (summon != null)
                {
                    _summoned.Add(summon);
                }

                if (summonVfx != null)
                {
                    GameObject vfx = Instantiate(summonVfx, spawnPos, Quaternion.identity);
                    Destroy(vfx, summonVfxLifetime);
                }
            }
            // The attack animation also marks a summon wave and plays even if no summon was
            // created.
            _animBridge?.TriggerAttack();
        }

        private void DespawnSummons()
        {
            foreach (EnemyController summon in _summoned)
            {
                if (summon != null)
                {
                    // Only summons still tracked are destroyed; the list is then emptied.
                    Destroy(summon.gameObject);
                }
            }
            _summoned.Clear();
        }
    }
}
