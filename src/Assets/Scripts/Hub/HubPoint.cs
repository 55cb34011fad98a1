/*
 * Base behaviour for hub spots the player can interact with. The trigger callbacks track whether a
 * "Player"-tagged collider is inside, and each frame Update shows the optional hint and calls the
 * subclass's OnInteract when E is pressed in range. Escape opens the exit screen from any hub
 * point, whether or not the player is near it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace PriroRex
{
    [RequireComponent(typeof(Collider))]
    public abstract class HubPoint : MonoBehaviour
    {
        [SerializeField] private GameObject interactionHint;

        /// <summary>
        /// Set and cleared only by trigger enter and exit of the player.
        /// </summary>
        private bool _playerInRange;

        protected abstract void OnInteract();

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player")) return;
            _playerInRange = true;
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.CompareTag("Player")) return;
            _playerInRange = false;
        }

        private void Update()
        {
            // A time scale of zero counts as paused, so the hint hides and E is ignored; for
            // example, with the player in range and timeScale 0, shouldShow is false.
            var shouldShow = _playerInRange && Time.timeScale > 0f;
            // SetActive is called only when the state differs, so it does not run every frame.
            if (interactionHint != null && interactionHint.activeSelf != shouldShow)
                interactionHint.SetActive(shouldShow);

            if (shouldShow && Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
                OnInteract();

            // This check does not depend on range or time scale.
            if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
                ServiceLocator.Get<IScreenService>().Show<ExitScreen>();
        }
    }
}
