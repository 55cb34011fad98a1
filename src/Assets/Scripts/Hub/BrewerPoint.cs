using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    /// <summary>
    /// Hub beer brewery point: trading post with exactly one offer — 20 Ore -> 1 beer.
    /// Shows a confirmation dialog while the player is inside the trigger. The confirm button is wired
    /// in code.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class BrewerPoint : MonoBehaviour
    {
        [SerializeField] private GameObject dialogPanel;
        [SerializeField] private Button confirmButton;

        private const int OreCost = 20;

        private void Awake()
        {
            // The dialog stays hidden until a player enters the trigger.
            dialogPanel.SetActive(false);
            // Removed again in OnDestroy, so the button never calls into a destroyed point.
            confirmButton.onClick.AddListener(OnConfirm);
        }

        private void OnDestroy()
        {
            confirmButton.onClick.RemoveListener(OnConfirm);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only colliders tagged "Player" open or close the dialog.
            if (!other.CompareTag("Player")) return;
            dialogPanel.SetActive(true);
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.CompareTag("Player")) return;
            dialogPanel.SetActive(false);
        }

        private void OnConfirm()
        {
            var resources = ServiceLocator.Get<IResourceService>();
            // Beer is granted only when the full ore cost was spent. Each click is one separate
            // trade.
            if (resources.Spend(ResourceType.Ore, OreCost))
            {
                resources.Add(ResourceType.Beer, 1);
                return;
            }
            Debug.Log($"[BrewerPoint] Not enough ore (need {OreCost})");
        }
    }
}
