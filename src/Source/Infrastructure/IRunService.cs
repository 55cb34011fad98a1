/*
 * Contract for the run lifecycle: the current run, a change event, and starting, ending and
 * advancing rooms.
 */
using System;

namespace PriroRex
{
    public interface IRunService
    {
        ActiveRunData CurrentRun { get; }
        event Action OnRunStateChanged;
        void StartRun(WeaponDef weapon);
        void EndRun(bool isVictory);
        void AdvanceToRoom(int index, RuneCategory category);
    }
}
