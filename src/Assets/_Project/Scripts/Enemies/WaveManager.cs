/*
 * Runs a sequence of enemy waves one after another. Initialize must be called before
 * StartFirstWave. RunWave spawns each entry's enemies with delays, counts them as alive and
 * subscribes to their death. HandleEnemyDied lowers the count, and once spawning has finished and
 * nobody is left, HandleWaveCleared either starts the next wave after one second or raises
 * OnAllWavesCleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
public class WaveManager : MonoBehaviour
{
    public event Action OnAllWavesCleared;

    private WaveConfig[] _waves;
    private Transform[] _spawnPoints;
    private int _currentWaveIndex;
    /// <summary>
    /// Number of live enemies in the current wave. It goes up on each successful spawn and down on
    /// each death, and is clamped at zero.
    /// </summary>
    private int _aliveCount;
    private float _difficultyMultiplier = 1f;
    /// <summary>
    /// While true, a wave cannot count as cleared, even if every enemy spawned so far has died
    /// before the rest appear.
    /// </summary>
    private bool _spawning;
    /// <summary>
    /// Enemies spawned by this manager (across all waves), so their death subscriptions
    /// can be dropped when the manager is destroyed.
    /// </summary>
    private readonly List<EnemyController> _activeEnemies = new List<EnemyController>();

    public void Initialize(WaveConfig[] waves, Transform[] spawnPoints, float difficultyMultiplier)
    {
        _waves = waves;
        _spawnPoints = spawnPoints;
        _difficultyMultiplier = difficultyMultiplier;
    }

public void StartFirstWave()
{
    _currentWaveIndex = 0;
    StartCoroutine(RunWave(_waves[0]));
}

private IEnumerator RunWave(WaveConfig config)
{
    _spawning = true;
    Debug.Log($"[WaveManager] Starting wave {_currentWaveIndex + 1}/{_waves.Length}");
    foreach (var spawn in config.Spawns)
    {
        for (int i = 0; i < spawn.Count; i++)
        {
            if (_spawnPoints.Length == 0)
            {
                Debug.LogWarning("[WaveManager] No spawn points available");
                break;
            }

            // Each enemy picks its own random point, so several enemies can share one point.
            var sp = _spawnPoints[UnityEngine.Random.Range(0, _spawnPoints.Length)];
            var enemy = EnemyFactory.Spawn(spawn.Enemy, sp.position, transform, _difficultyMultiplier);
            // A failed spawn is not counted and has no delay, so the next spawn follows at once.
            if (enemy == null) continue;

            _aliveCount++;
            enemy.OnDied += HandleEnemyDied;
            _activeEnemies.Add(enemy);
            yield return new WaitForSeconds(spawn.SpawnDelaySec);
        }
    }
    _spawning = false;
    // Handles the case where every enemy died while spawning was still running, or none spawned.
    // HandleEnemyDied returned early then, so nothing else would end the wave.
    if (_aliveCount == 0) HandleWaveCleared();
}

private void HandleEnemyDied()
{
    // The clamp stops an extra death callback from pushing the count below zero.
    _aliveCount = Mathf.Max(0, _aliveCount - 1);
    if (_aliveCount > 0 || _spawning) return;
    HandleWaveCleared();
}

private void HandleWaveCleared()
{
    // Wave cleared
    _currentWaveIndex++;
    // Example with three waves: after clearing index 2, the index becomes 3, which fails 3 < 3, so
    // the all-cleared event fires.
    if (_currentWaveIndex < _waves.Length)
    {
        StartCoroutine(DelayedNextWave());
    }
    else
    {
        Debug.Log("[WaveManager] All waves cleared");
        OnAllWavesCleared?.Invoke();
    }
}

private IEnumerator DelayedNextWave()
{
    yield return new WaitForSeconds(1f);
    // Reads the index that HandleWaveCleared already advanced.
    StartCoroutine(RunWave(_waves[_currentWaveIndex]));
}

private void OnDestroy()
{
    // Unsubscribe from any surviving enemies so they no longer call back into this manager.
    foreach (var e in _activeEnemies)
    {
        // Unity's == treats destroyed enemies as null, so only live ones are unsubscribed.
        if (e != null) e.OnDied -= HandleEnemyDied;
    }
}
}
}
