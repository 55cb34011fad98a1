/*
 * Tracks integer hit points and applies incoming damage after the damage multiplier and reduction,
 * raising damage and change events. At zero HP it either spends a run revive and restores 30% of
 * max, or marks the object dead and raises OnDeath. Initialize, AddMaxHp and SetCurrentHp set
 * values from outside, and each raises OnHealthChanged.
 */
using System;
using UnityEngine;

namespace PriroRex
{
    public class HealthComponent : MonoBehaviour, IDamageable
    {
        [SerializeField] private int maxHp = 100;
        [SerializeField] private bool useRunRevives;

        // Итоговый множитель входящего урона: 1 - это обычный урон, 0.5 - половина урона, 2 - в два раза больше.
        public float IncomingDamageMultiplier { get; set; } = 1f;

        public event Action<DamageData> OnDamageTaken;
        public event Action OnDeath;
        public event Action OnRevive;
        public event Action OnHealthChanged;

        public int MaxHp => maxHp;
        public int CurrentHp { get; private set; }
        public bool IsDead { get; private set; }
        public float DamageReduction { get; set; }
        public bool IsInvincible { get; set; }

        private void Awake()
        {
            CurrentHp = maxHp;
        }

        public void Initialize(int hp)
        {
            // Max HP is at least 1.
            maxHp = Mathf.Max(1, hp);
            CurrentHp = maxHp;
            IsDead = false;
            OnHealthChanged?.Invoke();
        }

        public void AddMaxHp(int amount)
        {
            maxHp = Mathf.Max(1, maxHp + amount);
            // Current HP moves by the same amount as max but never drops below 1. For example,
            // 80/100 with +20 becomes 100/120.
            CurrentHp = Mathf.Clamp(CurrentHp + amount, 1, maxHp);
            OnHealthChanged?.Invoke();
        }

        public void SetCurrentHp(int hp)
        {
            // The value is clamped to at least 1 and IsDead is cleared, so this call also brings a
            // dead object back.
            CurrentHp = Mathf.Clamp(hp, 1, maxHp);
            IsDead = false;
            OnHealthChanged?.Invoke();
        }

        public void TakeDamage(DamageData data)
        {
            if (IsDead || IsInvincible)
                return;

            // Reduction is clamped to 0..1 before use. Example: 20 damage, multiplier 1 and
            // reduction 0.25 give 15. Rounding means 0.4 damage removes nothing.
            float reduced = data.Amount * IncomingDamageMultiplier * (1f - Mathf.Clamp01(DamageReduction));
            CurrentHp -= Mathf.RoundToInt(reduced);
            CurrentHp = Mathf.Max(0, CurrentHp);

            // Handlers receive the original data, whose Amount is before multiplier and reduction.
            OnDamageTaken?.Invoke(data);
            OnHealthChanged?.Invoke();

            if (CurrentHp <= 0)
            {
                // The run service is requested on every lethal hit, even when run revives are off.
                var run = ServiceLocator.Get<IRunService>().CurrentRun;
                if (useRunRevives && run != null && run.RevivesRemaining > 0)
                {
                    run.RevivesRemaining--;
                    // Revives at 30% of max, so 100 max gives 30. IsDead stays false and OnDeath
                    // is not raised.
                    CurrentHp = Mathf.RoundToInt(maxHp * 0.3f);
                    OnRevive?.Invoke();
                    OnHealthChanged?.Invoke();
                    return;
                }

                IsDead = true;
                OnDeath?.Invoke();
            }
        }
    }
}
