/*
 * Makes a ranged demon keep its distance and fire a sweeping beam. During Chase and Attack it
 * backs off, closes in or holds still depending on the player's distance, and it fires when its
 * cooldown is up and the player is close enough. FireLaser starts the aim off to one side, sweeps
 * it toward the player until it locks or time runs out, holds, then projects a fixed beam that
 * damages on a tick. While _firing is set, OnUpdateState does nothing, so movement and the
 * cooldown pause. _activeBeam and _activeLine let CleanupBeam remove spawned objects if the enemy
 * dies or is destroyed mid-shot.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    public class LaserDemonBehavior : MonoBehaviour, IEnemyBehavior
    {
        [SerializeField] private float aimSeconds  = 1.5f;
        [SerializeField] private float beamLength  = 12f;
        /// <summary>
        /// Sets three distance bands: below 0.8× it retreats, above 1.4× it approaches, and in
        /// between it holds. With 8, that means under 6.4, over 11.2, and 6.4–11.2.
        /// </summary>
        [SerializeField] private float preferredDistance = 8f;
        [SerializeField] private float sweepSpeed  = 60f;
        [SerializeField] private float lockThreshold = 4f;
        [SerializeField] private float initialOffsetAngle = 60f;
        [SerializeField] private float lockHoldSeconds   = 0.35f;
        [SerializeField] private float beamDuration       = 3f;
        [SerializeField] private float damageTickInterval = 0.35f;
        [SerializeField] private float beamRadius         = 0.6f;

        [SerializeField] private TelegraphLine telegraphLinePrefab;
        [SerializeField] private GameObject beamVfx;

        private EnemyController _controller;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;
        /// <summary>
        /// Starts at zero, so the first shot can fire as soon as the player is within range.
        /// </summary>
        private float _cooldown;
        private bool _firing;
        private GameObject _activeBeam;
        private TelegraphLine _activeLine;

        public void Initialize(EnemyController controller)
        {
            _controller = controller;
            _agent      = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
        }

        public void OnEnterState(EnemyState state)
        {
            if (state == EnemyState.Chase || state == EnemyState.Attack)
                _agent.speed = _controller.Def.MoveSpeed;
            else if (state == EnemyState.Idle)
                _agent.speed = _controller.Def.MoveSpeed * 0.4f;
            else if (state == EnemyState.Dead)
            {
                _agent.ResetPath();
                CleanupBeam();
            }
        }

        /// <summary>
        /// Both the Dead transition and OnDestroy call this, so it can run twice. References are
        /// nulled after destroying, so a second call destroys nothing more, and _firing is cleared
        /// because the stopped coroutine will not reach its own reset.
        /// </summary>
        private void CleanupBeam()
        {
            StopAllCoroutines();          // prevent FireLaser from running post-destroy
            if (_activeBeam != null)
            {
                Destroy(_activeBeam);
                _activeBeam = null;
            }
            if (_activeLine != null)
            {
                Destroy(_activeLine.gameObject);
                _activeLine = null;
            }
            _firing = false;
        }

        private void OnDestroy()
        {
            CleanupBeam();
        }

        public void OnUpdateState(EnemyState state)
        {
            if (_firing || (state != EnemyState.Chase && state != EnemyState.Attack))
                return;

            Transform player = _controller.PlayerTransform;
            float dist = Vector3.Distance(transform.position, player.position);

            if (dist < preferredDistance * 0.8f)
            {
                // The retreat point lies preferredDistance further along the line from the player
                // through the demon. If no NavMesh is within preferredDistance of it, the agent
                // keeps its current path.
                Vector3 retreat = transform.position
                    + (transform.position - player.position).normalized * preferredDistance;
                if (NavMesh.SamplePosition(retreat, out NavMeshHit hit,
                        preferredDistance, NavMesh.AllAreas))
                    _agent.SetDestination(hit.position);
            }
            else if (dist > preferredDistance * 1.4f)
            {
                _agent.SetDestination(player.position);
            }
            else
            {
                _agent.ResetPath();
            }

            _cooldown -= Time.deltaTime;
            // Firing is allowed whenever the player is not too far, including while the demon is
            // retreating from a close player.
            if (_cooldown <= 0f && dist <= preferredDistance * 1.4f)
            {
                _cooldown = _controller.Def.AttackCooldown;
                StartCoroutine(FireLaser());
            }
        }

        public void OnExitState(EnemyState state) { }

        private System.Collections.IEnumerator FireLaser()
        {
            _firing = true;
            _agent.ResetPath();
            _animBridge?.TriggerAttack();

            // The origin is captured once, 1 unit above the feet, and the beam is cast from there
            // even if the demon moves afterward.
            Vector3 origin = transform.position + Vector3.up * 1f;

            // The aim starts initialOffsetAngle to a randomly chosen side of the player, so the
            // sweep toward the player can be seen.
            float dir = Random.value < 0.5f ? 1f : -1f;
            Vector3 aimDir = Quaternion.AngleAxis(initialOffsetAngle * dir, Vector3.up)
                             * PredictAim(origin);

            TelegraphLine line = telegraphLinePrefab != null
                ? Instantiate(telegraphLinePrefab)
                : null;
            _activeLine = line;
            if (line != null)
                line.Show(origin, origin + aimDir * beamLength,
                          aimSeconds + lockHoldSeconds + 0.1f);

            float elapsed = 0f;
            bool locked = false;
            // Each frame, the aim rotates toward the current predicted direction at sweepSpeed
            // degrees per second and snaps to it once within lockThreshold. With defaults and a
            // still player, it closes 56° at 60°/s and locks after about 0.93 s, under the 1.5 s
            // cap.
            while (!locked && elapsed < aimSeconds)
            {
                elapsed += Time.deltaTime;
                Vector3 desired = PredictAim(origin);
                aimDir = Vector3.RotateTowards(aimDir, desired,
                    sweepSpeed * Mathf.Deg2Rad * Time.deltaTime, 0f);
                transform.rotation = Quaternion.LookRotation(aimDir);
                if (line != null)
                    line.UpdateEnd(origin + aimDir * beamLength);
                if (Vector3.Angle(aimDir, desired) <= lockThreshold)
                {
                    aimDir = desired;
                    locked = true;
                }
                yield return null;
            }

            if (line != null)
                line.UpdateEnd(origin + aimDir * beamLength);
            // After locking or timing out, the direction stays frozen for the hold and for the
            // whole beam.
            yield return new WaitForSeconds(lockHoldSeconds);

            Sfx.Play(SfxType.FireDemonShot);
            GameObject beam = null;
            if (beamVfx != null)
            {
                beam = Instantiate(beamVfx, origin, Quaternion.LookRotation(aimDir));
                _activeBeam = beam;
                Destroy(beam, beamDuration);
                foreach (var ps in beam.GetComponentsInChildren<ParticleSystem>())
                {
                    // Looping the particle systems keeps the effect visible for the full
                    // beamDuration, and the timed Destroy removes the beam after that long.
                    var main = ps.main;
                    main.loop = true;
                }
            }
            float fired = 0f, tick = 0f;
            int playerMask = LayerMask.GetMask("Player");
            while (fired < beamDuration)
            {
                fired += Time.deltaTime;
                tick -= Time.deltaTime;
                // tick resets only on a hit, so while the player is outside the beam the cast runs
                // every frame and the first contact damages at once. Continuous contact is hit
                // every 0.35 s, about nine times over 3 s (at 0, 0.35 … 2.8).
                if (tick <= 0f &&
                    Physics.SphereCast(origin, beamRadius, aimDir, out RaycastHit hit,
                        beamLength, playerMask))
                {
                    var dmg = new DamageData
                    {
                        Amount = _controller.ScaledDamage,
                        Type   = DamageType.Fire,
                        Source = gameObject
                    };
                    hit.collider.GetComponent<IDamageable>()?.TakeDamage(dmg);
                    tick = damageTickInterval;
                }
                yield return null;
            }

            if (line != null)
                Destroy(line.gameObject);
            if (beam != null)
            {
                Destroy(beam);
            }
            _activeBeam = null;
            _activeLine = null;
            _firing = false;
        }

        /// <summary>
        /// Returns the horizontal unit direction from origin to the player, falling back to the
        /// demon's forward when the player is almost straight above or below it.
        /// </summary>
        private Vector3 PredictAim(Vector3 origin)
        {
            Vector3 target = _controller.PlayerTransform.position + Vector3.up * 0.5f;
            Vector3 dir = target - origin;
            dir.y = 0f;
            return dir.sqrMagnitude > 0.001f ? dir.normalized : transform.forward;
        }
    }
}
