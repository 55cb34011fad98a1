/*
 * Moves a bomb along an arc from a start point to a target over the fuse time, then explodes
 * there. Initialize places the bomb and can show a telegraph zone at the target for the same
 * duration, then starts the flight coroutine. On landing the bomb spawns an effect and plays a
 * sound. It then deals fire damage to each collider on the "Player" layer within the radius and
 * destroys itself.
 */
using System.Collections;
using UnityEngine;

namespace PriroRex
{
    public class Bomb : MonoBehaviour
    {
        [SerializeField] private float arcHeight = 2f;
        [SerializeField] private TelegraphZone telegraphPrefab;
        [SerializeField] private GameObject explosionVfx;

        public void Initialize(Vector3 startPos, Vector3 targetPos, float damage, float radius, float fuseSeconds, GameObject source)
        {
            transform.position = startPos;
            if (telegraphPrefab != null)
            {
                TelegraphZone zone = Instantiate(telegraphPrefab);
                zone.Show(targetPos, radius, fuseSeconds);
            }
            StartCoroutine(FlyAndDetonate(startPos, targetPos, damage, radius, fuseSeconds, source));
        }

        private IEnumerator FlyAndDetonate(Vector3 start, Vector3 target, float damage, float radius, float fuse, GameObject source)
        {
            float t = 0f;
            while (t < fuse)
            {
                t += Time.deltaTime;
                // f runs from 0 to 1 over the fuse; clamping stops the last frame from
                // overshooting the target when t passes fuse.
                float f = Mathf.Clamp01(t / fuse);
                Vector3 flat = Vector3.Lerp(start, target, f);
                // Sin(f·π) is 0 at both ends and 1 halfway, so with arcHeight 2 the bomb is 2
                // units above the straight line at mid-flight.
                flat.y += arcHeight * Mathf.Sin(f * Mathf.PI);
                transform.position = flat;
                yield return null;
            }
            // Snaps exactly onto the target, which also covers a fuse of zero or less, where the
            // loop never runs.
            transform.position = target;

            if (explosionVfx != null)
            {
                VfxSpawner.Spawn(explosionVfx, target, Quaternion.identity, null, 3f, 1f);
            }
            Sfx.Play(SfxType.BombExplosion);

            // Only colliders on the "Player" layer are found; those without an IDamageable are
            // skipped by the null-conditional call below.
            Collider[] hits = Physics.OverlapSphere(target, radius, LayerMask.GetMask("Player"));
            foreach (Collider c in hits)
            {
                IDamageable d = c.GetComponent<IDamageable>();
                d?.TakeDamage(new DamageData
                {
                    Amount = damage,
                    Type = DamageType.Fire,
                    Source = source
                });
            }
            Destroy(gameObject);
        }
    }
}
