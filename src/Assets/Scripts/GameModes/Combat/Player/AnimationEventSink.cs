using UnityEngine;

namespace PriroRex
{
    /// <summary>
    /// Unity sends animation events only to components on the Animator's GameObject, so this must
    /// sit there.
    /// </summary>
    public class AnimationEventSink : MonoBehaviour
    {
        // Pistol anim clip declares these events but has no listeners — absorb them silently
        // (Unity logs "no receiver" for unknown events otherwise).
        private void FootL() { }
        private void FootR() { }
        private void Hit() { }
        private void Land() { }
        private void Jump() { }
        private void Shoot() { }
        private void Step() { }
        private void WeaponSwitch() { }
    }
}
