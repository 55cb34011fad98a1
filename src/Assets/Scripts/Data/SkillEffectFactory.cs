/*
 * Turns a SkillDef's EffectType into a new instance of the matching ISkillEffect class. The whole
 * def goes to the constructor, so each effect gets access to the V1 to V4 level arrays and the VFX
 * prefabs. Each call builds a fresh object.
 */
using System;

namespace PriroRex
{
    public static class SkillEffectFactory
    {
        /// <summary>
        /// Any EffectType without an arm here throws ArgumentOutOfRangeException, including an enum
        /// member added later. A new effect needs both an enum value and a case in this switch
        /// before SkillDef.CreateEffect can build it.
        /// </summary>
        public static ISkillEffect Create(SkillDef def) => def.EffectType switch
        {
            SkillEffectType.FireDoT => new FireDoTSkillEffect(def),
            SkillEffectType.DashFireTrail => new DashFireTrailSkillEffect(def),
            SkillEffectType.Detonation => new DetonationSkillEffect(def),
            SkillEffectType.FireStrike => new FireStrikeSkillEffect(def),
            SkillEffectType.LightningChain => new LightningChainSkillEffect(def),
            SkillEffectType.StaticCharge => new StaticChargeSkillEffect(def),
            SkillEffectType.LightningSlow => new LightningSlowSkillEffect(def),
            SkillEffectType.AttackSpeed => new AttackSpeedSkillEffect(def),
            SkillEffectType.ElectroShock => new ElectroShockSkillEffect(def),
            SkillEffectType.StoneArmor => new StoneArmorSkillEffect(def),
            SkillEffectType.Reflection => new ReflectionSkillEffect(def),
            SkillEffectType.SeismicStrike => new SeismicStrikeSkillEffect(def),
            SkillEffectType.Vitality => new VitalitySkillEffect(def),
            SkillEffectType.MightyStrike => new MightyStrikeSkillEffect(def),
            SkillEffectType.CritChance => new CritChanceSkillEffect(def),
            SkillEffectType.DashStrike => new DashStrikeSkillEffect(def),
            _ => throw new ArgumentOutOfRangeException(nameof(def.EffectType), def.EffectType, null),
        };
    }
}
