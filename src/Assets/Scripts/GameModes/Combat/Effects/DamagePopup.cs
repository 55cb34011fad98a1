/*
 * Floating damage text. Play sets the text, and optionally the color, then starts a coroutine that
 * moves the popup upward at floatSpeed. The coroutine fades alpha from 1 to 0 over lifetime and
 * then destroys the popup.
 */
using TMPro;
using UnityEngine;

namespace PriroRex
{
    public class DamagePopup : MonoBehaviour
    {
        [SerializeField] private TextMeshPro textMesh;
        [SerializeField] private float floatSpeed = 1.5f;
        [SerializeField] private float lifetime = 0.8f;

        public void Play(string text)
        {
            textMesh.text = text;
            StartCoroutine(FloatAndFade());
        }

        public void Play(string text, Color color)
        {
            textMesh.color = color;
            Play(text);
        }

        private System.Collections.IEnumerator FloatAndFade()
        {
            // The RGB captured here is kept through the fade, which is why the colored overload
            // sets the color before calling Play(text).
            var startColor = textMesh.color;
            float elapsed = 0f;

            while (elapsed < lifetime)
            {
                elapsed += Time.deltaTime;
                transform.position += Vector3.up * (floatSpeed * Time.deltaTime);
                textMesh.color = new Color(startColor.r, startColor.g, startColor.b,
                    1f - (elapsed / lifetime));
                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
