/*
 * Raises the player's max HP by V1, cut down to a whole number, while the skill is applied, and
 * takes the same amount back on removal.
 */
using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Vitality: increases max HP.
    /// Level data: Value1 = flat HP bonus.
    /// </summary>
    public class VitalitySkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        /// <summary>
        /// Holds the exact amount added, so removal undoes it. The int cast truncates, so 25.9
        /// gives 25.
        /// </summary>
        private int _applied;

        public VitalitySkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            _applied = (int)_def.V1[Level];
            player.Health.AddMaxHp(_applied);
        }

        protected override void Unsubscribe(PlayerController player)
        {
            player.Health.AddMaxHp(-_applied);
            // Cleared so a second removal subtracts nothing.
            _applied = 0;
        }
    }
}
