/*
 * Asset for one purchasable upgrade: its id, text keys, the stat it affects, and per-level cost
 * and effect arrays.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(menuName = "Game/UpgradeDef")]
    public class UpgradeDef : ScriptableObject
    {
        public string upgradeId;
        public string nameKey;
        public string descKey;
        public StatType statType;
        public int[] costPerLevel;
        public float[] effectPerLevel;
    }
}
