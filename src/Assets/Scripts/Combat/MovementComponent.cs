/*
 * Moves the Rigidbody from the stored input in FixedUpdate and handles dashes and slows. TryDash
 * starts DashRoutine, which spends a charge, switches to the dash layer, waits a windup, then sets
 * velocity for the dash duration. Afterwards it restores the layer and flags. While dashing,
 * normal movement stops and IsInvincible is true, which makes ApplySlow ignore calls. All charges
 * refill at once when the cooldown started by the latest dash runs out.
 */
using System.Collections;
using UnityEngine;

namespace PriroRex
{
    [RequireComponent(typeof(Rigidbody))]
    public class MovementComponent : MonoBehaviour
    {
        [SerializeField] private float moveSpeed = 6f;
        [SerializeField] private float dashForce = 30f;
        [SerializeField] private float dashWindupDelay = 0.1f;
        [SerializeField] private float dashDuration = 0.12f;
        [SerializeField] private float dashCooldown = 1f;
        [SerializeField] private float dashVfxScale = 1f;

        [Header("Dash VFX & Collision")]
        [SerializeField] private GameObject dashVfxPrefab;
        [SerializeField] private string dashLayerName = "PlayerDash";

        /// <summary>
        /// The threshold is compared with the squared length, so input shorter than 0.1 counts as
        /// none.
        /// </summary>
        private const float DeadzoneThreshold = 0.01f;

        private Rigidbody _rb;
        private Vector2 _moveInput;
        private bool _isDashing;
        private Coroutine _slowRoutine;
        private float _slowMultiplier = 1f;

        private int _maxCharges = 1;
        private int _currentCharges;
        private float _chargeReplenishTimer;

        private int _defaultLayer;
        /// <summary>
        /// -1 means the named layer was not found, and the dash then leaves the layer alone.
        /// </summary>
        private int _dashLayer = -1;

        public bool IsInvincible { get; private set; }
        
        /// <summary>
        /// Событие, сработавшее в момент начала рывка.
        /// Передает нормализованный вектор направления (в XZ плоскости).
        /// </summary>
        public event System.Action<Vector3> OnDash;

        public bool IsMoving => _moveInput.sqrMagnitude > DeadzoneThreshold && !_isDashing;

        public float DashTotalDuration => dashWindupDelay + dashDuration;
        public int CurrentDashCharges => _currentCharges;
        public int MaxDashCharges => _maxCharges;

        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            _currentCharges = _maxCharges;
            
            _defaultLayer = gameObject.layer;
            _dashLayer = LayerMask.NameToLayer(dashLayerName);
        }

        private void FixedUpdate()
        {
            if (_isDashing) return;

            if (_moveInput.sqrMagnitude > DeadzoneThreshold)
            {
                // Input is normalized, so partial stick tilt and diagonals move at full speed.
                Vector3 move = new Vector3(_moveInput.x, 0f, _moveInput.y).normalized;
                _rb.MovePosition(_rb.position + move * (moveSpeed * _slowMultiplier * Time.fixedDeltaTime));
                transform.rotation = Quaternion.LookRotation(move);
            }
        }

        private void Update()
        {
            // Refill is all-or-nothing. With 3 charges and two quick dashes, each dash restarts
            // the timer, and both charges return together when it expires.
            if (_currentCharges < _maxCharges)
            {
                _chargeReplenishTimer -= Time.deltaTime;
                if (_chargeReplenishTimer <= 0f)
                {
                    _currentCharges = _maxCharges;
                    _chargeReplenishTimer = 0f;
                }
            }
        }

        public void SetMoveInput(Vector2 input)
        {
            _moveInput = input;
        }

        public void SetMaxDashCharges(int max)
        {
            // Charges are at least 1 and refill to full immediately.
            _maxCharges = Mathf.Max(1, max);
            _currentCharges = _maxCharges;
            _chargeReplenishTimer = 0f;
        }

        public void TryDash()
        {
            if (_isDashing || _currentCharges <= 0) return;
            StartCoroutine(DashRoutine());
        }

        public void ApplySlow(float percent, float duration)
        {
            // Slows applied during a dash are dropped, not delayed.
            if (IsInvincible) return;
            
            // A new slow replaces the running one and restarts its duration; slows do not stack.
            if (_slowRoutine != null)
                StopCoroutine(_slowRoutine);
                
            _slowRoutine = StartCoroutine(SlowRoutine(percent, duration));
        }

        private IEnumerator SlowRoutine(float percent, float duration)
        {
            // The percent is clamped to 0..1: 0.3 leaves 70% speed, and 1 stops movement.
            _slowMultiplier = 1f - Mathf.Clamp01(percent);
            yield return new WaitForSeconds(duration);
            _slowMultiplier = 1f;
            _slowRoutine = null;
        }

        private IEnumerator DashRoutine()
        {
            _isDashing = true;
            IsInvincible = true;

            // A dash ends any active slow.
            if (_slowRoutine != null)
            {
                StopCoroutine(_slowRoutine);
                _slowRoutine = null;
            }
            _slowMultiplier = 1f;

            _currentCharges--;
            _chargeReplenishTimer = dashCooldown;

            // With no input, the dash goes the way the object faces.
            Vector3 dir = _moveInput.sqrMagnitude > DeadzoneThreshold
                ? new Vector3(_moveInput.x, 0f, _moveInput.y).normalized
                : transform.forward;

            OnDash?.Invoke(dir);
            Sfx.Play(SfxType.Dash);

            if (dashVfxPrefab != null)
            {
                VfxSpawner.Spawn(dashVfxPrefab, transform.position, Quaternion.LookRotation(dir), transform, DashTotalDuration + 1f, dashVfxScale);
            }

            if (_dashLayer >= 0)
            {
                gameObject.layer = _dashLayer;
            }

            try
            {
                yield return new WaitForSeconds(dashWindupDelay);

                // Speed is dashForce for dashDuration, e.g. 30 × 0.12 ≈ 3.6 units, ignoring drag.
                _rb.linearVelocity = dir * dashForce;
                yield return new WaitForSeconds(dashDuration);
                // Velocity is zeroed so the body does not keep sliding after the dash.
                _rb.linearVelocity = Vector3.zero;
            }
            finally
            {
                // The layer and flags are restored only here, so the dash state lasts through both
                // waits.
                gameObject.layer = _defaultLayer;
                _isDashing = false;
                IsInvincible = false;
            }
        }
    }
}
