using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Fire Strike: the special attack creates a fire explosion with area damage and
    /// a fire DoT on all enemies within a sphere around the player.
    /// Level data: Value1 = initial damage, Value2 = sphere radius,
    ///             Value3 = DoT value, Value4 = DoT duration.
    /// </summary>
    public class FireStrikeSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private CombatComponent _combat;

        public FireStrikeSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            _combat = player.Combat;
            _combat.OnSpecialAttack += OnSpecialAttack;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            _combat.OnSpecialAttack -= OnSpecialAttack;
        }

        private void OnSpecialAttack()
        {
            Sfx.Play(SfxType.FireStrike);
            // VFX scale is radius / 10, for example radius 4 gives 0.4. It is removed after 1.5 s.
            VfxSpawner.Spawn(_def.VfxPrefab, Player.transform.position, Quaternion.identity, null, 1.5f, _def.V2[Level] / 10f);
            LightFlash.Spawn(Player.transform.position, 35f, 14f, new Color(1f, 0.5f, 0.05f), 0.4f);

            // Unlike Dash Strike, there is no fallback: the radius comes straight from level data.
            float radius = _def.V2[Level];
            Collider[] hits = Physics.OverlapSphere(Player.transform.position, radius, LayerMask.GetMask("Enemy"));
            foreach (var h in hits)
            {
                // Only the collider's own object is checked, not its parents.
                EnemyController enemy = h.GetComponent<EnemyController>();
                if (enemy == null) continue;

                HealthComponent health = enemy.GetComponent<HealthComponent>();
                // Impact damage lands before the DoT. An enemy without HealthComponent still gets
                // the DoT.
                health?.TakeDamage(new DamageData { Amount = _def.V1[Level], Type = DamageType.Fire, Source = Player.gameObject });
                enemy.StatusEffects?.Add(new FireDoTEffect(_def.V3[Level], _def.V4[Level], null));
            }
        }
    }
}
