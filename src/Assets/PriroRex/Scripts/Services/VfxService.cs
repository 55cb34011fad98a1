/*
 * Maps each effect type to a prefab once, at construction. It then spawns that prefab at a given
 * position and rotation on request, and a type with no mapping plays nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
    public class VfxService : IVfxService
    {
        private readonly Dictionary<VfxType, GameObject> _prefabs = new Dictionary<VfxType, GameObject>();

        public VfxService(VfxMapping[] mappings)
        {
            if (mappings == null) return;
            foreach (var m in mappings)
            {
                // Entries with a null prefab are skipped, and a later entry for the same type
                // overwrites an earlier one.
                if (m.prefab != null)
                    _prefabs[m.type] = m.prefab;
            }
        }

        public void Play(VfxType type, Vector3 position, Quaternion rotation)
        {
            if (_prefabs.TryGetValue(type, out GameObject prefab))
                VfxSpawner.Spawn(prefab, position, rotation);
        }
    }
}
