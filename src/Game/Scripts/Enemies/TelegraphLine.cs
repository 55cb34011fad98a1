/*
 * Draws a two-point line for a given duration, then destroys its own object. UpdateEnd can move
 * the end point while it shows.
 */
using System.Collections;
using UnityEngine;

namespace PriroRex
{
    [RequireComponent(typeof(LineRenderer))]
    public class TelegraphLine : MonoBehaviour
    {
        private LineRenderer _lr;

        private void Awake()
        {
            _lr = GetComponent<LineRenderer>();
        }

        public void Show(Vector3 from, Vector3 to, float duration)
        {
            _lr.positionCount = 2;
            _lr.SetPosition(0, from);
            _lr.SetPosition(1, to);
            // The line is destroyed when the timer ends, with no gradual fade.
            StartCoroutine(Fade(duration));
        }

        public void UpdateEnd(Vector3 to)
        {
            // Ignored until Show has set two points.
            if (_lr.positionCount == 2)
            {
                _lr.SetPosition(1, to);
            }
        }

        private IEnumerator Fade(float duration)
        {
            yield return new WaitForSeconds(duration);
            Destroy(gameObject);
        }
    }
}
