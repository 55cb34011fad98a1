/*
 * Pulses the light's intensity as a sine wave around its base value. With the defaults it swings 3
 * ± 0.3, with one full cycle about every 5.2 s (2π / 1.2).
 */
using UnityEngine;

namespace PriroRex
{
    public class LanternLight : MonoBehaviour
    {
        [SerializeField] private Light lanternLight;
        [SerializeField] private float baseIntensity = 3f;
        [SerializeField] private float pulseAmplitude = 0.3f;
        [SerializeField] private float pulseFrequency = 1.2f;

        private void Update()
        {
            lanternLight.intensity = baseIntensity + Mathf.Sin(Time.time * pulseFrequency) * pulseAmplitude;
        }
    }
}
