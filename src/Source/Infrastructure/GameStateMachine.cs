/*
 * Holds the current game state and raises OnStateChanged on every transition, even when the new
 * state equals the old one.
 */
using System;

namespace PriroRex
{
    public class GameStateMachine : IGameStateService
    {
        public GameState CurrentState { get; private set; }
        public event Action<GameState> OnStateChanged;

        public void TransitionTo(GameState state)
        {
            CurrentState = state;
            OnStateChanged?.Invoke(state);
        }
    }
}
