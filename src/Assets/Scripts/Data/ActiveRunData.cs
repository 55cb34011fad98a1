using System.Collections.Generic;

namespace PriroRex
{
    /// <summary>
    /// Serializable state of the run in progress, stored in SaveData.ActiveRun next to meta
    /// progress.
    /// </summary>
    [System.Serializable]
    public class ActiveRunData
    {
        public string WeaponId;
        public int CurrentHP;
        public int RevivesRemaining;
        public int FloorsCleared;
        public int RoomsCleared;  // комнат пройдено за ран (не шагов этажа) — для скейлинга врагов/боссов
        /// <summary>
        /// Starts empty rather than null, so adding skills needs no null check.
        /// </summary>
        public List<SkillRuntimeData> ActiveSkills = new();

        // Deterministic procedural dungeon
        public int DungeonSeed;
        public int CurrentRoomIndex;
        public RuneCategory CurrentRoomCategory;

        // Per-run pickups (reset on run end)
        public int OreCollectedThisRun;
        public int AncestralMemoryCollectedThisRun;
    }

    /// <summary>
    /// One skill taken during the run, with its level.
    /// </summary>
    [System.Serializable]
    public class SkillRuntimeData
    {
        public string SkillId;
        public int Level;
    }
}
