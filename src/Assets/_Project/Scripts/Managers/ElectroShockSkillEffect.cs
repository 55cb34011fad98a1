/*
 * Hooks the player's special attack. Each use plays a sound, shows an effect and a light flash,
 * then deals V1 lightning damage to every living enemy within radius V2 of the player and reports
 * each hit to the combat component. Subscribe caches that component so Unsubscribe detaches from
 * the same one.
 */
using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Electro Shock: when the special attack is used, a lightning discharge
    /// damages all enemies within a sphere around the player.
    /// Level data: Value1 = damage to each enemy, Value2 = sphere radius.
    /// </summary>
    public class ElectroShockSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private CombatComponent _combat;

        public ElectroShockSkillEffect(SkillDef def) => _def = def;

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
            Sfx.Play(SfxType.ElectroShock);
            // The effect scale is the radius divided by 10; radius 5 gives scale 0.5.
            VfxSpawner.Spawn(_def.VfxPrefab, center, Quaternion.identity, null, 1.5f, _def.V2[Level] / 10f);
            LightFlash.Spawn(center, 40f, 16f, new Color(0.5f, 0.8f, 1f), 0.4f);

            Collider[] hits = Physics.OverlapSphere(center, _def.V2[Level], LayerMask.GetMask("Enemy"));
            foreach (var h in hits)
            {
                // Looking in parents lets child colliders resolve to their enemy. Each collider in
                // range is handled separately.
                EnemyController enemy = h.GetComponentInParent<EnemyController>();
                if (enemy == null) continue;
                HealthComponent health = enemy.GetComponent<HealthComponent>();
                if (health == null || health.IsDead) continue;
                var dmg = new DamageData
                {
                    Amount = _def.V1[Level],
                    Type = DamageType.Lightning,
                    Source = Player.gameObject
                };
                health.TakeDamage(dmg);
                // Called after damage is applied, so the combat component learns of every
                // lightning hit, including ones on enemies this damage may have killed.
                _combat.FireLightningHit(enemy, dmg);
            }
        }
    }
}
