using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Mighty Strike: increases the damage of attacks.
    /// Level data: Value1 = damage bonus (added to the multiplier, e.g. 0.1 = +10%).
    /// </summary>
    public class MightyStrikeSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private float _applied;

        public MightyStrikeSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            // Added to any other multiplier sources. Example: 0.1 adds +10%. The amount is kept
            // for an exact reversal.
            _applied = _def.V1[Level];
            player.Combat.AttackDamageMultiplier += _applied;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            player.Combat.AttackDamageMultiplier -= _applied;
            // Zeroed so a second removal subtracts nothing.
            _applied = 0f;
        }
    }
}
