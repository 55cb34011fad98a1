/*
 * Serializable root of the persistent save: currencies, upgrade levels, unlocked weapons, per-NPC
 * dialogue state, beer given this visit and the active run.
 */
using System.Collections.Generic;

namespace PriroRex
{
    [System.Serializable]
    public class SaveData
    {
        public int Ore;
        public int Beer;
        public int AncestralMemory;
        public Dictionary<string, int> UpgradeLevels = new();
        /// <summary>
        /// A new save starts with Axe already unlocked.
        /// </summary>
        public List<string> WeaponUnlocks = new() { "Axe" };
        // npcId → закрытых линий диалога; >=0: квестовый прогресс диалога, <0: new monument-плашка
        public Dictionary<string,int> NpcDialogueState = new();
        public HashSet<string> NpcsBeerGivenThisVisit = new();
        public ActiveRunData ActiveRun;
    }
}
