/*
 * Tracks the skills picked during a run with their levels, and applies each skill's effect to the
 * player. Effects are applied only while a player is attached through ApplyAll. Before that,
 * AddOrLevelUp records the level without applying anything, and ApplyAll later applies every
 * recorded skill. A level-up removes the old effect before applying a fresh one at the new level.
 * Skill offers are drawn from the registry by category, and the skill list can be copied into and
 * restored from run data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriroRex
{
    public class SkillService : ISkillService
    {
        private readonly SkillRegistry _registry;
        /// <summary>
        /// One runtime entry per skill, matched by the definition's name.
        /// </summary>
        private readonly List<SkillRuntimeData> _skills = new List<SkillRuntimeData>();
        /// <summary>
        /// The live effect for each skill name, kept so it can be removed from the player before a
        /// level-up or in RemoveAll.
        /// </summary>
        private readonly Dictionary<string, ISkillEffect> _activeEffects = new Dictionary<string, ISkillEffect>();
        private PlayerController _player;

        public IReadOnlyList<SkillRuntimeData> ActiveSkills => _skills;

        public event Action<SkillDef, int> OnSkillChanged;
        public event Action<RuneCategory, Action> OnSkillPickRequested;

        public SkillService(SkillRegistry registry)
        {
            _registry = registry;
        }

        public void AddOrLevelUp(SkillDef def)
        {
            var existing = _skills.Find(s => s.SkillId == def.name);
            if (existing != null)
            {
                if (existing.Level >= def.MaxLevel) return; // já maxado
                if (_activeEffects.TryGetValue(def.name, out var oldEffect))
                {
                    oldEffect.Remove(_player);
                    _activeEffects.Remove(def.name);
                }
                existing.Level++;
                // Effects take a zero-based level index, so reaching level 2 applies index 1.
                ApplyEffect(def, existing.Level - 1);
            }
            else
            {
                var newSkill = new SkillRuntimeData { SkillId = def.name, Level = 1 };
                _skills.Add(newSkill);
                ApplyEffect(def, 0);
            }

            int level = _skills.Find(s => s.SkillId == def.name).Level;
            OnSkillChanged?.Invoke(def, level);
        }

        public void ApplyAll(PlayerController player)
        {
            _player = player;
            foreach (var runtime in _skills)
            {
                SkillDef def = _registry.Find(runtime.SkillId);
                if (def == null) continue;
                // Skills whose id has no matching registry definition are skipped.
                ApplyEffect(def, runtime.Level - 1);
            }
        }

        public void RemoveAll(PlayerController player)
        {
            foreach (var kvp in _activeEffects)
                kvp.Value.Remove(player);
            _activeEffects.Clear();
            // The skill list is cleared as well, so a later ApplyAll has nothing to apply until
            // RestoreSkills or AddOrLevelUp fills it again.
            _skills.Clear();
            _player = null;
        }

        public List<SkillDef> PickForCategory(RuneCategory category)
        {
            var candidates = new List<SkillDef>(_registry.GetByCategory(category));

            Func<SkillDef, bool> belowMaxLevel = d =>
            {
                var existing = _skills.Find(s => s.SkillId == d.name);
                return existing == null || existing.Level < d.MaxLevel;
            };
            // A skill qualifies if it is not yet taken or is still below its MaxLevel.
            candidates = candidates.Where(belowMaxLevel).ToList();

            if (candidates.Count == 0)
            {
                // When the requested category has nothing left, a random other category with at
                // least one eligible skill is picked and the pick is retried there. That retry
                // finds candidates, so it does not recurse again.
                var otherCategories = Enum.GetValues(typeof(RuneCategory))
                    .Cast<RuneCategory>()
                    .Where(c => c != category && _registry.GetByCategory(c).Any(belowMaxLevel))
                    .ToList();
                if (otherCategories.Count == 0) return new List<SkillDef>();
                var fallback = otherCategories[UnityEngine.Random.Range(0, otherCategories.Count)];
                return PickForCategory(fallback);
            }

            // Shuffle from the end: each position swaps with a random index at or below it.
            // Integer Range excludes its upper bound, hence i + 1.
            for (int i = candidates.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (candidates[i], candidates[j]) = (candidates[j], candidates[i]);
            }

            // Returns up to three skills, or fewer if fewer are eligible.
            return candidates.Take(3).ToList();
        }

        public void RequestSkillPick(RuneCategory category, Action onComplete)
        {
            // Only forwards the category and onComplete to subscribers. Nothing happens if there
            // are none.
            OnSkillPickRequested?.Invoke(category, onComplete);
        }

        public void SaveTo(ActiveRunData runData)
        {
            // The list itself is new, but the SkillRuntimeData objects are shared with the run
            // data.
            runData.ActiveSkills = new List<SkillRuntimeData>(_skills);
        }

        public void RestoreSkills(ActiveRunData runData)
        {
            _skills.Clear();
            // Restores ids and levels only. Effects are applied later by ApplyAll.
            if (runData?.ActiveSkills != null)
                _skills.AddRange(runData.ActiveSkills);
        }

        private void ApplyEffect(SkillDef def, int levelIndex)
        {
            // With no player attached, nothing is applied or tracked.
            if (_player == null) return;
            ISkillEffect effect = def.CreateEffect();
            if (effect == null) return;
            effect.Apply(_player, levelIndex);
            _activeEffects[def.name] = effect;
        }
    }
}
