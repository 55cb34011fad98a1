/*
 * Asset for one enemy wave, listing entries that each name an EnemyDef, a count and a spawn delay
 * in seconds.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(fileName = "WaveConfig", menuName = "Game/Wave Config")]
    public class WaveConfig : ScriptableObject
    {
        public EnemySpawn[] Spawns;

        [System.Serializable]
        public struct EnemySpawn
        {
            public EnemyDef Enemy;
            public int Count;
            public float SpawnDelaySec;
        }
    }
}
