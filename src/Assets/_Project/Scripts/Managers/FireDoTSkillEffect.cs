using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Fire DoT Trigger: normal attacks ignite the hit enemy for a duration.
    /// Level data: Value1 = DoT value,
    ///             Value2 = duration in seconds.
    /// </summary>
    public class FireDoTSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private CombatComponent _combat;

        public FireDoTSkillEffect(SkillDef def) => _def = def;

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
            // Special attacks never ignite; only normal hits do.
            if (data.IsSpecial) return;

            Component comp = target as Component;
            // Targets that are not Unity components cannot carry effects and are ignored.
            if (comp == null) return;

            EnemyController enemy = comp.GetComponent<EnemyController>();
            if (enemy == null || enemy.StatusEffects == null) return;

            // Spawn the flame VFX as a child of the enemy so it follows them.
            var flameVfx = VfxSpawner.Spawn(_def.VfxPrefab, enemy.transform.position, Quaternion.identity, enemy.transform);
            // A new flame VFX is spawned on every qualifying hit, with no timed destroy of its
            // own.
            enemy.StatusEffects.Add(new FireDoTEffect(_def.V1[Level], _def.V2[Level], flameVfx));
        }
    }
}
