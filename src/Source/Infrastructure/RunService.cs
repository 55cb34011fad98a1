/*
 * Owns the active run, starting from SaveData.ActiveRun and raising OnRunStateChanged whenever the
 * run starts, ends or moves to another room. Ending a run pays out its collected ore and memory to
 * the resource service, with memory scaled by the upgrade bonus. It also reopens beer giving for
 * the next hub visit.
 */
using System;
using UnityEngine;

namespace PriroRex
{
    public class RunService : IRunService
    {
        public ActiveRunData CurrentRun { get; private set; }
        public event Action OnRunStateChanged;

        private readonly SaveData _saveData;

        public RunService(SaveData saveData)
        {
            _saveData = saveData;
            CurrentRun = saveData.ActiveRun;
        }

        /// <summary>
        /// Revives come from the upgrade bonus cut down to an integer; for example, a bonus of 1.9
        /// gives 1 revive.
        /// </summary>
        public void StartRun(WeaponDef weapon)
        {
            var progression = ServiceLocator.Get<IProgressionService>();
            var baseRevives = (int)progression.GetStatBonus(StatType.ReviveCount);
            // The seed comes from Random.Range, whose integer maximum is exclusive. The room
            // category is a random index from 0 to the number of RuneCategory values minus 1, cast
            // to the enum.
            CurrentRun = new ActiveRunData
            {
                WeaponId = weapon != null ? weapon.name : "Axe",
                RevivesRemaining = baseRevives,
                DungeonSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue),
                CurrentRoomIndex = 0,
                CurrentRoomCategory = (RuneCategory)UnityEngine.Random.Range(0, Enum.GetValues(typeof(RuneCategory)).Length),
            };
            OnRunStateChanged?.Invoke();
        }

        /// <summary>
        /// Collected ore is added as-is. Memory is multiplied by 1 plus the MemoryGainRate bonus
        /// and rounded; for example, 8 memory with a 0.25 bonus gives 10.
        /// </summary>
        public void EndRun(bool isVictory)
        {
            if (CurrentRun != null)
            {
                var progression = ServiceLocator.Get<IProgressionService>();
                var resources = ServiceLocator.Get<IResourceService>();

                if (CurrentRun.OreCollectedThisRun > 0)
                    resources.Add(ResourceType.Ore, CurrentRun.OreCollectedThisRun);

                var memoryMultiplier = 1f + progression.GetStatBonus(StatType.MemoryGainRate);
                var bonusMemory = Mathf.RoundToInt(CurrentRun.AncestralMemoryCollectedThisRun * memoryMultiplier);
                if (bonusMemory > 0)
                    resources.Add(ResourceType.AncestralMemory, bonusMemory);
            }

            // The per-visit beer set is cleared even when there is no run.
            _saveData.NpcsBeerGivenThisVisit.Clear();
            CurrentRun = null;
            OnRunStateChanged?.Invoke();
        }

        /// <summary>
        /// Ignored when no run is active. RoomsCleared is set equal to the new room index.
        /// </summary>
        public void AdvanceToRoom(int index, RuneCategory category)
        {
            if (CurrentRun == null) return;
            CurrentRun.CurrentRoomIndex = index;
            CurrentRun.CurrentRoomCategory = category;
            CurrentRun.RoomsCleared = index;
            OnRunStateChanged?.Invoke();
        }
    }
}
