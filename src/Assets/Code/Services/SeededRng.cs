using System;
using System.Collections.Generic;

namespace PriroRex
{
    /// <summary>
    /// Per-room generation seed helper. One dungeon seed is expanded into a child RNG
    /// keyed by room index so each room's contents are independently reproducible.
    /// </summary>
    public sealed class SeededRng
    {
        private readonly Random _rng;

        /// <summary>
        /// Hashes the dungeon seed and room index into one seed, so the same pair always replays
        /// the same sequence. Example: seed 1, room 2 gives (17*31+1)*31+2 = 16370.
        /// </summary>
        public SeededRng(int dungeonSeed, int roomIndex)
        {
            // Overflow must wrap silently; large seeds would otherwise throw in a checked build.
            unchecked
            {
                int h = 17;
                h = h * 31 + dungeonSeed;
                h = h * 31 + roomIndex;
                _rng = new Random(h);
            }
        }

        public int Range(int minInclusive, int maxExclusive) => _rng.Next(minInclusive, maxExclusive);
        public float Value => (float)_rng.NextDouble();
        public float Range(float min, float max) => min + (float)_rng.NextDouble() * (max - min);

        /// <summary>
        /// An empty list throws, because index 0 is out of range.
        /// </summary>
        public T Pick<T>(IReadOnlyList<T> list) => list[_rng.Next(list.Count)];

        public void Shuffle<T>(IList<T> list)
        {
            // Fisher–Yates: j is drawn from 0..i inclusive, so every ordering is equally likely.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = _rng.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
