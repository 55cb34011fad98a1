/*
 * Runs one enemy's life cycle, starting with health and agent speed taken from its definition and
 * scaled by a difficulty multiplier. Each frame it moves a small state machine between Idle, Chase
 * and Attack by distance to the tagged player. It passes the current state to an optional
 * IEnemyBehavior, which does the actual moving and attacking. Health events feed damage popups,
 * hit reactions and a single death path. That path disables the agent, announces the death, adds
 * loot to the current run and destroys the object after a delay. SetDifficultyMultiplier must run
 * before Start to affect max HP.
 */
using UnityEngine;
using UnityEngine.AI;

namespace PriroRex
{
    [RequireComponent(typeof(HealthComponent))]
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(EnemyAnimatorBridge))]
    [RequireComponent(typeof(StatusEffectProcessor))]
    public class EnemyController : MonoBehaviour
    {
        /// <summary>
        /// Raised for every enemy's death, alongside the per-instance OnDied.
        /// </summary>
        public static event System.Action<EnemyController> OnAnyEnemyDied;

        [SerializeField] private EnemyDef def;
        [SerializeField] private DamagePopup popupPrefab;

        private HealthComponent _health;
        private NavMeshAgent _agent;
        private EnemyAnimatorBridge _animBridge;
        private IEnemyBehavior _behavior;
        private EnemyStateMachine _stateMachine;
        private bool _dead;
        private float _difficultyMultiplier = 1f;
        private HealthComponent _playerHealth;

        public EnemyDef Def => def;

        public void SetDifficultyMultiplier(float m)
        {
            // Clamped to at least 0.01 so scaling never reaches zero or turns negative; a value of
            // 0 becomes 0.01.
            _difficultyMultiplier = Mathf.Max(0.01f, m);
        }

        /// <summary>
        /// Read when a hit is dealt, so it uses the multiplier at that moment; Damage 10 with
        /// multiplier 1.5 gives 15.
        /// </summary>
        public float ScaledDamage => (def != null ? def.Damage : 0f) * _difficultyMultiplier;

        public Transform PlayerTransform { get; private set; }
        public StatusEffectProcessor StatusEffects { get; private set; }
        public event System.Action OnDied;

        private void Awake()
        {
            _health = GetComponent<HealthComponent>();
            _agent = GetComponent<NavMeshAgent>();
            _animBridge = GetComponent<EnemyAnimatorBridge>();
            _behavior = GetComponent<IEnemyBehavior>();
            StatusEffects = GetComponent<StatusEffectProcessor>();

            _stateMachine = new EnemyStateMachine();
            // Subscribed in Awake so every transition from Start onward reaches the behaviour;
            // _behavior may be null, hence the null-conditional.
            _stateMachine.OnEnterState += (state) => _behavior?.OnEnterState(state);
            _stateMachine.OnExitState += (state) => _behavior?.OnExitState(state);
        }

        private void Start()
        {
            if (def != null)
            {
                // Scaled HP is rounded; 45 × 1.5 = 67.5 becomes 68.
                _health.Initialize(Mathf.RoundToInt(def.MaxHp * _difficultyMultiplier));
            }
            _health.OnDamageTaken += SpawnPopup;
            _health.OnDamageTaken += HandleHit;
            _health.OnDeath += HandleDeath;

            // The player is looked up only once; if none is found, PlayerTransform stays null and
            // Update keeps this enemy idle.
            GameObject playerObj = GameObject.FindWithTag("Player");
            PlayerTransform = playerObj != null ? playerObj.transform : null;
            _playerHealth = playerObj != null ? playerObj.GetComponent<HealthComponent>() : null;

            if (def != null)
            {
                _agent.speed = def.MoveSpeed;
            }

            // Runs after PlayerTransform is set so the behaviour can read it from Initialize
            // onward.
            _behavior?.Initialize(this);
            _stateMachine.TransitionTo(EnemyState.Idle);
        }

        private void Update()
        {
            if (_dead || def == null)
            {
                return;
            }

            // Also covers a disabled or dead player; the behaviour still gets Idle updates so it
            // can patrol.
            if (PlayerTransform == null || !PlayerTransform.gameObject.activeInHierarchy || (_playerHealth != null && _playerHealth.IsDead))
            {
                // Player gone — idle, no chase or attack
                if (_stateMachine.Current != EnemyState.Idle)
                {
                    _stateMachine.TransitionTo(EnemyState.Idle);
                }
                _behavior?.OnUpdateState(EnemyState.Idle);
                return;
            }

            float dist = Vector3.Distance(transform.position, PlayerTransform.position);

            EnemyState current = _stateMachine.Current;
            switch (current)
            {
                case EnemyState.Idle:
                    // Chase starts within DetectionRange but, below, only stops beyond 1.5 times
                    // it; with range 10 it aggroes at 10 and gives up past 15.
                    if (dist <= def.DetectionRange)
                    {
                        _stateMachine.TransitionTo(EnemyState.Chase);
                        Sfx.Play(SfxType.EnemyAggro);
                    }
                    break;

                case EnemyState.Chase:
                    if (dist <= def.AttackRange)
                    {
                        _stateMachine.TransitionTo(EnemyState.Attack);
                    }
                    else if (dist > def.DetectionRange * 1.5f)
                    {
                        _stateMachine.TransitionTo(EnemyState.Idle);
                    }
                    break;

                case EnemyState.Attack:
                    // The same margin applies to attacks: with AttackRange 2 it enters Attack at 2
                    // and leaves only past 2.4.
                    if (dist > def.AttackRange * 1.2f)
                    {
                        _stateMachine.TransitionTo(EnemyState.Chase);
                    }
                    break;
            }

            // Called after any transition above, so the behaviour updates in the state just
            // entered.
            _behavior?.OnUpdateState(_stateMachine.Current);
        }

        private void HandleHit(DamageData data)
        {
            if (_dead) return;
            _animBridge.TriggerHit();
            // A hit interrupts an attack; the next Update returns to Attack if the player is still
            // in range.
            if (_stateMachine.Current == EnemyState.Attack)
            {
                _stateMachine.TransitionTo(EnemyState.Chase);
            }
        }

        private void SpawnPopup(DamageData data)
        {
            if (popupPrefab == null) return;
            Vector3 pos = transform.position + Vector3.up * 1.5f;
            DamagePopup popup = Instantiate(popupPrefab, pos, Quaternion.identity);
            popup.Play(Mathf.RoundToInt(data.Amount).ToString());
        }

        private void HandleDeath()
        {
            // Guards against a second OnDeath running the death path twice.
            if (_dead)
            {
                return;
            }
            _dead = true;
            // The Dead transition runs before the agent is disabled, so behaviours can still reset
            // its path in their Dead handler.
            _stateMachine.TransitionTo(EnemyState.Dead);
            _agent.enabled = false;
            _animBridge.TriggerDie();
            Sfx.Play(SfxType.EnemyDeath);
            OnAnyEnemyDied?.Invoke(this);
            OnDied?.Invoke();

            // Remove status effects on death.
            StatusEffects?.RemoveAll();

            DropLoot();
            StartCoroutine(DestroyAfterDelay());
        }

        private void DropLoot()
        {
            if (def == null)
            {
                return;
            }
            // Loot goes straight into the active run's totals; with no current run nothing is
            // added.
            IRunService run = ServiceLocator.Get<IRunService>();
            ActiveRunData current = run.CurrentRun;
            if (current != null)
            {
                current.OreCollectedThisRun += def.OreDrop;
                current.AncestralMemoryCollectedThisRun += def.MemoryDrop;
            }
        }

        private System.Collections.IEnumerator DestroyAfterDelay()
        {
            // Falls back to 2 seconds when there is no definition.
            yield return new WaitForSeconds(def != null ? def.DeathDelay : 2f);
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            if (_health == null)
            {
                return;
            }
            // Removes the handlers added in Start so the health component keeps no reference to
            // this destroyed controller.
            _health.OnDamageTaken -= SpawnPopup;
            _health.OnDamageTaken -= HandleHit;
            _health.OnDeath -= HandleDeath;
        }
    }
}
