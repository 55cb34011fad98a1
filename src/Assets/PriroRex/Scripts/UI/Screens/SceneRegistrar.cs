/*
 * On awake, finds an ISceneRegisterable on each listed object or its children, including inactive
 * ones, and has it register itself. An object without one logs a warning instead.
 */
using UnityEngine;

namespace PriroRex
{
    public class SceneRegistrar : MonoBehaviour
    {
        [SerializeField] private GameObject[] items;

        private void Awake()
        {
            foreach (var go in items)
            {
                var registerable = go.GetComponentInChildren<ISceneRegisterable>(true);
                if (registerable != null)
                    registerable.RegisterSelf();
                else
                    Debug.LogWarning($"[SceneRegistrar] {go.name} has no ISceneRegisterable component", go);
            }
        }
    }
}
