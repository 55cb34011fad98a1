using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Crit Chance skill: bonus probability that a hit is a critical.
    /// Level data: Value1 = crit chance (0.01 = 1%).
    /// </summary>
    public class CritChanceSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private float _applied;

        public CritChanceSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            // The applied amount is kept so removal subtracts exactly what was added.
            _applied = _def.V1[Level];
            player.Combat.CritChance += _applied;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            player.Combat.CritChance -= _applied;
            // Zeroed so a second removal subtracts nothing.
            _applied = 0f;
        }
    }
}
