using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Generic VFX spawner for skill effects. Instantiates a VFX prefab at a position
    /// and optionally auto-destroys it after a delay. When scaled, particle systems are
    /// switched to hierarchy scaling so the transform scale applies to them.
    /// </summary>
    public static class VfxSpawner
    {
        public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent = null, float autoDestroyDelay = 0f, float scale = 1f)
        {
            // A null prefab returns null, so callers must null-check before using the result.
            if (prefab == null) return null;
            var go = Object.Instantiate(prefab, pos, rot, parent);

            var ps = go.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                var main = ps.main;
                // A particle system destroys its object when it stops, even when no delay is
                // given.
                main.stopAction = ParticleSystemStopAction.Destroy;
                // Hierarchy mode is needed for the transform scale to reach the particles.
                if (scale != 1f)
                    main.scalingMode = ParticleSystemScalingMode.Hierarchy;
            }

            // Sets local scale, so when parented it multiplies with the parent's scale.
            if (scale != 1f)
                go.transform.localScale = Vector3.one * scale;

            // A zero or negative delay means no timed destroy.
            if (autoDestroyDelay > 0f)
                Object.Destroy(go, autoDestroyDelay);

            return go;
        }
    }
}
