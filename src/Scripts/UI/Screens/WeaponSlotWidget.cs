/*
 * Binds a weapon definition to a card, filling in the icon and localized texts. When the weapon is
 * locked, it shows an overlay whose hint names the NPC who gives the weapon and the unlock phase.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PriroRex
{
    /// <summary>
    /// Card arma. Mostra icon, nome, riga statistiche, special description.
    /// Se non unlocked: overlay con hint localizzato (NPC che la dà + fase di sblocco).
    /// </summary>
    public class WeaponSlotWidget : MonoBehaviour
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text statText;
        [SerializeField] TMP_Text specialText;
        [SerializeField] GameObject lockedOverlay;
        [SerializeField] TMP_Text lockedHintText;

        public void Bind(WeaponDef def, bool unlocked, ILocalizationService loc)
        {
            if (icon != null)
            {
                icon.sprite = def.icon;
                // The image is turned off when the def has no sprite, instead of drawing an empty
                // image.
                icon.enabled = def.icon != null;
            }
            if (nameText != null) nameText.text = loc.Get(def.nameKey);
            if (statText != null) statText.text = loc.Get(def.statLineKey);
            if (specialText != null) specialText.text = loc.Get(def.specialDescKey);

            if (lockedOverlay != null) lockedOverlay.SetActive(!unlocked);
            // With no giver id the NPC name is "?"; otherwise it is looked up under "npc." plus
            // the id plus ".name". When the weapon is unlocked, the hint text is left unchanged.
            if (!unlocked && lockedHintText != null)
                lockedHintText.text = loc.Get("arsenal.locked.hint",
                    string.IsNullOrEmpty(def.giverNpcId) ? "?" : loc.Get("npc." + def.giverNpcId + ".name"),
                    def.unlockPhase);
        }
    }
}
