using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Dash Strike: each dash deals damage to all enemies within a sphere around the player.
    /// Level data: Value1 = damage, Value2 = sphere radius.
    /// </summary>
    public class DashStrikeSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private MovementComponent _movement;

        public DashStrikeSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            _movement = player.Movement;
            _movement.OnDash += OnDash;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            _movement.OnDash -= OnDash;
        }

        private void OnDash(Vector3 dir)
        {
            // A zero or negative radius in level data falls back to 2.
            float radius = _def.V2[Level] > 0 ? _def.V2[Level] : 2f;
            Collider[] hits = Physics.OverlapSphere(Player.transform.position, radius, LayerMask.GetMask("Enemy"));
            foreach (var h in hits)
            {
                // Only the collider's own object is checked. Each collider carrying IDamageable is
                // hit separately.
                IDamageable target = h.GetComponent<IDamageable>();
                if (target == null) continue;
                Player.Combat.DealDirectDamage(target, _def.V1[Level], DamageType.Physical);
            }
        }
    }
}
