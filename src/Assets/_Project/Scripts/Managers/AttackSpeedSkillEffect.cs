using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Attack Speed skill: reduces attack cooldown by the configured amount.
    /// Level data: Value1 = cooldown reduction (e.g. 0.05 = 5% faster attacks).
    /// </summary>
    public class AttackSpeedSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;

        public AttackSpeedSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            // Clamped at 0.1 so the cooldown never reaches zero or goes negative. Example: V1 0.2
            // gives multiplier 0.8 and animator speed 1.25.
            float multiplier = Mathf.Max(0.1f, 1f - _def.V1[Level]);
            // Assigned, not added, so it does not stack with other writers. Removal resets it to 1
            // whatever it was before.
            player.Combat.AttackCooldownMultiplier = multiplier;

            // Sync animation speed with the new attack rate.
            Animator animator = player.GetComponentInChildren<Animator>();
            if (animator != null)
                animator.speed = 1f / multiplier;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            player.Combat.AttackCooldownMultiplier = 1f;

            Animator animator = player.GetComponentInChildren<Animator>();
            if (animator != null)
                animator.speed = 1f;
        }
    }
}
