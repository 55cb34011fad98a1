/*
 * Implements the camera service interface with empty methods, so every call has no effect.
 */
using UnityEngine;

namespace PriroRex
{
    public class CameraService : ICameraService
    {
        public void SetFollowTarget(Transform target) { }
        public void Shake(float intensity, float duration) { }
        public void SnapToBounds(Bounds bounds) { }
    }
}
