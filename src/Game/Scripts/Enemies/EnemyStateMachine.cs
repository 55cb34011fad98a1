/*
 * Holds an enemy's current state and raises exit and then enter events on each change. Asking for
 * the state already held does nothing, so no events fire.
 */
using System;

namespace PriroRex
{
    public class EnemyStateMachine
    {
        public EnemyState Current { get; private set; }
        public event Action<EnemyState> OnEnterState;
        public event Action<EnemyState> OnExitState;

        public void TransitionTo(EnemyState newState)
        {
            if (Current == newState)
            {
                return;
            }
            // Exit is raised with the old state before Current changes.
            OnExitState?.Invoke(Current);
            Current = newState;
            OnEnterState?.Invoke(Current);
        }
    }
}
