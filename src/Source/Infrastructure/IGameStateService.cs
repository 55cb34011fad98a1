using System;

namespace PriroRex
{
    public interface IGameStateService
    {
        GameState CurrentState { get; }
        event Action<GameState> OnStateChanged;
        void TransitionTo(GameState state);
    }
}
