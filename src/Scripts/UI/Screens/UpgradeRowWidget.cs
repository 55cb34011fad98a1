/*
 * Displays one upgrade row backed by a progression service. Init stores the services, hooks the
 * button and draws the row. Refresh redraws the level, cost and button state. A click upgrades and
 * then redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PriroRex
{
    public class UpgradeRowWidget : MonoBehaviour
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text levelText;
        [SerializeField] TMP_Text costText;
        [SerializeField] TMP_Text descrText;
        [SerializeField] Button upgradeButton;
        [SerializeField] public UpgradeDef def;

        IProgressionService _progression;
        ILocalizationService _loc;

        public void Init(IProgressionService progression, ILocalizationService loc)
        {
            _progression = progression;
            _loc = loc;
            upgradeButton.onClick.AddListener(OnUpgradeClicked);
            Refresh();
        }

        public void Refresh()
        {
            // Does nothing until Init has supplied the service and a def is assigned.
            if (_progression == null || def == null) return;

            int cur = _progression.GetLevel(def.upgradeId);
            // The length of the cost array is the level cap. With three costs, levels 0 to 2 show
            // a price and level 3 counts as maxed.
            bool maxed = cur >= def.costPerLevel.Length;

            nameText.text = _loc.Get(def.nameKey);
            descrText.text = _loc.Get(def.descKey);
            levelText.text = $"{cur}";

            if (!maxed)
            {
                // The next level's price is indexed by the current level, so at level 1 the row
                // shows costPerLevel[1].
                int cost = def.costPerLevel[cur];
                costText.text = $"{cost}";
                upgradeButton.interactable = _progression.CanUpgrade(def.upgradeId);
            }
            else
            {
                costText.text = string.Empty;
                upgradeButton.interactable = false;
            }
        }

        void OnUpgradeClicked()
        {
            // Refresh right after the upgrade rereads the new level, so the cost and button state
            // move on, or the row switches to its maxed state.
            _progression.Upgrade(def.upgradeId);
            Refresh();
        }

        void OnDestroy() => upgradeButton.onClick.RemoveListener(OnUpgradeClicked);
    }
}
