/*
 * Checks dungeon room generation and the flow through rooms. Full-boot tests start a first launch,
 * which begins a run at room 0, and drive waves, the skill pick and door entry with commands.
 * Other tests call RoomBuilder and the floor definition directly with fixed seeds.
 * EngineHost.Reset runs before and after each test and after each direct build, so RoomRoot and
 * Doors see only the room under test. Layout turns a built room into text so two builds can be
 * compared by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroRex.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace PriroRex.Tests
{
    public class RoomTests : IDisposable
    {
        /// <summary>
        /// Fixed seeds, including a negative one, so every run checks the same layouts.
        /// </summary>
        private static readonly int[] Seeds = { 1, 7, 42, -913, 20250 };

        public RoomTests() => EngineHost.Reset();
        public void Dispose() => EngineHost.Reset();

        /// <summary>
        /// Every room the floor can build: each tier's pool plus the miniboss pool.
        /// </summary>
        private static RoomDef[] AllRooms(DungeonFloorDef floor) =>
            floor.TierPools.SelectMany(t => t.Rooms).Concat(floor.MinibossRoomPool).ToArray();

        private static List<Door> Doors() =>
            EngineHost.Objects.Select(g => g.GetComponent<Door>()).Where(d => d != null).ToList();

        /// <summary>
        /// Single throws when there are zero or several roots, so it also asserts that exactly one
        /// room exists.
        /// </summary>
        private static GameObject RoomRoot() => EngineHost.Objects.Single(g => g.GetComponent<Room>() != null);

        /// <summary>
        /// Child names and positions in transform order, door positions and the spawn point; equal
        /// strings mean the same layout.
        /// </summary>
        private static string Layout(BuiltRoom built) =>
            string.Join("\n", built.Room.transform.Cast<Transform>().Select(t => $"{t.name} {t.position}"))
            + "\ndoors " + string.Join(";", built.Doors.Select(d => d.transform.position.ToString()))
            + "\nspawn " + built.PlayerSpawn;

        [Fact]
        public void ClearingRoomZeroThenPickingARuneAndWalkingIntoADoorLoadsRoomOneOfThatDoorsCategory()
        {
            using var play = new Play(firstLaunch: true);
            var run = Play.Get<IRunService>().CurrentRun;
            Assert.Equal(0, run.CurrentRoomIndex);
            var waves = Play.Find<WaveManager>("WaveManager");
            bool cleared = false;
            waves.OnAllWavesCleared += () => cleared = true;

            // Up to ten rounds, each waiting 3 seconds and then killing every enemy present,
            // ending once the room is cleared. The failure message carries the whole log.
            for (int i = 0; i < 10 && !cleared; i++)
            {
                play.Do("wait 3");
                foreach (var enemy in waves.GetComponentsInChildren<HealthComponent>())
                    enemy.TakeDamage(new DamageData { Amount = 100000 });
            }
            Assert.True(cleared, play.Out.ToString());
            Assert.Contains("[WaveManager] All waves cleared", play.Out.ToString());
            Assert.False(Play.Player.Health.IsDead);

            // The skill pick panel appears only after a short wait following the clear.
            play.Do("wait 0.1");
            Assert.True(Play.Find("SkillPickPanel").activeInHierarchy);
            // The log length before the click limits the check to text written by the click
            // itself.
            var before = play.Out.ToString().Length;
            play.Do("click Pick1");
            Assert.DoesNotContain("no active button", play.Out.ToString().Substring(before));
            var skill = Assert.Single(Play.Get<ISkillService>().ActiveSkills).SkillId;
            Assert.False(Play.Find("SkillPickPanel").activeInHierarchy);

            // The old root is kept so the test can check later that it was destroyed; Unity's ==
            // null is true for a destroyed object.
            var oldRoom = RoomRoot();
            var doors = Doors();
            Assert.NotEmpty(doors);
            foreach (var d in doors)
                Assert.NotNull(d.transform.Find("RunePoint").GetComponentInChildren<RuneSpinner>());
            Assert.True(Play.Find("EnterDoorPrompt").activeInHierarchy);

            // Placing the player on a door and waiting enters it, so the next room takes that
            // door's category.
            var door = doors.Last();
            var category = door.RewardCategory;
            Play.Player.transform.position = door.transform.position;
            play.Do("wait 0.2");

            Assert.Equal("DungeonScene", EngineHost.ActiveScene);
            run = Play.Get<IRunService>().CurrentRun;
            Assert.Equal(1, run.CurrentRoomIndex);
            Assert.Equal(category, run.CurrentRoomCategory);
            // The picked skill carries into room 1 in both the run data and the skill service.
            Assert.Contains(run.ActiveSkills, s => s.SkillId == skill);
            Assert.Contains(Play.Get<ISkillService>().ActiveSkills, s => s.SkillId == skill);
            Assert.Contains("[DungeonRoomController] Room 1:", play.Out.ToString());
            Assert.True(oldRoom == null && RoomRoot() != null);
            Assert.False(Play.Find("EnterDoorPrompt").activeInHierarchy);
        }

        [Fact]
        public void KillingEachEnemyAsItSpawnsClearsTheRoomOnlyAfterEveryWaveHasSpawnedAndDied()
        {
            using var play = new Play(firstLaunch: true);
            var waves = Play.Find<WaveManager>("WaveManager");
            int clears = 0, killed = 0;
            waves.OnAllWavesCleared += () => clears++;
            // 100 steps of 0.1 seconds give 10 seconds of game time. Only living enemies are hit,
            // so each death is counted once.
            for (int i = 0; i < 100; i++)
            {
                play.Do("wait 0.1");
                foreach (var enemy in waves.GetComponentsInChildren<HealthComponent>().Where(h => !h.IsDead))
                {
                    enemy.TakeDamage(new DamageData { Amount = 100000 });
                    killed++;
                }
            }
            // The room is found through its root name, "Room_" plus the definition's name. Killed
            // must equal the sum of every wave's spawn counts, with exactly one clear event.
            var def = AllRooms(Scenes.Floor()).Single(r => "Room_" + r.name == RoomRoot().name);
            Assert.Equal(def.Waves.Sum(w => w.Spawns.Sum(s => s.Count)), killed);
            Assert.Equal(1, clears);
            Assert.DoesNotContain("[Exception]", play.Out.ToString());
        }

        [Fact]
        public void TheSameSeedAndIndexBuildTheSameRoomAndAnotherIndexAnotherOne()
        {
            var floor = Scenes.Floor();
            bool anyDiffers = false;
            foreach (var def in AllRooms(floor))
                foreach (var seed in Seeds)
                {
                    // The second SeededRng argument is the room index: the same seed and index 3
                    // must repeat, while index 4 is built for comparison.
                    var first = Layout(RoomBuilder.Build(def, new SeededRng(seed, 3), floor.PlayerSpawnClearRadiusCells));
                    var again = Layout(RoomBuilder.Build(def, new SeededRng(seed, 3), floor.PlayerSpawnClearRadiusCells));
                    var other = Layout(RoomBuilder.Build(def, new SeededRng(seed, 4), floor.PlayerSpawnClearRadiusCells));
                    Assert.Equal(first, again);
                    // One differing pair anywhere is enough, since some small rooms may build
                    // alike for two indexes.
                    anyDiffers |= other != first;
                    EngineHost.Reset();
                }
            Assert.True(anyDiffers);
        }

        [Fact]
        public void EveryShapeKeepsTheEntryClearOfObstaclesAndHasTheRoomsDoorCount()
        {
            var floor = Scenes.Floor();
            // The radius is in cells; the distance check converts it to world units with CellSize.
            float radius = floor.PlayerSpawnClearRadiusCells;
            foreach (var def in AllRooms(floor))
            {
                // The shared definition's AllowedShapes is overwritten to force each shape, then
                // restored in finally so later tests see the original.
                var shapes = def.AllowedShapes;
                try
                {
                    foreach (var shape in (ShapeType[])Enum.GetValues(typeof(ShapeType)))
                        foreach (var seed in Seeds)
                        {
                            def.AllowedShapes = new[] { shape };
                            var built = RoomBuilder.Build(def, new SeededRng(seed, 2), radius);
                            var where = $"{def.name} {shape} seed {seed}";
                            Assert.True(def.DoorCount == built.Doors.Length, $"{where}: {built.Doors.Length} doors");
                            foreach (Transform chunk in built.Room.transform)
                                if (def.ObstacleChunks.Any(o => chunk.name.StartsWith(o.Prefab.name)))
                                    Assert.True(Vector3.Distance(chunk.position, built.PlayerSpawn) > radius * def.CellSize,
                                        $"{where}: {chunk.name} at {chunk.position}, spawn {built.PlayerSpawn}");
                            EngineHost.Reset();
                        }
                }
                finally { def.AllowedShapes = shapes; }
            }
        }

        [Fact]
        public void TiersFollowTheIndexAndTheMultiplierCompoundsOnlyPastTheLastTierAndItsOffset()
        {
            var floor = Scenes.Floor();
            int per = floor.RoomsPerTier, tiers = floor.TierPools.Length;
            // At least two tiers of at least two rooms, so the tier boundaries below are real.
            Assert.True(tiers >= 2 && per >= 2);

            // With 3 rooms per tier, index 2 is still tier 0 and index 3 is tier 1.
            Assert.Equal(0, floor.TierForIndex(0));
            Assert.Equal(0, floor.TierForIndex(per - 1));
            Assert.Equal(1, floor.TierForIndex(per));
            Assert.Same(floor.TierPools[0].Rooms, floor.PoolForIndex(per - 1));
            Assert.Same(floor.TierPools[1].Rooms, floor.PoolForIndex(per));
            // Indexes past the last tier reuse the last tier's pool.
            Assert.Same(floor.TierPools[tiers - 1].Rooms, floor.PoolForIndex(tiers * per + 10));

            // With 2 tiers of 3 and an offset of 1, indexes 0–6 stay at 1. Index 7 gives 1 + p,
            // index 8 gives (1 + p)², and so on.
            int firstScaled = tiers * per + floor.MultiplierStartOffset;
            for (int i = 0; i < firstScaled; i++)
                Assert.Equal(1f, floor.MultiplierForIndex(i));
            float step = 1f + floor.MultiplierPerRoom;
            Assert.Equal(step, floor.MultiplierForIndex(firstScaled), 4);
            Assert.Equal(step * step, floor.MultiplierForIndex(firstScaled + 1), 4);
            Assert.Equal(step * step * step, floor.MultiplierForIndex(firstScaled + 2), 4);
        }

        [Fact]
        public void TheMinibossRoomIsBuiltAtExactlyOneIndexOfItsRangeForARunsSeed()
        {
            foreach (var seed in new[] { 1, 4, 5 })
            {
                // Each seed gets its own Play, which seeds UnityEngine.Random before boot.
                using var play = new Play(firstLaunch: true, seed: seed);
                var range = Scenes.Floor().MinibossRoomIndexRange;
                var lairs = new List<int>();
                // The scan starts one index before the range and ends one after it, so a lair
                // built outside the range would be caught.
                for (int index = range.x - 1; index <= range.y + 1; index++)
                {
                    // Setting the index and reloading the scene builds that index's room, which
                    // the log line confirms.
                    Play.Get<IRunService>().CurrentRun.CurrentRoomIndex = index;
                    SceneManager.LoadScene("DungeonScene");
                    play.Do("wait 0.1");
                    Assert.Contains($"[DungeonRoomController] Room {index}:", play.Out.ToString());
                    if (RoomRoot().name == "Room_DemonLair") lairs.Add(index);
                }
                var at = Assert.Single(lairs);
                Assert.InRange(at, range.x, range.y);
            }
        }
    }
}
