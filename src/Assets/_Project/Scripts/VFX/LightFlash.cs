using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Self-contained light burst for special attacks: spawns a Point Light that
    /// fades and destroys itself. The script owns its own GameObject and fade.
    /// </summary>
    public class LightFlash : MonoBehaviour
    {
        private Light _light;
        private float _startIntensity;
        private float _duration;
        private float _elapsed;

        public static void Spawn(Vector3 position, float intensity, float range, Color color, float duration)
        {
            // A standalone object, so the flash stays put when the caster moves or dies.
            var go = new GameObject("LightFlash") { transform = { position = position } };
            var l = go.AddComponent<Light>();
            l.type = LightType.Point;
            l.color = color;
            l.intensity = intensity;
            l.range = range;

            var flash = go.AddComponent<LightFlash>();
            flash._light = l;
            flash._startIntensity = intensity;
            flash._duration = duration;
        }

        private void Update()
        {
            _elapsed += Time.deltaTime;
            // Linear fade, with t clamped by Lerp. Example: intensity 35, duration 0.4, at 0.2 s
            // gives 17.5.
            _light.intensity = Mathf.Lerp(_startIntensity, 0f, _elapsed / _duration);
            // With a zero duration, the light reaches 0 and is destroyed on the first frame.
            if (_elapsed >= _duration)
                Destroy(gameObject);
        }
    }
}
