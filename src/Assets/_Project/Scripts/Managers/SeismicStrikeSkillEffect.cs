/*
 * On each special attack, plays a sound, a ground effect scaled to radius/10 and a light flash. It
 * then gives every enemy whose collider lies within radius V2 a knockback of force V1 directed
 * away from the player. If V3 is positive, living enemies also take V3 physical damage.
 */
using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Seismic Strike: the special attack strikes the ground, knocking back all enemies
    /// within a sphere around the player, optionally dealing physical damage.
    /// Level data: Value1 = knockback force, Value2 = sphere radius,
    ///             Value3 = damage dealt by the knockback.
    /// </summary>
    public class SeismicStrikeSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private CombatComponent _combat;

        public SeismicStrikeSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            _combat = player.Combat;
            _combat.OnSpecialAttack += OnSpecialAttack;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            _combat.OnSpecialAttack -= OnSpecialAttack;
        }

        private void OnSpecialAttack()
        {
            Vector3 center = Player.transform.position;
            Sfx.Play(SfxType.SeismicStrike);
            VfxSpawner.Spawn(_def.VfxPrefab, center, Quaternion.identity, null, 1.5f, _def.V2[Level] / 10f);
            LightFlash.Spawn(center, 35f, 14f, new Color(0.7f, 0.45f, 0.1f), 0.4f);

            float range = _def.V2[Level];
            Collider[] hits = Physics.OverlapSphere(center, range, LayerMask.GetMask("Enemy"));
            foreach (var h in hits)
            {
                EnemyController enemy = h.GetComponentInParent<EnemyController>();
                if (enemy == null) continue;

                // Not normalised here: the vector runs from the player to the collider, so its
                // length equals that distance. For example, a collider 3 units away gives length
                // 3.
                Vector3 pushDir = (h.transform.position - center);
                // Knockback is added before any health check, so it also reaches dead enemies. An
                // enemy with several colliders in range gets one knockback per collider.
                enemy.StatusEffects?.Add(new KnockbackEffect(pushDir, _def.V1[Level]));

                // A V3 of zero or less makes the strike knockback only.
                if (_def.V3[Level] > 0)
                {
                    HealthComponent health = enemy.GetComponent<HealthComponent>();
                    if (health != null && !health.IsDead)
                        health.TakeDamage(new DamageData { Amount = _def.V3[Level], Type = DamageType.Physical, Source = Player.gameObject });
                }
            }
        }
    }
}
