/*
 * Shows a world-space health bar above an enemy. The fill width tracks current over max HP after
 * each hit, and the canvas turns to face away from the main camera every frame. The bar is shown
 * only while the enemy is damaged and the player is within visibilityRange, and it deactivates
 * itself when the enemy dies.
 */
using UnityEngine;

namespace PriroRex
{
    public class EnemyHealthBar : MonoBehaviour
    {
        [SerializeField] private RectTransform fillRect;
        [SerializeField] private float visibilityRange = 7f;

        private HealthComponent _health;
        private Transform _camTransform;
        private Transform _playerTransform;
        private Canvas _canvas;

        private void Awake()
        {
            // Looks upward from the bar's object, so the bar must sit on or under the enemy that
            // owns the health.
            _health = GetComponentInParent<HealthComponent>();
            _canvas = GetComponent<Canvas>();
        }

        private void Start()
        {
            _camTransform = Camera.main != null ? Camera.main.transform : null;
            GameObject playerObj = GameObject.FindWithTag("Player");
            if (playerObj != null)
            {
                _playerTransform = playerObj.transform;
            }

            if (_health == null)
            {
                return;
            }
            _health.OnDamageTaken += (DamageData _) => Refresh();
            _health.OnDeath += () => gameObject.SetActive(false);
            Refresh();
        }

        private void LateUpdate()
        {
            if (_camTransform == null)
            {
                return;
            }
            // Aligns the bar's forward axis with the direction from the camera to the bar;
            // visibility is rechecked each frame because the player moves.
            transform.rotation = Quaternion.LookRotation(transform.position - _camTransform.position);
            UpdateVisibility();
        }

        private void Refresh()
        {
            if (_health == null || fillRect == null)
            {
                return;
            }
            // 30 of 120 HP gives 0.25, a quarter-width fill; MaxHp of 0 gives an empty bar instead
            // of a division by zero.
            float ratio = _health.MaxHp > 0 ? (float)_health.CurrentHp / _health.MaxHp : 0f;
            // Only the right anchor moves, so the fill shrinks toward its left edge.
            fillRect.anchorMax = new Vector2(ratio, 1f);
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            if (_health == null || _canvas == null)
            {
                return;
            }
            bool damaged = _health.CurrentHp < _health.MaxHp;
            bool inRange = _playerTransform != null && Vector3.Distance(transform.position, _playerTransform.position) <= visibilityRange;
            // A full-health enemy stays hidden even when the player is close.
            _canvas.enabled = damaged && inRange;
        }
    }
}
