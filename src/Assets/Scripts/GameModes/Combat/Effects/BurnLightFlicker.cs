using UnityEngine;

namespace PriroRex
{
    // Juice: flickering point light on a burning enemy. Added when FireDoT applies,
    // destroyed with FireDoTEffect.OnRemove.
    [RequireComponent(typeof(Light))]
    public class BurnLightFlicker : MonoBehaviour
    {
        /// <summary>
        /// Intensity swings between 1.5 and 2.9. Sin runs at 5 rad/s, a period of about 1.26 s.
        /// </summary>
        private const float BaseIntensity = 2.2f;
        private const float Amplitude = 0.7f;
        private const float Frequency = 5f;
        private Light _light;
        private float _phase;

        private void Awake()
        {
            _light = GetComponent<Light>();
            // A random phase keeps several burning enemies from flickering in sync.
            _phase = Random.value * Mathf.PI * 2f;
        }

        private void Update()
        {
            _light.intensity = BaseIntensity + Mathf.Sin(Time.time * Frequency + _phase) * Amplitude;
        }
    }
}
