/*
 * Holds the weapon definitions and decides which are unlocked, keeping unlocks in the shared save
 * data. Reconciliation compares each locked weapon's unlock phase with the beer count its giver
 * NPC has received, records every newly met unlock, and raises one change event per pass.
 */
using System;
using System.Collections.Generic;

namespace PriroRex
{
    public class WeaponService : IWeaponService
    {
        public event Action OnUnlocksChanged;
        private readonly List<WeaponDef> _weapons = new List<WeaponDef>();
        private readonly Dictionary<string, WeaponDef> _byId = new Dictionary<string, WeaponDef>();
        private readonly SaveData _save;
        private readonly IDialogueService _dialogue;

        public WeaponService(SaveData save, WeaponDef[] weapons, IDialogueService dialogue)
        {
            _save = save;
            _dialogue = dialogue;
            if (weapons != null)
            {
                foreach (var w in weapons)
                {
                    // Null definitions and ones without an id are dropped from both the list and
                    // the lookup. With a duplicate id, both list entries stay but the lookup
                    // points to the last one.
                    if (w == null || string.IsNullOrEmpty(w.WeaponId)) continue;
                    _weapons.Add(w);
                    _byId[w.WeaponId] = w;
                }
            }
        }

        public IReadOnlyList<WeaponDef> AllWeapons => _weapons;

        public WeaponDef Get(string weaponId)
        {
            return weaponId != null && _byId.TryGetValue(weaponId, out var w) ? w : null;
        }

        public bool IsUnlocked(string weaponId) => _save.WeaponUnlocks.Contains(weaponId);

        public void ReconcileUnlocks()
        {
            bool changed = false;
            foreach (var w in _weapons)
            {
                if (_save.WeaponUnlocks.Contains(w.WeaponId)) continue;
                if (string.IsNullOrEmpty(w.giverNpcId)) continue;
                // Example: with unlockPhase 2 and a beer count of 1 the weapon stays locked, and
                // once the count reaches 2 it unlocks on the next pass.
                if (_dialogue.GetBeerCount(w.giverNpcId) < w.unlockPhase) continue;

                _save.WeaponUnlocks.Add(w.WeaponId);
                changed = true;
            }
            if (changed) OnUnlocksChanged?.Invoke();
        }
    }
}
