/*
 * Opens a confirmation dialog while the player stands inside this object's trigger and hides it
 * when they leave. Confirming starts a new run with no weapon, which the run service turns into
 * the "Axe" weapon id, then loads the dungeon scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    [RequireComponent(typeof(Collider))]
    public class DeepEntryPoint : MonoBehaviour
    {
        [SerializeField] private GameObject dialogPanel;
        [SerializeField] private Button confirmButton;

        /// <summary>
        /// The panel starts hidden, so it only appears after a player enters the trigger.
        /// </summary>
        private void Awake()
        {
            dialogPanel.SetActive(false);
            confirmButton.onClick.AddListener(OnConfirm);
        }

        /// <summary>
        /// Detaches the confirm handler added in Awake, so the button does not keep calling a
        /// destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            confirmButton.onClick.RemoveListener(OnConfirm);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only colliders tagged "Player" toggle the dialog; other objects entering or leaving
            // are ignored.
            if (!other.CompareTag("Player")) return;
            dialogPanel.SetActive(true);
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.CompareTag("Player")) return;
            dialogPanel.SetActive(false);
        }

        /// <summary>
        /// The run is started before the scene load, so the dungeon scene finds the new run already
        /// in place.
        /// </summary>
        private void OnConfirm()
        {
            ServiceLocator.Get<IRunService>().StartRun(null);
            ServiceLocator.Get<ISceneService>().LoadScene("DungeonScene");
        }
    }
}
