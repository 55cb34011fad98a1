/*
 * Stores SaveData as indented JSON in save.json under Unity's persistent data path. A missing file
 * or a null result loads as a fresh SaveData. Reset deletes the file.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace PriroRex
{
    public class JsonProgressionRepository : IProgressionRepository
    {
        /// <summary>
        /// Replace makes Json.NET build new collections and objects from the JSON, not merge into
        /// the ones SaveData's initializers already created.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private readonly string _savePath;

        public JsonProgressionRepository()
        {
            _savePath = Path.Combine(Application.persistentDataPath, "save.json");
        }

        public SaveData Load()
        {
            if (!File.Exists(_savePath))
                return new SaveData();
            var json = File.ReadAllText(_savePath);
            return JsonConvert.DeserializeObject<SaveData>(json, Settings) ?? new SaveData();
        }

        public void Save(SaveData data)
        {
            var json = JsonConvert.SerializeObject(data, Formatting.Indented, Settings);
            // Overwrites the whole file on each save.
            File.WriteAllText(_savePath, json);
        }

        public void Reset()
        {
            if (File.Exists(_savePath))
                File.Delete(_savePath);
        }
    }
}
