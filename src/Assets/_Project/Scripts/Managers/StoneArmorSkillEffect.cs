using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Stone Armor: the player takes reduced damage when hit.
    /// Level data: Value1 = flat damage reduction per hit.
    /// </summary>
    public class StoneArmorSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private float _applied;

        public StoneArmorSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            // Added to any other reduction sources. The amount is kept so removal subtracts
            // exactly what was added.
            _applied = _def.V1[Level];
            player.Health.DamageReduction += _applied;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            player.Health.DamageReduction -= _applied;
            // Zeroed so a second removal subtracts nothing.
            _applied = 0f;
        }
    }
}
