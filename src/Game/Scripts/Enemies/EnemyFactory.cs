/*
 * Creates an enemy from an EnemyDef by instantiating its prefab at a position, under an optional
 * parent, and applying the difficulty multiplier. It returns null when the definition, the prefab
 * or the prefab's EnemyController is missing.
 */
using UnityEngine;

namespace PriroRex
{
    public static class EnemyFactory
    {
        // Spawns an enemy from its definition's prefab and wires its multiplier.
        public static EnemyController Spawn(EnemyDef def, Vector3 position, Transform parent = null, float difficultyMultiplier = 1f)
        {
            if (def == null || def.Prefab == null)
            {
                return null;
            }

            // Unity runs Start later than Instantiate, so the multiplier set below is in place
            // before Start scales max HP.
            GameObject instance = Object.Instantiate(def.Prefab, position, Quaternion.identity, parent);
            EnemyController controller = instance.GetComponent<EnemyController>();
            if (controller == null)
            {
                Debug.LogError($"EnemyFactory: prefab '{def.Prefab.name}' has no EnemyController component");
                // The instance without a controller is removed rather than left in the scene.
                Object.Destroy(instance);
                return null;
            }

            controller.SetDifficultyMultiplier(difficultyMultiplier);
            return controller;
        }
    }
}
