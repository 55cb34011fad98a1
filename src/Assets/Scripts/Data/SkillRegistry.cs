/*
 * Asset listing every SkillDef, with lookup by asset name and filtering by rune category.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriroRex
{
    [CreateAssetMenu(menuName = "Game/SkillRegistry")]
    public class SkillRegistry : ScriptableObject
    {
        public List<SkillDef> AllSkills = new();

        /// <summary>
        /// Matches the Unity asset name, not SkillName. Returns null when nothing matches, and with
        /// duplicates the first in list order wins.
        /// </summary>
        public SkillDef Find(string skillName) =>
            AllSkills.FirstOrDefault(s => s.name == skillName);

        public List<SkillDef> GetByCategory(RuneCategory category) =>
            AllSkills.Where(s => s.Category == category).ToList();
    }
}
