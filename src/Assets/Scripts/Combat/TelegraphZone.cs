/*
 * Marks an area by moving to the given centre, just above the ground. It grows its ring's X and Z
 * scale from 0 to twice the radius over the duration, then destroys itself.
 */
using System.Collections;
using UnityEngine;

namespace PriroRex
{
    [RequireComponent(typeof(MeshRenderer))]
    public class TelegraphZone : MonoBehaviour
    {
        [SerializeField] private Transform ring;

        public void Show(Vector3 center, float radius, float duration)
        {
            // Lifted slightly so it draws above the floor surface.
            transform.position = center + Vector3.up * 0.02f;
            StartCoroutine(Grow(radius, duration));
        }

        private IEnumerator Grow(float radius, float duration)
        {
            float t = 0f;
            // A duration of 0 or less skips the loop and destroys the object at once.
            while (t < duration)
            {
                t += Time.deltaTime;
                float k = Mathf.Clamp01(t / duration);
                // Halfway through with radius 3, the scale is 3; at the end it is 6.
                float s = Mathf.Lerp(0f, radius * 2f, k);
                if (ring != null)
                {
                    var sc = ring.localScale;
                    ring.localScale = new Vector3(s, sc.y, s);
                }
                yield return null;
            }
            Destroy(gameObject);
        }
    }
}
