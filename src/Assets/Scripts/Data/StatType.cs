namespace PriroRex
{
    public enum StatType { MaxHP, Damage, DashCharges, ReviveCount, MemoryGainRate }
}
