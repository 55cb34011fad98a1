using UnityEngine;

namespace PriroRex
{
    public interface ICameraService
    {
        void SetFollowTarget(Transform target);
        void Shake(float intensity, float duration);
    }
}
