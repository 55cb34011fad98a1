/*
 * On every damage event from the health component, it shows a damage number above the player,
 * flashes the screen and shakes the camera. Flash and shake scale with the damage relative to
 * referenceDamage.
 */
using UnityEngine;

namespace PriroRex
{
    [RequireComponent(typeof(HealthComponent))]
    public class PlayerDamageFeedback : MonoBehaviour
    {
        [SerializeField] private DamagePopup popupPrefab;
        [SerializeField] private Color damageColor = new Color(1f, 0.25f, 0.2f);
        [SerializeField] private float popupHeight = 2f;

        [Header("Масштабирование от урона")]
        [SerializeField] private float referenceDamage = 25f;
        [SerializeField] private float shakeMaxIntensity = 2.5f;
        [SerializeField] private float shakeDuration = 0.25f;
        [SerializeField] private float flashMaxAlpha = 0.4f;

        private HealthComponent _health;
        private ICameraService _camera;

        private void Awake()
        {
            _health = GetComponent<HealthComponent>();
        }

        private void Start()
        {
            // The camera service is fetched in Start. Damage before that skips the shake through
            // the null check.
            _camera = ServiceLocator.Get<ICameraService>();
        }

        private void OnEnable()
        {
            if (_health != null) _health.OnDamageTaken += HandleDamage;
        }

        private void OnDisable()
        {
            if (_health != null) _health.OnDamageTaken -= HandleDamage;
        }

        private void HandleDamage(DamageData data)
        {
            // Example: with a reference of 25, 10 damage gives 0.4, and 25 or more gives 1. The
            // floor of 1 avoids dividing by zero.
            float intensity01 = Mathf.Clamp01(data.Amount / Mathf.Max(1f, referenceDamage));

            if (popupPrefab != null)
            {
                var popup = Instantiate(popupPrefab, transform.position + Vector3.up * popupHeight, Quaternion.identity);
                // The number shows the raw incoming amount, before the health component's
                // multiplier and reduction.
                popup.Play(Mathf.RoundToInt(data.Amount).ToString(), damageColor);
            }

            // Flash runs from half to full max alpha and shake from 40% to full. At 0.4 that gives
            // 0.4 × 0.7 = 0.28 alpha and 2.5 × 0.64 = 1.6 shake.
            ScreenDamageFlash.Instance?.Flash(flashMaxAlpha * Mathf.Lerp(0.5f, 1f, intensity01));
            _camera?.Shake(shakeMaxIntensity * Mathf.Lerp(0.4f, 1f, intensity01), shakeDuration);
        }
    }
}
