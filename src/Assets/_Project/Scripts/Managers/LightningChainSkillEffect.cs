/*
 * On each hit reported by the combat component, a random roll against V3 decides whether lightning
 * triggers. If it does and the target is an enemy, V1 lightning damage goes to that enemy, then to
 * one other living enemy within radius V2 of it. Every lightning hit is reported through
 * FireLightningHit and gets an effect that lasts two seconds.
 */
using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Lightning Chain Trigger: normal attacks have a chance to strike the hit enemy with
    /// lightning and jump to one nearby enemy.
    /// Level data: Value1 = lightning hit damage, Value2 = jump radius,
    ///             Value3 = trigger chance (as multiplier, e.g. 0.1 = 10% chance).
    /// </summary>
    public class LightningChainSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private CombatComponent _combat;

        public LightningChainSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            _combat = player.Combat;
            _combat.OnHit += OnHit;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            _combat.OnHit -= OnHit;
        }

        private void OnHit(IDamageable target, DamageData data)
        {
            // Random.value lies in [0, 1]. With V3 = 0.1, only rolls of 0.1 or less pass, about
            // 10%. A V3 of 1 always passes.
            if (UnityEngine.Random.value > _def.V3[Level]) return;

            Component comp = target as Component;
            if (comp == null) return;

            // Here the component is read from the hit object itself. The jump search below looks
            // in parents instead.
            EnemyController primary = comp.GetComponent<EnemyController>();
            if (primary == null) return;

            // The hit enemy also takes the lightning damage.
            HealthComponent primaryHealth = primary.GetComponent<HealthComponent>();
            // If the primary target is already dead it takes no lightning, but the jump still
            // runs.
            if (primaryHealth != null && !primaryHealth.IsDead)
            {
                var primaryDmg = new DamageData { Amount = _def.V1[Level], Type = DamageType.Lightning, Source = Player.gameObject };
                primaryHealth.TakeDamage(primaryDmg);
                _combat.FireLightningHit(primary, primaryDmg);
                VfxSpawner.Spawn(_def.VfxPrefab, primary.transform.position, Quaternion.identity, null, 2.0f);
            }

            // The search is centred on the primary enemy, not the player. Neighbours are tried in
            // the order the overlap returns them, with no sorting by distance.
            Collider[] hits = Physics.OverlapSphere(primary.transform.position, _def.V2[Level], LayerMask.GetMask("Enemy"));
            foreach (var h in hits)
            {
                EnemyController enemy = h.GetComponentInParent<EnemyController>();
                // Skipping the primary stops the chain from jumping back onto it.
                if (enemy == null || enemy == primary) continue;

                HealthComponent health = enemy.GetComponent<HealthComponent>();
                if (health != null && !health.IsDead)
                {
                    var chainDmg = new DamageData { Amount = _def.V1[Level], Type = DamageType.Lightning, Source = Player.gameObject };
                    health.TakeDamage(chainDmg);
                    _combat.FireLightningHit(enemy, chainDmg);
                    VfxSpawner.Spawn(_def.VfxPrefab, enemy.transform.position, Quaternion.identity, null, 2.0f);
                    // Stops after the first neighbour that takes damage, so there is one jump at
                    // most. Dead neighbours, or ones without health, are passed over so the next
                    // candidate gets a turn.
                    break;
                }
            }
        }
    }
}
