/*
 * Reads the "Player" input actions and routes them to movement and combat, dropping them while
 * InputBlocked is set. On Start it points the camera at the player and applies progression
 * bonuses. It then restores and applies skills and keeps HP in sync with the current run. Death
 * disables the controller, stops music, removes skills, switches game state, shows the death
 * screen and ends the run. Revive only plays sound and effects.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace PriroRex
{
    [RequireComponent(typeof(MovementComponent))]
    [RequireComponent(typeof(CombatComponent))]
    [RequireComponent(typeof(HealthComponent))]
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private InputActionAsset inputAsset;

        private InputAction _moveAction;
        private InputAction _dashAction;
        private InputAction _attackAction;
        private InputAction _specialAttackAction;
        private MovementComponent _movement;
        private CombatComponent _combat;
        private HealthComponent _health;
        private ActiveRunData _activeRun;

        public MovementComponent Movement => _movement;
        public CombatComponent Combat => _combat;
        public HealthComponent Health => _health;
        public bool InputBlocked { get; set; }

        private void Awake()
        {
            _movement = GetComponent<MovementComponent>();
            _combat = GetComponent<CombatComponent>();
            _health = GetComponent<HealthComponent>();

            // With the throw flag set, a missing map or action fails here in Awake.
            var map = inputAsset.FindActionMap("Player", true);
            _moveAction = map.FindAction("Move", true);
            _dashAction = map.FindAction("Dash", true);
            _attackAction = map.FindAction("Attack", true);
            _specialAttackAction = map.FindAction("SpecialAttack", true);
        }

        private void Start()
        {
            ServiceLocator.Get<ICameraService>().SetFollowTarget(transform);

            _health.OnDeath += OnPlayerDeath;
            _health.OnRevive += OnPlayerRevive;

            var progression = ServiceLocator.Get<IProgressionService>();
            // The cast truncates, so a bonus of 2.9 adds 2 HP.
            _health.AddMaxHp((int)progression.GetStatBonus(StatType.MaxHP));
            // The bonus is added to the multiplier: 0.1 turns the base 1 into 1.1.
            _combat.AttackDamageMultiplier += progression.GetStatBonus(StatType.Damage);
            // One base charge plus the truncated bonus.
            _movement.SetMaxDashCharges(1 + (int)progression.GetStatBonus(StatType.DashCharges));

            var skills = ServiceLocator.Get<ISkillService>();
            _activeRun = ServiceLocator.Get<IRunService>().CurrentRun;

            // Skills are restored only when the run already has some, and only if the service is a
            // SkillService.
            if (_activeRun?.ActiveSkills?.Count > 0)
            {
                (skills as SkillService)?.RestoreSkills(_activeRun);
            }

            // Applied after restoring, so restored skills are included.
            skills.ApplyAll(this);

            if (_activeRun != null)
            {
                // A saved HP of 0 or less counts as none, keeping full HP including bonuses.
                // Otherwise it is restored, clamped to 1..max.
                if (_activeRun.CurrentHP > 0)
                    _health.SetCurrentHp(_activeRun.CurrentHP);

                // The run holds the clamped value right away, and the subscription below mirrors
                // every later change.
                _activeRun.CurrentHP = _health.CurrentHp;
                _health.OnHealthChanged += SyncHpToRun;
            }
        }

        private void SyncHpToRun()
        {
            if (_activeRun != null)
                _activeRun.CurrentHP = _health.CurrentHp;
        }

        private void OnEnable()
        {
            _moveAction.Enable();
            _dashAction.Enable();
            _attackAction.Enable();
            _specialAttackAction.Enable();

            // Move has no callback and is polled in Update instead.
            _dashAction.performed += OnDash;
            _attackAction.performed += OnAttack;
            _specialAttackAction.performed += OnSpecialAttack;
        }

        private void OnDisable()
        {
            _moveAction.Disable();
            _dashAction.Disable();
            _attackAction.Disable();
            _specialAttackAction.Disable();

            _dashAction.performed -= OnDash;
            _attackAction.performed -= OnAttack;
            _specialAttackAction.performed -= OnSpecialAttack;
        }

        private void OnDestroy()
        {
            // Health events are subscribed in Start, not OnEnable, so they are removed here.
            // Disabling the controller on death leaves them attached.
            if (_health != null)
            {
                _health.OnDeath -= OnPlayerDeath;
                _health.OnRevive -= OnPlayerRevive;
                _health.OnHealthChanged -= SyncHpToRun;
            }
        }

        private void Update()
        {
            if (InputBlocked)
            {
                // Input is cleared so the body stops instead of repeating the last stick value.
                _movement.SetMoveInput(Vector2.zero);
                return;
            }

            _movement.SetMoveInput(_moveAction.ReadValue<Vector2>());
        }

        private void OnDash(InputAction.CallbackContext ctx)
        {
            if (InputBlocked) return;
            _movement.TryDash();
        }

        private void OnAttack(InputAction.CallbackContext ctx)
        {
            if (InputBlocked) return;
            _combat.PerformAttack();
        }

        private void OnSpecialAttack(InputAction.CallbackContext ctx)
        {
            if (InputBlocked) return;
            _combat.TrySpecialAttack();
        }

        private void OnPlayerDeath()
        {
            Sfx.Play(SfxType.PlayerDeath);
            Music.Stop();
            // Disabling runs OnDisable, which turns off the input actions and stops Update.
            enabled = false;
            _movement.SetMoveInput(Vector2.zero);
            GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
            ServiceLocator.Get<ISkillService>().RemoveAll(this);
            ServiceLocator.Get<IGameStateService>().TransitionTo(GameState.Death);
            ServiceLocator.Get<IScreenService>().Show<DeathScreen>();
            ServiceLocator.Get<IRunService>().EndRun(false);
        }

        private void OnPlayerRevive()
        {
            Sfx.Play(SfxType.Revive);
            var vfx = ServiceLocator.Get<IVfxService>();
            vfx.Play(VfxType.ReviveNova, transform.position, Quaternion.identity);
            vfx.Play(VfxType.ReviveAura, transform.position, Quaternion.identity);
        }
    }
}
