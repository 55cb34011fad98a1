/*
 * Flash raises a stored alpha and never lowers it. Update drains that alpha to zero on unscaled
 * time, so the fade also runs while timeScale is zero. The static Instance gives callers the one
 * live flash.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    /// <summary>Full-screen damage tint: the image's alpha jumps to the given value and fades out.</summary>
    public class ScreenDamageFlash : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private float fadeDuration = 0.35f;

        public static ScreenDamageFlash Instance { get; private set; }

        private float _alpha;

        private void Awake()
        {
            Instance = this;
            SetAlpha(0f);
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public void Flash(float alpha)
        {
            // Keeps the larger of the current alpha and the clamped new one: a 0.3 flash arriving
            // during a 0.6 flash leaves 0.6.
            _alpha = Mathf.Max(_alpha, Mathf.Clamp01(alpha));
            SetAlpha(_alpha);
        }

        private void Update()
        {
            if (_alpha <= 0f) return;
            // With fadeDuration 0.35, an alpha of 1 reaches 0 after 0.35 s of real time, and an
            // alpha of 0.5 after about 0.175 s.
            _alpha = Mathf.Max(0f, _alpha - Time.unscaledDeltaTime / fadeDuration);
            SetAlpha(_alpha);
        }

        private void SetAlpha(float alpha)
        {
            var c = image.color;
            c.a = alpha;
            image.color = c;
        }
    }
}
