using System.Collections;
using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Static Charge: a dash charges the player; the next normal attack that
    /// hits an enemy deals bonus damage, then the charge resets.
    /// Level data: Value1 = damage multiplier bonus (e.g. 0.5 = +50% on the hit).
    /// </summary>
    public class StaticChargeSkillEffect : SkillModifier
    {
        private readonly SkillDef _def;
        private MovementComponent _movement;
        private CombatComponent _combat;
        private bool _charged;
        // Ensures the reset coroutine is started only once per charge; re-armed on each dash.
        private bool _resettingCharge;

        public StaticChargeSkillEffect(SkillDef def) => _def = def;

        protected override void Subscribe(PlayerController player)
        {
            _movement = player.Movement;
            _combat = player.Combat;
            _movement.OnDash += OnDash;
            _combat.OnHit += OnHit;
        }

        protected override void Unsubscribe(PlayerController player)
        {
            _movement.OnDash -= OnDash;
            _combat.OnHit -= OnHit;
        }

        private void OnDash(Vector3 dir)
        {
            _charged = true;
            _resettingCharge = false;
            Player.Combat.OneHitDamageMultiplier = 1f + _def.V1[Level];
            // Parented to the player and removed after 3 s.
            VfxSpawner.Spawn(_def.VfxPrefab, Player.transform.position, Quaternion.identity, Player.transform, 3f);
        }

        private void OnHit(IDamageable target, DamageData data)
        {
            // Hits outside a charge do nothing here. Special hits also consume the charge.
            if (!_charged) return;

            // Reset the charge on the next frame, once per charge.
            if (!_resettingCharge)
            {
                _resettingCharge = true;
                Player.StartCoroutine(ResetChargeNextFrame());
            }

            Component comp = target as Component;
            if (comp == null) return;
            // This hit VFX is not parented and is removed after 1.5 s.
            VfxSpawner.Spawn(_def.VfxPrefab, comp.transform.position, Quaternion.identity, null, 1.5f);
        }

        private IEnumerator ResetChargeNextFrame()
        {
            yield return null;
            _charged = false;
            _resettingCharge = false;
        }
    }
}
