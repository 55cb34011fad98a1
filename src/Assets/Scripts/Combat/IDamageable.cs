namespace PriroRex
{
    public interface IDamageable
    {
        void TakeDamage(DamageData data);
    }
}
