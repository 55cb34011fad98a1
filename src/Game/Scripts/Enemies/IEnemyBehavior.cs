namespace PriroRex
{
    public interface IEnemyBehavior
    {
        void Initialize(EnemyController controller);
        void OnEnterState(EnemyState state);
        void OnUpdateState(EnemyState state);
        void OnExitState(EnemyState state);
    }
}
