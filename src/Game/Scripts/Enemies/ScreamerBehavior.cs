/*
 * Enemy behaviour that closes in and screams. In Chase and Attack it walks toward the player until
 * within 80% of screamRadius. It starts a scream when its cooldown is up and the player is within
 * screamRadius. The scream shows a telegraph and waits screamWindup, then slows the player if
 * still in range and spawns a few timed flashes. _screaming stops a second scream from starting
 * meanwhile, and dying stops any scream in progress.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class ScreamerBehavior : MonoBehaviour, IEnemyBehavior
    {
        [SerializeField] private float screamRadius = 5f;
        [SerializeField] private float slowPercent = 0.4f;
        [SerializeField] private float slowDuration = 2f;
        [SerializeField] private float screamWindup = 0.8f;
        [SerializeField] private TelegraphZone screamTelegraph;
        [SerializeField] private GameObject screamVfx;
        [SerializeField] private float screamVfxScale = 1f;
        [SerializeField] private int screamFlashCount = 3;
        [SerializeField] private float screamFlashInterval = 0.12f;

        private EnemyController _controller;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;
        private float _cooldown;
        private bool _screaming;

        public void Initialize(EnemyController controller)
        {
            _controller = controller;
            _agent = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
        }

        public void OnEnterState(EnemyState state)
        {
            if (state == EnemyState.Chase || state == EnemyState.Attack)
            {
                _agent.speed = _controller.Def.MoveSpeed;
            }
            else if (state == EnemyState.Idle)
            {
                _agent.speed = _controller.Def.MoveSpeed * 0.4f;
            }
            else if (state == EnemyState.Dead)
            {
                _agent.ResetPath();
                StopAllCoroutines(); // a scream that is winding up never lands
            }
        }

        public void OnUpdateState(EnemyState state)
        {
            // Idle does nothing here beyond the reduced speed set on entry.
            if (state != EnemyState.Chase && state != EnemyState.Attack)
            {
                return;
            }

            Transform player = _controller.PlayerTransform;
            float dist = Vector3.Distance(transform.position, player.position);
            // With radius 5 it stops at 4 units, inside scream range, so it can scream while
            // standing.
            if (dist > screamRadius * 0.8f)
            {
                _agent.SetDestination(player.position);
            }
            else
            {
                _agent.ResetPath();
            }

            if (_screaming)
            {
                return;
            }
            // The cooldown does not tick during a scream and starts at 0. Cooldown 3 with a 0.8 s
            // windup and three flashes 0.12 s apart means at least 4.04 s between screams.
            _cooldown -= Time.deltaTime;
            if (_cooldown <= 0f && dist <= screamRadius)
            {
                _cooldown = _controller.Def.AttackCooldown;
                StartCoroutine(Scream());
            }
        }

        public void OnExitState(EnemyState state) { }

        private System.Collections.IEnumerator Scream()
        {
            _screaming = true;
            _animBridge?.TriggerAttack();
            Sfx.Play(SfxType.ScreamerScream);
            if (screamTelegraph != null)
            {
                TelegraphZone zone = Instantiate(screamTelegraph);
                // The warning area lasts exactly the windup.
                zone.Show(transform.position, screamRadius, screamWindup);
            }

            yield return new WaitForSeconds(screamWindup);

            Transform player = _controller.PlayerTransform;
            // Range is checked again after the windup, so leaving the area in time avoids the
            // slow.
            if (player != null && Vector3.Distance(transform.position, player.position) <= screamRadius)
            {
                player.GetComponent<MovementComponent>()?.ApplySlow(slowPercent, slowDuration);
            }

            for (int i = 0; i < screamFlashCount; i++)
            {
                SpawnScreamFlash();
                // No wait follows the last flash; three flashes at 0.12 s span 0.24 s.
                if (i < screamFlashCount - 1)
                {
                    yield return new WaitForSeconds(screamFlashInterval);
                }
            }
            _screaming = false;
        }

        private void SpawnScreamFlash()
        {
            if (screamVfx == null)
            {
                return;
            }
            GameObject instance = Instantiate(screamVfx, transform.position, Quaternion.identity);
            // The effect grows with the scream radius; 5 × 1 gives scale 5.
            instance.transform.localScale = Vector3.one * screamRadius * screamVfxScale;
            ParticleSystem[] systems = instance.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in systems)
            {
                ParticleSystem.MainModule main = ps.main;
                // Hierarchy mode makes the particles follow the transform scale set above.
                main.scalingMode = ParticleSystemScalingMode.Hierarchy;
            }
            Destroy(instance, 3f);
        }
    }
}
