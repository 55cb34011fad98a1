/*
 * Start needs a current run, and it fills the room, build and generator fields that the later
 * callbacks read, so those callbacks only work after it. One generator, made from the run's seed
 * and the room index, first picks and builds the room and later shuffles the door categories.
 * Control passes from the wave manager's cleared event to the doors. When the room has a rune
 * reward, it goes through the skill service's pick callback first. A door's entered event then
 * advances the run and reloads the scene.
 */
using System;
using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// DungeonScene flow: builds the run's current room from its seed and index, runs its waves, then
    /// the rune reward pick, opens the doors with their runes, and on entering a door moves the run
    /// to the next room and reloads the scene.
    /// </summary>
    public class DungeonRoomController : MonoBehaviour
    {
        private const int MinibossRollKey = -1;

        [SerializeField] private DungeonFloorDef floorDef;
        [SerializeField] private WaveManager waveManager;
        [SerializeField] private HudScreen hud;
        [SerializeField] private GameObject runePrefab;

        private ActiveRunData _run;
        private RoomDef _roomDef;
        private BuiltRoom _built;
        private SeededRng _rng;

        private void Start()
        {
            _run = ServiceLocator.Get<IRunService>().CurrentRun;
            // Without a run nothing is built and no handlers are hooked, so the cleared and door
            // callbacks are never reached.
            if (_run == null) return;

            int index = _run.CurrentRoomIndex;
            _rng = new SeededRng(_run.DungeonSeed, index);
            _roomDef = _rng.Pick(PoolForRoom(index));
            _built = RoomBuilder.Build(_roomDef, _rng, floorDef.PlayerSpawnClearRadiusCells);
            Debug.Log($"[DungeonRoomController] Room {index}: {_roomDef.name}");

            var player = GameObject.FindWithTag("Player");
            if (player != null) player.transform.position = _built.PlayerSpawn;
            foreach (var door in _built.Doors)
            {
                door.Close();
                door.OnPlayerEntered += OnDoorEntered;
            }

            Music.PlayCombat();
            waveManager.OnAllWavesCleared += OnRoomCleared;
            waveManager.Initialize(_roomDef.Waves, _built.Room.SpawnPoints, floorDef.MultiplierForIndex(index));
            waveManager.StartFirstWave();
        }

        private RoomDef[] PoolForRoom(int index)
        {
            var range = floorDef.MinibossRoomIndexRange;
            // This draw uses a separate generator keyed by MinibossRollKey rather than the room's
            // _rng, and the range's y is raised by one before it is passed in.
            int minibossIndex = new SeededRng(_run.DungeonSeed, MinibossRollKey).Range(range.x, range.y + 1);
            // If the miniboss pool is empty, the miniboss index falls back to the regular pool for
            // that index.
            return index == minibossIndex && floorDef.MinibossRoomPool.Length > 0
                ? floorDef.MinibossRoomPool
                : floorDef.PoolForIndex(index);
        }

        private void OnRoomCleared()
        {
            if (_roomDef.HasRuneReward)
                ServiceLocator.Get<ISkillService>().RequestSkillPick(_run.CurrentRoomCategory, OpenDoors);
            else
                OpenDoors();
        }

        private void OpenDoors()
        {
            // Door i gets shuffled category i modulo the category count, so with 3 categories and
            // 4 doors the fourth door repeats the first door's category.
            var categories = (RuneCategory[])Enum.GetValues(typeof(RuneCategory));
            _rng.Shuffle(categories);
            for (int i = 0; i < _built.Doors.Length; i++)
            {
                _built.Doors[i].SetRewardCategory(categories[i % categories.Length], runePrefab);
                _built.Doors[i].Open();
            }
            hud.ShowEnterDoorPrompt();
        }

        private void OnDoorEntered(Door door)
        {
            // All doors are unhooked first, so another door touch before the scene reload cannot
            // call AdvanceToRoom a second time.
            foreach (var d in _built.Doors)
                d.OnPlayerEntered -= OnDoorEntered;
            hud.HideEnterDoorPrompt();
            ServiceLocator.Get<IRunService>().AdvanceToRoom(_run.CurrentRoomIndex + 1, door.RewardCategory);
            ServiceLocator.Get<ISceneService>().LoadScene("DungeonScene");
        }

        private void OnDestroy()
        {
            if (waveManager != null) waveManager.OnAllWavesCleared -= OnRoomCleared;
        }
    }
}
