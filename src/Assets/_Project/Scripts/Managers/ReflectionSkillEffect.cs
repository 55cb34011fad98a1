using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Reflection: when the player is hit, a percentage of the damage taken is immediately
    /// dealt as a circular physical shockwave around them.
    /// Level data: Value1 = reflected damage multiplier (e.g. 0.25 = 25% of damage taken),
    ///             Value2 = shockwave radius.
    /// </summary>
    public class ReflectionSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private HealthComponent _health;

        public ReflectionSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            // Cached so Unsubscribe works after Player has been cleared.
            _health = player.Health;
            _health.OnDamageTaken += OnDamageTaken;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            _health.OnDamageTaken -= OnDamageTaken;
        }

        private void OnDamageTaken(DamageData data)
        {
            // Example: 40 damage taken with V1 0.25 deals 10 to each enemy in range. A zero-damage
            // hit still spawns the VFX.
            float reflected = data.Amount * _def.V1[Level];

            // Delay 0 means no timed destroy. Cleanup relies on VfxSpawner setting the particle
            // stop action to Destroy.
            VfxSpawner.Spawn(_def.VfxPrefab2, Player.transform.position, Quaternion.identity, null, 0f);

            Collider[] hits = Physics.OverlapSphere(Player.transform.position, _def.V2[Level], LayerMask.GetMask("Enemy"));
            foreach (var h in hits)
            {
                // Only the collider's own object is checked, not its parents.
                EnemyController enemy = h.GetComponent<EnemyController>();
                if (enemy == null) continue;
                HealthComponent health = enemy.GetComponent<HealthComponent>();
                health?.TakeDamage(new DamageData { Amount = reflected, Type = DamageType.Physical, Source = Player.gameObject });
            }
        }
    }
}
