/*
 * Tracks NPC dialogue progress that grows with the beers given. The count for each NPC lives in
 * SaveData.NpcDialogueState and picks which dialogue key to show. SaveData.NpcsBeerGivenThisVisit
 * limits beer to once per NPC per visit. This service and RunService.EndRun both clear that set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
    public class DialogueService : IDialogueService
    {
        private readonly SaveData _saveData;
        private readonly Dictionary<string, NpcDef> _npcMap = new();

        public DialogueService(SaveData saveData, NpcDef[] npcs)
        {
            _saveData = saveData;
            // For a duplicate npcId, the later definition wins.
            foreach (var npc in npcs)
                _npcMap[npc.npcId] = npc;
        }

        /// <summary>
        /// An NPC that has never had beer counts as 0.
        /// </summary>
        public int GetBeerCount(string npcId)
        {
            return _saveData.NpcDialogueState.TryGetValue(npcId, out var count) ? count : 0;
        }

        /// <summary>
        /// Unknown NPCs give an empty string. The index is capped at the last key; for example,
        /// with 3 keys and a count of 5, the index is min(5, 2) = 2.
        /// </summary>
        public string GetDialogue(string npcId)
        {
            if (!_npcMap.TryGetValue(npcId, out var npc))
                return string.Empty;
            var index = Mathf.Min(GetBeerCount(npcId), npc.dialogueKeys.Length - 1);
            return npc.dialogueKeys[index];
        }

        /// <summary>
        /// Beer is refused once the count reaches the last key's index. With 3 keys, beer is
        /// allowed at counts 0 and 1 but not at 2. It is also refused if beer was already given
        /// this visit.
        /// </summary>
        public bool CanGiveBeer(string npcId)
        {
            if (!_npcMap.TryGetValue(npcId, out var npc))
                return false;
            if (GetBeerCount(npcId) >= npc.dialogueKeys.Length - 1)
                return false;
            return !_saveData.NpcsBeerGivenThisVisit.Contains(npcId);
        }

        /// <summary>
        /// Does not check CanGiveBeer itself, so callers check first.
        /// </summary>
        public void GiveBeer(string npcId)
        {
            if (!_saveData.NpcDialogueState.ContainsKey(npcId))
                _saveData.NpcDialogueState[npcId] = 0;
            _saveData.NpcDialogueState[npcId]++;
            _saveData.NpcsBeerGivenThisVisit.Add(npcId);
        }

        /// <summary>
        /// Clears both the progress and the per-visit mark for one NPC.
        /// </summary>
        public void ResetDialogue(string npcId)
        {
            _saveData.NpcDialogueState.Remove(npcId);
            _saveData.NpcsBeerGivenThisVisit.Remove(npcId);
        }

        public void ResetAllDialogues()
        {
            _saveData.NpcDialogueState.Clear();
            _saveData.NpcsBeerGivenThisVisit.Clear();
        }

        /// <summary>
        /// Clearing the per-visit set lets every NPC take beer again without touching progress.
        /// </summary>
        public void UnlockBeerVisit()
        {
            _saveData.NpcsBeerGivenThisVisit.Clear();
        }
    }
}
