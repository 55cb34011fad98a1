/*
 * Enemy projectile that flies straight at speed and damages the first collider on the Player layer
 * that has an IDamageable, then destroys itself. If nothing is hit, it is destroyed after lifetime
 * seconds.
 */
using UnityEngine;

namespace PriroRex
{
    [RequireComponent(typeof(Collider))]
    public class Projectile : MonoBehaviour
    {
        [SerializeField] private float speed = 8f;
        [SerializeField] private float lifetime = 4f;

        private Vector3 _direction;
        private float _damage;
        private bool _hit;

        public void Initialize(Vector3 direction, float damage)
        {
            _direction = direction.normalized;
            _damage = damage;
            // The lifetime timer starts here, so Initialize must be called right after spawning.
            // Until then _direction is zero and the projectile stays still.
            Destroy(gameObject, lifetime);
        }

        private void Update()
        {
            if (_hit) return;
            transform.position += _direction * speed * Time.deltaTime;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (_hit) return;
            if (other.gameObject.layer != LayerMask.NameToLayer("Player")) return;

            if (other.TryGetComponent<IDamageable>(out var target))
            {
                _hit = true;
                target.TakeDamage(new DamageData
                {
                    Amount = _damage,
                    Type = DamageType.Physical,
                    Source = gameObject,
                });
                Destroy(gameObject);
            }
        }
    }
}
