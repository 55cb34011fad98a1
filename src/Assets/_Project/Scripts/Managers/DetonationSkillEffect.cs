using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Detonation: when a burning enemy (one that has a fire DoT effect) dies, it detonates
    /// and damages all nearby enemies within a radius.
    /// Level data: Value1 = damage to surrounding enemies, Value2 = detonation radius,
    ///             Value3 = applied fire DoT value, Value4 = applied fire DoT duration.
    /// </summary>
    public class DetonationSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;

        public DetonationSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            // This is a static event that fires for every enemy death. It holds this instance
            // until Unsubscribe runs.
            EnemyController.OnAnyEnemyDied += OnEnemyDied;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            EnemyController.OnAnyEnemyDied -= OnEnemyDied;
        }

        private void OnEnemyDied(EnemyController enemy)
        {
            // Only enemies that are burning when they die detonate.
            if (enemy.StatusEffects == null || !enemy.StatusEffects.HasEffect<FireDoTEffect>()) return;

            Sfx.Play(SfxType.Detonation);
            VfxSpawner.Spawn(_def.VfxPrefab, enemy.transform.position, Quaternion.identity, null, 1.5f);
            LightFlash.Spawn(enemy.transform.position, 35f, 14f, new Color(1f, 0.5f, 0.05f), 0.4f);

            Collider[] hits = Physics.OverlapSphere(enemy.transform.position, _def.V2[Level], LayerMask.GetMask("Enemy"));
            foreach (var h in hits)
            {
                // Only the collider's own object is checked, not its parents.
                EnemyController target = h.GetComponent<EnemyController>();
                // The dying enemy is never its own target.
                if (target == null || target == enemy) continue;

                HealthComponent health = target.GetComponent<HealthComponent>();
                health?.TakeDamage(new DamageData { Amount = _def.V1[Level], Type = DamageType.Fire });
                // Targets are left burning, so if they later die while still burning they detonate
                // in turn. Detonations can chain.
                target.StatusEffects?.Add(new FireDoTEffect(_def.V3[Level], _def.V4[Level], null));
            }
        }
    }
}
