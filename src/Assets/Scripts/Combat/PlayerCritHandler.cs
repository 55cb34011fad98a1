/*
 * Spawns a crit effect 1.5 units above each critically hit target and destroys it after 2 seconds.
 * It listens to the combat component's crit event only while enabled.
 */
using UnityEngine;

namespace PriroRex
{
    [RequireComponent(typeof(CombatComponent))]
    public class PlayerCritHandler : MonoBehaviour
    {
        [SerializeField] private GameObject critVfxPrefab;

        private CombatComponent _combat;

        private void Awake()
        {
            _combat = GetComponent<CombatComponent>();
        }

        private void OnEnable()
        {
            _combat.OnCriticalHit += OnCriticalHit;
        }

        private void OnDisable()
        {
            _combat.OnCriticalHit -= OnCriticalHit;
        }

        private void OnCriticalHit(IDamageable target, DamageData data)
        {
            if (critVfxPrefab == null) return;
            
            // Targets that are not Components have no position and get no effect.
            var comp = target as Component;
            if (comp == null) return;

            var vfx = Object.Instantiate(critVfxPrefab, comp.transform.position + Vector3.up * 1.5f, Quaternion.identity);
            Object.Destroy(vfx, 2f);
        }
    }
}
