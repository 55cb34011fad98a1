/*
 * Shows one equipped skill as a slot. SetSkill activates the slot and fills in the icon, the level
 * number and a border colour chosen by the skill's category, while Clear just hides the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PriroRex
{
    public class SkillSlotWidget : MonoBehaviour
    {
        // Colori per categoria, indicizzati dal valore numerico della categoria.
        static readonly Color[] CategoryColors = new Color[]
        {
            new Color(1f, 0.3f, 0.1f),    // rosso/arancione
            new Color(0.4f, 0.6f, 1f),    // blu cyan
            new Color(0.6f, 0.5f, 0.3f),  // bronze/terracotta
            new Color(0.2f, 0.9f, 0.3f),  // verde
            new Color(0.8f, 0.2f, 0.8f),  // magenta/viola
        };

        [SerializeField] Image icon;
        [SerializeField] TextMeshProUGUI levelText;
        [SerializeField] Image categoryBorder;

        public void SetSkill(SkillDef def, int level)
        {
            gameObject.SetActive(true);
            if (icon) icon.sprite = def.Icon;
            if (levelText) levelText.text = level.ToString();
            // The category's numeric value indexes CategoryColors directly, so it must be between
            // 0 and 4, because the array holds five colours.
            if (categoryBorder) categoryBorder.color = CategoryColors[(int)def.Category];
        }

        public void Clear() => gameObject.SetActive(false);
    }
}
