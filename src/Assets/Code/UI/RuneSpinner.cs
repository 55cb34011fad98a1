using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Slowly spins an object around its vertical axis.
    /// </summary>
    public class RuneSpinner : MonoBehaviour
    {
        [SerializeField] private float degreesPerSecond = 60f;

        /// <summary>Overrides the spin speed at runtime.</summary>
        public float Speed
        {
            // Write-only; the new speed applies from the next frame.
            set => degreesPerSecond = value;
        }

        private void Update()
        {
            // Scaled by deltaTime so the speed is per second, not per frame; a negative value
            // spins the other way.
            transform.Rotate(0f, degreesPerSecond * Time.deltaTime, 0f, Space.Self);
        }
    }
}
