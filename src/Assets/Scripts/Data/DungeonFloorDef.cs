using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(fileName = "DungeonFloorDef", menuName = "Game/Dungeon Floor Def")]
    public class DungeonFloorDef : ScriptableObject
    {
        [Header("Tiers — индекс элемента = номер тира (0,1,2,…)")]
        public TierPool[] TierPools;

        [Header("Progression")]
        public int RoomsPerTier = 3;          // сколько комнат на тире
        /// <summary>
        /// Bounded to 2–3 in the inspector.
        /// </summary>
        [Range(2, 3)]
        public int DoorCount = 2;              // попадаются комнаты и с 3 выходами

        [System.Serializable]
        public class TierPool { public RoomDef[] Rooms; }

        /// <summary>Тир по индексу: 0-2 → тир0, 3-5 → тир1, 6-8 → тир2, …</summary>
        public int TierForIndex(int roomIndex) =>
            roomIndex / Mathf.Max(1, RoomsPerTier);

        /// <summary>Последний тир = потолок линейного роста (дальше идёт множитель).</summary>
        public int LastTierIndex => Mathf.Max(0, TierPools.Length - 1);

        /// <summary>Пул для индекса. За пределами тиров — на множителе, пулы не меняются
        /// (финальный тир повторяется), сложность растёт только от множителя.</summary>
        public RoomDef[] PoolForIndex(int roomIndex) =>
            TierPools[Mathf.Min(TierForIndex(roomIndex), LastTierIndex)].Rooms;

        [Header("Бесконечный множитель (после исчерпания тиров) — КОМПАУНДИНГ")]
        public int MultiplierStartOffset = 3;   // первая бесконечная комната = last+offset
        public float MultiplierPerRoom = 0.12f; // +12% compound на комнату оверфлоу

        /// <summary>Масштаб сложности: до исчерпания тиров — 1, дальше compound
        /// MultiplierPerRoom на каждую комнату («собес»: k-я сверх оффсета → ×1.12^k,
        /// повторные тиры без множителя не дают). Сбрасывается с каждым раном.</summary>
        public float MultiplierForIndex(int roomIndex)
        {
            // Rooms inside the tier range never scale.
            if (TierForIndex(roomIndex) <= LastTierIndex) return 1f;
            // Example: 3 tiers of 3 rooms gives firstInfinite 9. With offset 3, rooms 9–11 stay at
            // ×1, room 12 is ×1.12 and room 14 is 1.12^3 ≈ ×1.405.
            int firstInfinite = (LastTierIndex + 1) * RoomsPerTier;
            int overflow = roomIndex - firstInfinite - MultiplierStartOffset;
            if (overflow < 0) return 1f;
            return Mathf.Pow(1f + MultiplierPerRoom, overflow + 1);
        }

        [Header("Безопасный спавн игрока")]
        public float PlayerSpawnClearRadiusCells = 2f;  // JAM TUNABLE — чистая зона вокруг входа

        [Header("Минибосс — одна случайная комната пула на индексе из диапазона (по сиду рана)")]
        public RoomDef[] MinibossRoomPool;
        public Vector2Int MinibossRoomIndexRange = new Vector2Int(4, 6);
    }
}
