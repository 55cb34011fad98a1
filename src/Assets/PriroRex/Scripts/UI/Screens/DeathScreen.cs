/*
 * Shows the current run's earned memory and ore when enabled, and loads the hub scene when the
 * return button is pressed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PriroRex
{
    public class DeathScreen : BaseScreen, ISceneRegisterable
    {
        public void RegisterSelf()
        {
            ServiceLocator.Get<IScreenService>().Register(this);
        }
        [SerializeField] private TextMeshProUGUI memoryEarnedText;
        [SerializeField] private TextMeshProUGUI oreEarnedText;
        [SerializeField] private Button returnToHubButton;

        private void Awake()
        {
            returnToHubButton.onClick.AddListener(OnReturnToHub);
        }

        private void OnEnable()
        {
            var runService = ServiceLocator.Get<IRunService>();
            var progressionService = ServiceLocator.Get<IProgressionService>();
            var run = runService.CurrentRun;

            // The memory bonus adds to a base of 1. A bonus of 0.25 with 40 memory collected shows
            // RoundToInt(50), which is 50.
            float memBonus = 1f + progressionService.GetStatBonus(StatType.MemoryGainRate);
            // With no current run, both values show 0.
            int memory = run != null ? Mathf.RoundToInt(run.AncestralMemoryCollectedThisRun * memBonus) : 0;
            int ore = run != null ? run.OreCollectedThisRun : 0;

            memoryEarnedText.text = $"{memory}";
            oreEarnedText.text = $"{ore}";
        }

        private void OnDestroy()
        {
            returnToHubButton.onClick.RemoveListener(OnReturnToHub);
        }

        private void OnReturnToHub()
        {
            ServiceLocator.Get<ISceneService>().LoadScene("HubScene");
        }
    }
}
