/*
 * Camera service built on Cinemachine. It finds the scene's CinemachineCamera lazily and caches
 * it, and it makes sure that camera has an impulse listener. Shake uses a persistent impulse
 * source to send a short uniform bump. SnapToBounds does nothing.
 */
using Unity.Cinemachine;
using UnityEngine;

namespace PriroRex
{
    public class CinemachineService : ICameraService
    {
        private CinemachineCamera _vcam;
        private CinemachineImpulseSource _impulseSource;

        /// <summary>
        /// If no CinemachineCamera is found, the follow target is silently not set.
        /// </summary>
        public void SetFollowTarget(Transform target)
        {
            EnsureVcam();
            if (_vcam != null)
                _vcam.Follow = target;
        }

        /// <summary>
        /// EnsureVcam runs first so that the camera has a listener to receive the impulse.
        /// </summary>
        public void Shake(float intensity, float duration)
        {
            EnsureVcam();
            EnsureImpulseSource();
            if (_impulseSource == null) return;

            var def = _impulseSource.ImpulseDefinition;
            def.ImpulseShape = CinemachineImpulseDefinition.ImpulseShapes.Bump;
            def.ImpulseType = CinemachineImpulseDefinition.ImpulseTypes.Uniform;
            // The duration has a floor of 0.05 seconds; for example, a request of 0 becomes 0.05.
            def.ImpulseDuration = Mathf.Max(0.05f, duration);
            _impulseSource.GenerateImpulseWithForce(intensity);
        }

        public void SnapToBounds(Bounds bounds) { }

        private void EnsureVcam()
        {
            // A cached camera destroyed by a scene load compares equal to null, so a new search
            // runs in the next scene.
            if (_vcam == null)
                _vcam = UnityEngine.Object.FindObjectOfType<CinemachineCamera>();
            // The listener is added only once per camera, with gain 1 so impulses apply at full
            // strength.
            if (_vcam != null && _vcam.GetComponent<CinemachineImpulseListener>() == null)
            {
                var listener = _vcam.gameObject.AddComponent<CinemachineImpulseListener>();
                listener.Gain = 1f;
            }
        }

        private void EnsureImpulseSource()
        {
            // The source is created once and kept across scene loads by DontDestroyOnLoad.
            if (_impulseSource != null) return;
            var go = new GameObject("[CameraImpulseSource]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _impulseSource = go.AddComponent<CinemachineImpulseSource>();
        }
    }
}
