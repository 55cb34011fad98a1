/*
 * Drives a demon enemy through the states an EnemyController passes in. It patrols near its spawn
 * point, chases the player over the NavMesh, and in Attack chooses between a periodic telegraphed
 * area slam and ordinary melee swings. The controller calls Initialize first, then OnEnterState on
 * each transition and OnUpdateState every frame. Both attacks run as coroutines guarded by the
 * shared _isActing flag, so only one is in flight at a time. Both end in ApplyDamage, which
 * overlaps a sphere against the Player layer.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class DemonSlamBehavior : MonoBehaviour, IEnemyBehavior
    {
        [Header("Slam")]
        [SerializeField] private TelegraphZone telegraphPrefab;
        [SerializeField] private GameObject impactVfx;
        [SerializeField] private float slamRadius = 3f;
        [SerializeField] private float slamDamageMult = 1.3f;
        [SerializeField] private float telegraphTime = 0.9f;
        [SerializeField] private float slamCooldown = 5f;
        [SerializeField] private float impactVfxLifetime = 3f;

        private EnemyController _controller;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;
        private float _meleeCooldown;
        /// <summary>
        /// Counts down in every state, not only Attack, so time spent chasing also recharges the
        /// slam. Initialize seeds it with slamCooldown, so the first slam comes no sooner than that
        /// after spawn.
        /// </summary>
        private float _slamTimer;
        private float _patrolTimer;
        private Vector3 _patrolCenter;
        private bool _isActing;

        public void Initialize(EnemyController controller)
        {
            _controller = controller;
            _agent      = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
            _patrolCenter = transform.position;
            _slamTimer = slamCooldown;
        }

        public void OnEnterState(EnemyState state)
        {
            switch (state)
            {
                case EnemyState.Idle:
                    _agent.speed  = _controller.Def.MoveSpeed * 0.4f;
                    _patrolTimer  = 0f;
                    break;
                case EnemyState.Chase:
                    _agent.speed = _controller.Def.MoveSpeed;
                    break;
                case EnemyState.Attack:
                    _agent.ResetPath();
                    _agent.velocity = Vector3.zero;
                    // The first melee swing waits AttackWindup seconds after entering Attack;
                    // later swings wait AttackCooldown.
                    _meleeCooldown = _controller.Def.AttackWindup;
                    break;
                case EnemyState.Dead:
                    _agent.ResetPath();
                    StopAllCoroutines(); // a strike that is winding up never lands
                    break;
            }
        }

        public void OnUpdateState(EnemyState state)
        {
            _slamTimer -= Time.deltaTime;

            switch (state)
            {
                case EnemyState.Idle:
                    UpdatePatrol();
                    break;
                case EnemyState.Chase:
                    _agent.SetDestination(_controller.PlayerTransform.position);
                    break;
                case EnemyState.Attack:
                    UpdateAttack();
                    break;
            }
        }

        public void OnExitState(EnemyState state) { }

        private void UpdatePatrol()
        {
            // A new patrol point is considered only once the agent has no path or is within 0.1 of
            // its stopping distance, and then only after the 3–5 s timer runs out. Entering Idle
            // zeroes the timer, so the first pick comes right away on arrival.
            if (_agent.hasPath &&
                _agent.remainingDistance > _agent.stoppingDistance + 0.1f) return;

            _patrolTimer -= Time.deltaTime;
            if (_patrolTimer > 0f) return;

            _patrolTimer = Random.Range(3f, 5f);
            // Flattening the in-sphere offset keeps the point within PatrolRadius of the spawn
            // point horizontally. If SamplePosition finds no NavMesh within PatrolRadius of it, no
            // destination is set and the next try waits for another timer.
            Vector3 rand = Random.insideUnitSphere * _controller.Def.PatrolRadius;
            rand.y = 0f;
            if (NavMesh.SamplePosition(_patrolCenter + rand, out NavMeshHit hit,
                    _controller.Def.PatrolRadius, NavMesh.AllAreas))
                _agent.SetDestination(hit.position);
        }

        private void UpdateAttack()
        {
            FacePlayer();
            if (_isActing) return;

            // The slam takes priority whenever its timer is ready. The melee cooldown does not
            // tick on that frame, nor while any attack is running, because the _isActing check
            // returns first.
            if (_slamTimer <= 0f)
            {
                StartCoroutine(DoSlam());
                return;
            }

            _meleeCooldown -= Time.deltaTime;
            if (_meleeCooldown > 0f) return;

            _meleeCooldown = _controller.Def.AttackCooldown;
            StartCoroutine(DoMelee());
        }

        private void FacePlayer()
        {
            Vector3 dir = (_controller.PlayerTransform.position - transform.position).normalized;
            dir.y = 0f;
            if (dir != Vector3.zero)
                transform.rotation = Quaternion.Slerp(transform.rotation,
                    Quaternion.LookRotation(dir), Time.deltaTime * 10f);
        }

        private System.Collections.IEnumerator DoMelee()
        {
            _isActing = true;
            _animBridge?.TriggerAttack();
            Sfx.Play(SfxType.EnemyAttack);
            // Damage is checked 0.3 s after the swing starts; if Dead arrives in between, the
            // coroutine is stopped before it deals damage.
            yield return new WaitForSeconds(0.3f);

            // Melee uses AttackHitRadius when positive and AttackRange otherwise, with the sphere
            // half AttackRange ahead. For example, AttackRange 2 with no hit radius gives a
            // radius-2 sphere centred 1 unit in front.
            float hitRadius = _controller.Def.AttackHitRadius > 0f
                ? _controller.Def.AttackHitRadius
                : _controller.Def.AttackRange;
            Vector3 center = transform.position
                + transform.forward * _controller.Def.AttackRange * 0.5f;

            ApplyDamage(center, hitRadius, _controller.ScaledDamage);
            _isActing = false;
        }

        private System.Collections.IEnumerator DoSlam()
        {
            _isActing = true;
            // The timer is reset at the start, not the end, so the cooldown includes the telegraph
            // time. With defaults, the next slam can start about 4.1 s after this one lands (5 −
            // 0.9).
            _slamTimer = slamCooldown;
            _animBridge?.TriggerAttack();
            Sfx.Play(SfxType.EnemyAttack);

            // The target point is fixed where the player stands now, at the demon's own height, so
            // the player can step out of the circle during the telegraph.
            Vector3 center = _controller.PlayerTransform.position;
            center.y = transform.position.y;

            if (telegraphPrefab != null)
                Instantiate(telegraphPrefab).Show(center, slamRadius, telegraphTime);

            // With defaults, damage lands 0.9 s later over radius 3, at 1.3 times ScaledDamage.
            yield return new WaitForSeconds(telegraphTime);

            if (impactVfx != null)
                Destroy(Instantiate(impactVfx, center, Quaternion.identity),
                    impactVfxLifetime);

            ApplyDamage(center, slamRadius, _controller.ScaledDamage * slamDamageMult);
            _isActing = false;
        }

        private void ApplyDamage(Vector3 center, float radius, float amount)
        {
            int playerMask = LayerMask.GetMask("Player");
            var hits = Physics.OverlapSphere(center, radius, playerMask);
            var dmg = new DamageData
            {
                Amount = amount,
                Type   = DamageType.Physical,
                Source = gameObject
            };
            // Every collider the overlap returns that carries an IDamageable receives the same
            // DamageData; colliders without one are skipped.
            foreach (var col in hits)
                col.GetComponent<IDamageable>()?.TakeDamage(dmg);
        }
    }
}
