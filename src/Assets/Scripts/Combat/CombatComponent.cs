/*
 * Turns player attack requests into delayed damage against colliders on the "Enemy" layer.
 * PerformAttack and TrySpecialAttack each check their own cooldown timer, raise an event, play a
 * sound and start HitRoutine. HitRoutine waits a set delay before the overlap test, so the hit
 * lands after the swing begins. The damage and cooldown multipliers, crit chance and one-shot
 * multiplier are public properties that other code sets. HitRoutine reads them when the hit
 * resolves and clears the one-shot multiplier and the guaranteed-crit flag, while Update counts
 * both timers down.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PriroRex
{
    public class CombatComponent : MonoBehaviour
    {
        [SerializeField] private float attackDamage = 20f;
        [SerializeField] private float attackRadius = 1.5f;
        [SerializeField] private float attackOffset = 1.2f;
        [SerializeField] private float attackHitDelay = 0.35f;
        [SerializeField] private float specialDamage = 40f;
        [SerializeField] private float specialRadius = 2.5f;
        [SerializeField] private float specialCooldown = 3f;
        [SerializeField] private float specialHitDelay = 0.4f;
        [SerializeField] private float attackInterval = 0.4f;

        private float _specialCooldownTimer;
        private float _attackTimer;

        public event Action OnAttack;
        public event Action OnSpecialAttack;
        public event Action<IDamageable, DamageData> OnHit;
        public float AttackDamageMultiplier { get; set; } = 1f;
        public float AttackCooldownMultiplier { get; set; } = 1f;
        public event Action<IDamageable, DamageData> OnCriticalHit;
        public float CritChance { get; set; } = 0.05f;
        public float CritMultiplier { get; set; } = 2f;
        public float OneHitDamageMultiplier { get; set; } = 1f;
        public bool GuaranteedCrit { get; set; }
        /// <summary>
        /// Share of the special cooldown still left: 1 right after use, falling to 0. For example,
        /// 1.5 s left of 3 s gives 0.5.
        /// </summary>
        public float SpecialCooldownNormalized => _specialCooldownTimer > 0f ? _specialCooldownTimer / specialCooldown : 0f;
        public float AttackDamage => attackDamage;
        public float SpecialDamage => specialDamage;
        public float SpecialRadius => specialRadius;

        private void Update()
        {
            // Timers only tick while positive, so they can end slightly below zero; every ready
            // check compares with zero, so that reads as ready.
            if (_specialCooldownTimer > 0f)
                _specialCooldownTimer -= Time.deltaTime;

            if (_attackTimer > 0f)
                _attackTimer -= Time.deltaTime;
        }

        public void PerformAttack()
        {
            // The multiplier is floored at 0.1. With the 0.4 s base, a multiplier of 0.5 gives 0.2
            // s, and a multiplier of 0 still gives 0.04 s.
            float interval = attackInterval * Mathf.Max(0.1f, AttackCooldownMultiplier);
            if (_attackTimer > 0f) return;
            _attackTimer = interval;

            OnAttack?.Invoke();
            Sfx.Play(SfxType.PlayerAttack);

            // The hit centre is fixed now, attackOffset ahead of the player. Moving or turning
            // during the hit delay does not shift where the hit lands.
            Vector3 origin = transform.position + transform.forward * attackOffset;
            StartCoroutine(HitRoutine(origin, attackRadius, attackDamage, attackHitDelay, false));
        }

        public event Action<EnemyController, DamageData> OnLightningHit;

        public void TrySpecialAttack()
        {
            if (_specialCooldownTimer > 0f) return;

            _specialCooldownTimer = specialCooldown;
            OnSpecialAttack?.Invoke();
            Sfx.Play(SfxType.SpecialAttack);

            // The special attack is centred on the player, not ahead of it.
            StartCoroutine(HitRoutine(transform.position, specialRadius, specialDamage, specialHitDelay, true));
        }

        public void FireLightningHit(EnemyController enemy, DamageData data)
        {
            OnLightningHit?.Invoke(enemy, data);
        }

        private bool _doubleStrikeGuard;

        /// <summary>
        /// Damage is passed straight to the target, with no crit or multipliers applied.
        /// </summary>
        public void DealDirectDamage(IDamageable target, float amount, DamageType type)
        {
            // If TakeDamage leads back into this method during the same call, the nested call is
            // skipped.
            if (_doubleStrikeGuard) return;
            _doubleStrikeGuard = true;

            var data = new DamageData
            {
                Amount = amount,
                Type = type,
                Source = gameObject
            };
            target.TakeDamage(data);

            _doubleStrikeGuard = false;
        }

        private IEnumerator HitRoutine(Vector3 origin, float radius, float baseDamage, float delay, bool isSpecial)
        {
            yield return new WaitForSeconds(delay);

            int enemyLayer = LayerMask.GetMask("Enemy");
            Collider[] hits = Physics.OverlapSphere(origin, radius, enemyLayer);

            // The one-shot multiplier is used up by the first swing that resolves, whether or not
            // it hits anything. It applies to every target that swing hits.
            float oneHitMul = OneHitDamageMultiplier;
            OneHitDamageMultiplier = 1f;

            bool playedCrit = false;
            foreach (var col in hits)
            {
                var target = col.GetComponent<IDamageable>();
                if (target != null)
                {
                    // A guaranteed crit covers only the first damageable target. Later targets in
                    // the same swing roll CritChance as usual.
                    bool crit = GuaranteedCrit || UnityEngine.Random.value < CritChance;
                    if (GuaranteedCrit) GuaranteedCrit = false;
                    // Example: base 20, AttackDamageMultiplier 1.2, one-shot multiplier 1 and a
                    // crit at 2 give 20 × 1.2 × 2 = 48. Normal and special hits both use this path
                    // and deal Physical damage.
                    float mul = AttackDamageMultiplier * oneHitMul;
                    if (crit) mul *= CritMultiplier;
                    var data = new DamageData
                    {
                        Amount = baseDamage * mul,
                        Type = DamageType.Physical,
                        Source = gameObject,
                        IsSpecial = isSpecial,
                        IsCritical = crit
                    };
                    target.TakeDamage(data);

                    // OnHit is raised after TakeDamage, so handlers see the target already
                    // damaged.
                    OnHit?.Invoke(target, data);
                    if (crit)
                    {
                        OnCriticalHit?.Invoke(target, data);
                        // The crit sound plays at most once per swing, however many targets crit.
                        if (!playedCrit)
                        {
                            Sfx.Play(SfxType.Crit);
                            playedCrit = true;
                        }
                    }
                }
            }
        }
    }
}
