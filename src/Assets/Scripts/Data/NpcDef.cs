/*
 * Asset for one NPC: its id, localized name key, portrait and ordered dialogue keys.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(menuName = "Game/NpcDef")]
    public class NpcDef : ScriptableObject
    {
        public string npcId;
        public string nameKey;      // локализованное имя
        public Sprite portrait;
        public string[] dialogueKeys; // линейный сюжет, индекс = прогресс
    }
}
