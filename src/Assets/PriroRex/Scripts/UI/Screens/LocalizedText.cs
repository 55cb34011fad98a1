/*
 * At start, treats the component's authored text as a localization key and replaces it with the
 * localized string.
 */
using TMPro;
using UnityEngine;

namespace PriroRex
{
    [RequireComponent(typeof(TMP_Text))]
    public class LocalizedText : MonoBehaviour
    {
        private void Start()
        {
            var text = GetComponent<TMP_Text>();
            text.text = ServiceLocator.Get<ILocalizationService>().Get(text.text);
        }
    }
}
