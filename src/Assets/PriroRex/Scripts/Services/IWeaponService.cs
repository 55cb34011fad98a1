using System;
using System.Collections.Generic;

namespace PriroRex
{
    public interface IWeaponService
    {
        event Action OnUnlocksChanged;
        IReadOnlyList<WeaponDef> AllWeapons { get; }
        bool IsUnlocked(string weaponId);
        void ReconcileUnlocks();
    }
}
