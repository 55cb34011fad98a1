/*
 * Manages permanent upgrades paid for with ancestral memory. Levels live in SaveData.UpgradeLevels
 * keyed by upgrade id. Each definition's costPerLevel length sets its maximum level, and its
 * effectPerLevel entries add up into stat bonuses. Upgrades and forced changes are saved through
 * the repository right away.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriroRex
{
    public class ProgressionService : IProgressionService
    {
        private readonly SaveData _saveData;
        private readonly UpgradeDef[] _upgrades;
        private readonly IResourceService _resources;
        private readonly IProgressionRepository _repository;
        /// <summary>
        /// Used for lookups by id; _upgrades is still walked directly to sum bonuses.
        /// </summary>
        private readonly Dictionary<string, UpgradeDef> _upgradeMap = new();

        public ProgressionService(SaveData saveData, UpgradeDef[] upgrades, IResourceService resources, IProgressionRepository repository)
        {
            _saveData = saveData;
            _upgrades = upgrades;
            _resources = resources;
            _repository = repository;
            foreach (var u in upgrades)
                _upgradeMap[u.upgradeId] = u;
        }

        /// <summary>
        /// Upgrades never bought report level 0.
        /// </summary>
        public int GetLevel(string upgradeId)
        {
            return _saveData.UpgradeLevels.TryGetValue(upgradeId, out var level) ? level : 0;
        }

        /// <summary>
        /// The current level indexes the cost of the next level. With costPerLevel [10, 20], level
        /// 0 costs 10, level 1 costs 20, and level 2 is the maximum.
        /// </summary>
        public bool CanUpgrade(string upgradeId)
        {
            if (!_upgradeMap.TryGetValue(upgradeId, out var def))
                return false;
            var currentLevel = GetLevel(upgradeId);
            if (currentLevel >= def.costPerLevel.Length)
                return false;
            return _resources.Get(ResourceType.AncestralMemory) >= def.costPerLevel[currentLevel];
        }

        /// <summary>
        /// CanUpgrade has already confirmed the resources, so the Spend here succeeds before the
        /// level goes up.
        /// </summary>
        public void Upgrade(string upgradeId)
        {
            if (!CanUpgrade(upgradeId)) return;
            var def = _upgradeMap[upgradeId];
            var level = GetLevel(upgradeId);
            _resources.Spend(ResourceType.AncestralMemory, def.costPerLevel[level]);
            if (!_saveData.UpgradeLevels.ContainsKey(upgradeId))
                _saveData.UpgradeLevels[upgradeId] = 0;
            _saveData.UpgradeLevels[upgradeId]++;
            _repository.Save(_saveData);
        }

        /// <summary>
        /// Sums the first level-many effects of every upgrade whose statType matches. For example,
        /// with level 2 and effects [0.1, 0.2, 0.3] the bonus is 0.3. A level past the effect
        /// array's end adds nothing more.
        /// </summary>
        public float GetStatBonus(StatType type)
        {
            float bonus = 0f;
            foreach (var def in _upgrades)
            {
                if (def.statType != type) continue;
                var level = GetLevel(def.upgradeId);
                for (var i = 0; i < level && i < def.effectPerLevel.Length; i++)
                    bonus += def.effectPerLevel[i];
            }
            return bonus;
        }

        public bool HasUpgrade(string upgradeId) => _upgradeMap.ContainsKey(upgradeId);

        /// <summary>
        /// Unknown ids are ignored. The level is clamped to 0 through the maximum; for example,
        /// with 2 costs, a request of 5 becomes 2.
        /// </summary>
        public void ForceSetLevel(string upgradeId, int level)
        {
            if (!_upgradeMap.TryGetValue(upgradeId, out var def)) return;
            _saveData.UpgradeLevels[upgradeId] = Mathf.Clamp(level, 0, def.costPerLevel.Length);
            _repository.Save(_saveData);
        }

        public void ClearAllUpgrades()
        {
            _saveData.UpgradeLevels.Clear();
            _repository.Save(_saveData);
        }
    }
}
