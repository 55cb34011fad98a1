/*
 * Enemy behavior driven by EnemyController state callbacks, so Initialize must run before the
 * others. OnEnterState sets agent speed for each state. OnUpdateState acts only in Chase or
 * Attack: it keeps the enemy in a distance band around preferredDistance and throws a bomb at the
 * player's current position when the cooldown runs out. Each Bomb gets the controller's scaled
 * damage, the radius, the fuse time and this object as owner.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    // Бомбер: держится на дистанции, кидает бомбу по последней позиции игрока
    // (предупреждающая лужа → отложенный взрыв).
    public class BomberBehavior : MonoBehaviour, IEnemyBehavior
    {
        [SerializeField] private Bomb bombPrefab;
        [SerializeField] private float bombRadius = 2.5f;
        [SerializeField] private float fuseSeconds = 1.2f;
        [SerializeField] private float preferredDistance = 6f;

        private EnemyController _controller;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;
        /// <summary>
        /// Starts at 0, so the first throw happens on the first Chase or Attack frame within range.
        /// </summary>
        private float _cooldown;

        public void Initialize(EnemyController controller)
        {
            _controller = controller;
            _agent = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
        }

        public void OnEnterState(EnemyState state)
        {
            if (state == EnemyState.Chase || state == EnemyState.Attack)
                _agent.speed = _controller.Def.MoveSpeed;
            else if (state == EnemyState.Patrol)
                _agent.speed = _controller.Def.MoveSpeed * 0.4f;
            else if (state == EnemyState.Dead)
                _agent.ResetPath();
        }

        public void OnUpdateState(EnemyState state)
        {
            if (state != EnemyState.Chase && state != EnemyState.Attack) return;
            var player = _controller.PlayerTransform;
            float dist = Vector3.Distance(transform.position, player.position);

            // Держим предпочитаемую дистанцию: слишком близко — отходим, слишком далеко — подходим.
            if (dist < preferredDistance * 0.7f)
            {
                var away = (transform.position - player.position).normalized;
                // The retreat target is preferredDistance beyond the bomber, directly away from
                // the player, snapped to the NavMesh within that radius. If no point is found, the
                // agent keeps its current path.
                if (NavMesh.SamplePosition(transform.position + away * preferredDistance, out NavMeshHit hit, preferredDistance, NavMesh.AllAreas))
                    _agent.SetDestination(hit.position);
            }
            else if (dist > preferredDistance * 1.3f)
            {
                _agent.SetDestination(player.position);
            }
            else
            {
                _agent.ResetPath();
            }

            _cooldown -= Time.deltaTime;
            // The throw check ignores the movement branch, so the bomber can also throw while
            // backing away. The cooldown keeps counting down even when the player is out of range.
            if (_cooldown <= 0f && dist <= preferredDistance * 1.3f)
            {
                _cooldown = _controller.Def.AttackCooldown;
                _animBridge?.TriggerAttack();
                ThrowBomb(player.position);
            }
        }

        public void OnExitState(EnemyState state) { }

        private void ThrowBomb(Vector3 targetPos)
        {
            if (bombPrefab == null) return;
            // Ground the target so the bomb lands on the floor regardless of player airborne state.
            if (NavMesh.SamplePosition(targetPos, out NavMeshHit hit, 2f, NavMesh.AllAreas))
                targetPos = hit.position;
            Vector3 origin = transform.position + Vector3.up * 1.2f + transform.forward * 0.4f;
            var bomb = Instantiate(bombPrefab, origin, Quaternion.identity);
            bomb.Initialize(origin, targetPos, _controller.ScaledDamage, bombRadius, fuseSeconds, gameObject);
        }
    }
}
