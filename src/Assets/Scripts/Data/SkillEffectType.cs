namespace PriroRex
{
    public enum SkillEffectType
    {
        FireDoT, DashFireTrail, Detonation, FireStrike,
        LightningChain, StaticCharge, LightningSlow, AttackSpeed, ElectroShock,
        StoneArmor, Reflection, SeismicStrike, Vitality,
        MightyStrike, CritChance, DashStrike,
    }
}
