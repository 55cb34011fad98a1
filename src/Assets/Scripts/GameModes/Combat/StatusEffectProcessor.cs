/*
 * Keeps one enemy's status effects. Add replaces any effect of the same concrete type. Each frame
 * Update ticks every effect, deals FireDoTEffect damage through HealthComponent, and removes
 * expired effects after calling their OnRemove.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
    public class StatusEffectProcessor : MonoBehaviour
    {
        private readonly List<IStatusEffect> _active = new();
        private EnemyController _enemy;

        private void Awake() => _enemy = GetComponent<EnemyController>();

        public void Add(IStatusEffect effect)
        {
            // Matching is by exact type, so a new SlowEffect replaces an old one instead of
            // stacking. The old OnRemove runs first, which lets the new OnApply save the restored
            // speed.
            for (int i = _active.Count - 1; i >= 0; i--)
            {
                if (_active[i].GetType() == effect.GetType())
                {
                    _active[i].OnRemove(_enemy);
                    _active.RemoveAt(i);
                }
            }

            _active.Add(effect);
            effect.OnApply(_enemy);
        }

        // Есть ли уже на враге эффект данного типа.
        public bool HasEffect<T>() where T : IStatusEffect
        {
            foreach (var e in _active)
                if (e is T) return true;
            return false;
        }

        public void RemoveAll()
        {
            foreach (var e in _active)
                e.OnRemove(_enemy);
            _active.Clear();
        }

        private void Update()
        {
            // Iterating backwards lets RemoveAt drop an expired effect without skipping the next
            // one.
            for (int i = _active.Count - 1; i >= 0; i--)
            {
                var effect = _active[i];
                effect.Tick(Time.deltaTime);

                if (effect is FireDoTEffect fire)
                {
                    var tick = fire.ConsumeTick();
                    if (tick > 0f)
                        _enemy.GetComponent<HealthComponent>()?.TakeDamage(new DamageData { Amount = tick, Type = DamageType.Fire, Source = null });
                }

                if (effect.IsExpired)
                {
                    effect.OnRemove(_enemy);
                    _active.RemoveAt(i);
                }
            }
        }
    }
}
