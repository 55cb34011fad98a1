/*
 * Feeds the player's Animator from its movement, combat and health components. A Moving bool is
 * set every frame, and triggers fire from the attack, special attack, dash and death events. Event
 * subscriptions follow the component's enable and disable. EquipWeapon swaps the animator
 * controller per weapon.
 */
using UnityEngine;

namespace PriroRex
{
    [RequireComponent(typeof(MovementComponent))]
    [RequireComponent(typeof(CombatComponent))]
    [RequireComponent(typeof(HealthComponent))]
    public class PlayerAnimatorBridge : MonoBehaviour
    {
        /// <summary>
        /// Parameter hashes are computed once and shared by all instances.
        /// </summary>
        private static readonly int HashMoving = Animator.StringToHash("Moving");
        private static readonly int HashAttack = Animator.StringToHash("Attack");
        private static readonly int HashSpecialAttack = Animator.StringToHash("SpecialAttack");
        private static readonly int HashDash = Animator.StringToHash("Dash");
        private static readonly int HashDie = Animator.StringToHash("Die");

        [SerializeField] private RuntimeAnimatorController _baseController;

        private Animator _animator;
        private MovementComponent _movement;
        private CombatComponent _combat;
        private HealthComponent _health;

        private void Awake()
        {
            // The Animator is searched for on child objects as well, while the other components
            // come from this object.
            _animator = GetComponentInChildren<Animator>();
            _movement = GetComponent<MovementComponent>();
            _combat = GetComponent<CombatComponent>();
            _health = GetComponent<HealthComponent>();
        }

        private void OnEnable()
        {
            // Awake has already run on this object, so the component references are set here.
            _combat.OnAttack += OnAttack;
            _combat.OnSpecialAttack += OnSpecialAttack;
            _movement.OnDash += OnDash;
            _health.OnDeath += OnDeath;
        }

        private void OnDisable()
        {
            _combat.OnAttack -= OnAttack;
            _combat.OnSpecialAttack -= OnSpecialAttack;
            _movement.OnDash -= OnDash;
            _health.OnDeath -= OnDeath;
        }

        private void Update()
        {
            _animator.SetBool(HashMoving, _movement.IsMoving);
        }

        public void EquipWeapon(WeaponDef def)
        {
            // Falls back to the base controller when there is no weapon or no override, so
            // unequipping restores default animations.
            _animator.runtimeAnimatorController =
                (def != null && def.AnimatorOverride != null) ? def.AnimatorOverride : _baseController;
        }

        private void OnAttack() => _animator.SetTrigger(HashAttack);
        private void OnSpecialAttack() => _animator.SetTrigger(HashSpecialAttack);
        private void OnDash(Vector3 _) => _animator.SetTrigger(HashDash);
        private void OnDeath() => _animator.SetTrigger(HashDie);
    }
}
