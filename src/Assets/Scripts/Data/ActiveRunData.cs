using System.Collections.Generic;

namespace PriroRex
{
    [System.Serializable]
    public class ActiveRunData
    {
        public string WeaponId;
        public int CurrentHP;
        public int RevivesRemaining;
        public int FloorsCleared;
        public int RoomsCleared;  // комнат пройдено за ран (не шагов этажа) — для скейлинга врагов/боссов
        public List<SkillRuntimeData> ActiveSkills = new();

        // Deterministic procedural dungeon
        public int DungeonSeed;
        public int CurrentRoomIndex;
        public RuneCategory CurrentRoomCategory;

        // Per-run pickups (SAVE-02: reset on run end; Containers unlock OTD-02/03)
        public int OreCollectedThisRun;
        public int AncestralMemoryCollectedThisRun;
    }

    [System.Serializable]
    public class SkillRuntimeData
    {
        public string SkillId;
        public int Level;
    }
}
