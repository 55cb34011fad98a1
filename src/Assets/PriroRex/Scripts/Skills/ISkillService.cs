/*
 * Contract for the skill service: a list of active skills, adding or levelling a skill with a
 * change event, applying or removing all skills on a player, and skill picks per rune category
 * that call back when done.
 */
using System;
using System.Collections.Generic;

namespace PriroRex
{
    public interface ISkillService
    {
        IReadOnlyList<SkillRuntimeData> ActiveSkills { get; }
        event Action<SkillDef, int> OnSkillChanged;
        event Action<RuneCategory, Action> OnSkillPickRequested;
        void AddOrLevelUp(SkillDef def);
        void ApplyAll(PlayerController player);
        void RemoveAll(PlayerController player);
        List<SkillDef> PickForCategory(RuneCategory category);
        void RequestSkillPick(RuneCategory category, Action onComplete);
    }
}
