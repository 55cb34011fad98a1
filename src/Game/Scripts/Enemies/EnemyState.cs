namespace PriroRex
{
    public enum EnemyState { Idle, Patrol, Chase, Attack, Dead }
}
