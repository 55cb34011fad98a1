namespace PriroRex
{
    public enum EnemyState { Patrol, Idle, Chase, Attack, Dead }
}
