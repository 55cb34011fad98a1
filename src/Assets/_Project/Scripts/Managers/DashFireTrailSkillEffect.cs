using System.Collections;
using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Dash Fire Trail: when the player dashes, a line of fire appears along the dash
    /// path. Enemies touched by the fire get a fire DoT effect.
    /// Level data: Value1 = DoT value,
    ///             Value2 = trail duration in seconds,
    ///             Value3 = DoT duration in seconds.
    /// </summary>
    public class DashFireTrailSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private MovementComponent _movement;

        public DashFireTrailSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            // Cached so Unsubscribe detaches from the same component after Player has been
            // cleared.
            _movement = player.Movement;
            _movement.OnDash += OnDash;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            _movement.OnDash -= OnDash;
        }

        private void OnDash(Vector3 dir)
        {
            // The start point is captured now. The coroutine runs on the player, so it stops if
            // the player is disabled or destroyed.
            Player.StartCoroutine(TrailCoroutine(Player.transform.position));
        }

        private IEnumerator TrailCoroutine(Vector3 origin)
        {
            float trailDuration = _def.V2[Level];
            float dotDps = _def.V1[Level];
            float dotDuration = _def.V3[Level];

            // Parented to the player so the effect follows the dash path. It has no timed destroy
            // until it is detached below.
            GameObject vfx = VfxSpawner.Spawn(_def.VfxPrefab, Vector3.zero, Quaternion.identity, Player.transform);

            // Waits out the whole dash so the current position is the end of the path.
            yield return new WaitForSeconds(_movement.DashTotalDuration);

            // If the player is gone, the trail collapses to its start point.
            Vector3 destination = Player != null ? Player.transform.position : origin;

            // Detach the trail from the player, stop emitting and destroy it later.
            if (vfx != null)
            {
                vfx.transform.SetParent(null);
                ParticleSystem particle = vfx.GetComponent<ParticleSystem>();
                if (particle != null)
                    particle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                // The extra 2 seconds let the already-emitted particles fade out.
                Object.Destroy(vfx, trailDuration + 2f);
            }

            float elapsed = 0f;
            // Ticks every 0.5 s, and the first tick comes 0.5 s after the dash ends. Example: a
            // duration of 2.2 gives 5 ticks.
            while (elapsed < trailDuration)
            {
                yield return new WaitForSeconds(0.5f);
                elapsed += 0.5f;

                // Samples five points at 0, 25, 50, 75 and 100% of the path. An enemy inside
                // several spheres gets one Add per sphere per tick.
                for (int i = 0; i <= 4; i++)
                {
                    Vector3 point = Vector3.Lerp(origin, destination, i / 4f);
                    Collider[] hits = Physics.OverlapSphere(point, 1.5f, LayerMask.GetMask("Enemy"));
                    foreach (var h in hits)
                    {
                        // Looks at the parent, so colliders on child objects resolve to their
                        // enemy.
                        EnemyController enemy = h.GetComponentInParent<EnemyController>();
                        if (enemy == null) continue;
                        HealthComponent hp = enemy.GetComponent<HealthComponent>();
                        if (hp == null || hp.IsDead) continue;
                        // No VFX is passed; the trail itself is the visual.
                        enemy.StatusEffects?.Add(new FireDoTEffect(dotDps, dotDuration, null));
                    }
                }
            }
        }
    }
}
