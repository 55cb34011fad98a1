/*
 * Each frame after all Update calls, sets this object's height to a fixed distance above the
 * follow target and leaves its X and Z unchanged.
 */
using UnityEngine;

namespace PriroRex
{
    public class CameraYLock : MonoBehaviour
    {
        [SerializeField] private Transform followTarget;
        [SerializeField] private float heightAboveTarget = 6f;

        private void LateUpdate()
        {
            // With no target assigned, the object stays where it is.
            if (followTarget == null)
                return;

            Vector3 pos = transform.position;
            pos.y = followTarget.position.y + heightAboveTarget;
            transform.position = pos;
        }
    }
}
