using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Lightning Slow Trigger: when an enemy is hit by lightning, it gets slowed for a duration.
    /// Level data: Value1 = slow value,
    ///             Value2 = slow duration in seconds.
    /// </summary>
    public class LightningSlowSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private CombatComponent _combat;

        public LightningSlowSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            _combat = player.Combat;
            // Fed by the FireLightningHit calls in ElectroShockSkillEffect and
            // LightningChainSkillEffect.
            _combat.OnLightningHit += OnLightningHit;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            _combat.OnLightningHit -= OnLightningHit;
        }

        private void OnLightningHit(EnemyController enemy, DamageData data)
        {
            if (enemy == null || enemy.StatusEffects == null) return;
            // One slow is added per lightning hit. An enemy struck twice gets two Adds.
            enemy.StatusEffects.Add(new SlowEffect(_def.V1[Level], _def.V2[Level]));
        }
    }
}
