namespace PriroRex
{
    public interface IStatusEffect
    {
        bool IsExpired { get; }
        void OnApply(EnemyController enemy);
        void Tick(float deltaTime);
        void OnRemove(EnemyController enemy);
    }
}
