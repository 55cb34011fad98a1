/*
 * Loads the "ru" string table from a JSON TextAsset under Resources and looks strings up by key.
 * If the asset is missing, it logs an error and keeps an empty table, so every lookup then returns
 * its key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace PriroRex
{
    public class LocalizationService : ILocalizationService
    {
        private const string Language = "ru";
        /// <summary>
        /// The empty dictionary is the fallback when the asset is not found.
        /// </summary>
        private readonly Dictionary<string, string> _strings = new();

        public LocalizationService()
        {
            var asset = Resources.Load<TextAsset>($"Localization/{Language}");
            if (asset != null)
                _strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
            else
                Debug.LogError($"[LocalizationService] Resources/Localization/{Language} not found");
        }

        /// <summary>
        /// A missing key returns the key itself. Without args the value is returned as-is, so
        /// braces in it are not treated as format placeholders.
        /// </summary>
        public string Get(string key, params object[] args)
        {
            if (!_strings.TryGetValue(key, out var value))
                return key;
            return args.Length == 0 ? value : string.Format(value, args);
        }
    }
}
