/*
 * Asset defining one skill: text and lore keys, rune category, effect type, max level, icon, VFX
 * prefabs and four per-level value arrays whose meaning depends on EffectType. CreateEffect passes
 * it to SkillEffectFactory.
 */
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(menuName = "Game/SkillDef")]
    public class SkillDef : ScriptableObject
    {
        public string nameKey;
        [TextArea] public string descKey; // abstract lore description (cryptic)
        public RuneCategory Category;

        public SkillEffectType EffectType;
        public string SkillName;
        [TextArea] public string Description;
        [Range(1, 5)] public int MaxLevel = 5;
        public Sprite Icon;
        public GameObject VfxPrefab;   // passive / effect / buff visual
        public GameObject VfxPrefab2;  // secondary (e.g. DoT damage flash)

        [Header("Level-scaled values (meaning depends on EffectType, see SkillEffectFactory)")]
        public float[] V1 = new float[5];
        public float[] V2 = new float[5];
        public float[] V3 = new float[5];
        public float[] V4 = new float[5];

        public ISkillEffect CreateEffect() => SkillEffectFactory.Create(this);
        /// <summary>
        /// level is used directly as the array index. A null array or an out-of-range index gives
        /// an empty string. The value is formatted with at most two decimals, so 1.5 gives "1.5"
        /// and 2.0 gives "2".
        /// </summary>
        public string GetValueAtLevel(int level)
        {
            if (V1 == null || V1.Length <= level) return "";
            return V1[level].ToString("0.##");
        }
    }
}
