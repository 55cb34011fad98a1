/*
 * One card in a skill choice. It shows a skill's icon, localized name, description and the level
 * it would reach, and passes the skill to a callback when selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PriroRex
{
    public class SkillCardWidget : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI skillNameText;
        [SerializeField] private TextMeshProUGUI descriptionText;
        [SerializeField] private TextMeshProUGUI levelText;
        [SerializeField] private Button selectButton;

        private SkillDef _def;
        private Action<SkillDef> _onPicked;

        public void Setup(SkillDef def, int currentLevel, Action<SkillDef> onPicked)
        {
            _def = def;
            _onPicked = onPicked;

            var loc = ServiceLocator.Get<ILocalizationService>();

            if (icon != null) icon.sprite = def.Icon;
            if (skillNameText != null) skillNameText.text = Localize(loc, def.nameKey, def.SkillName);
            if (descriptionText != null) descriptionText.text = Localize(loc, def.descKey, def.Description);
            // Shows the next level, so a currentLevel of 2 displays 3.
            if (levelText != null) levelText.text = (currentLevel + 1).ToString();

            // Old listeners are cleared so a reused card fires only the latest callback.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(() => _onPicked?.Invoke(_def));
        }

        private static string Localize(ILocalizationService loc, string key, string fallback)
        {
            if (loc == null || string.IsNullOrEmpty(key)) return fallback;
            string result = loc.Get(key);
            // A result equal to the key is treated as a missing translation and falls back to the
            // definition's own text.
            return result == key ? fallback : result;
        }
    }
}
