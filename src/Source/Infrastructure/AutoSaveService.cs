/*
 * Writes the current game state to the repository. The constructor subscribes Save to the run's
 * change event, so every run start, end and room advance triggers a save. Save copies the three
 * resource amounts into the shared SaveData and stores the current run, or null when there is
 * none.
 */
using UnityEngine;

namespace PriroRex
{
    public class AutoSaveService : ISaveService
    {
        private readonly SaveData _saveData;
        private readonly IResourceService _resources;
        private readonly IRunService _run;
        private readonly IProgressionRepository _repo;
        private readonly ISkillService _skills;

        public AutoSaveService(SaveData saveData, IResourceService resources, IRunService run, IProgressionRepository repo, ISkillService skills)
        {
            _saveData = saveData;
            _resources = resources;
            _run = run;
            _repo = repo;
            _skills = skills;
            // Subscribed for the lifetime of this service; nothing here unsubscribes.
            _run.OnRunStateChanged += Save;
        }

        public void Save()
        {
            _saveData.Ore = _resources.Get(ResourceType.Ore);
            _saveData.Beer = _resources.Get(ResourceType.Beer);
            _saveData.AncestralMemory = _resources.Get(ResourceType.AncestralMemory);
            // Skill state is written into the run only when the skill service is the concrete
            // SkillService and a run exists.
            if (_run.CurrentRun != null)
                (_skills as SkillService)?.SaveTo(_run.CurrentRun);
            _saveData.ActiveRun = _run.CurrentRun;
            _repo.Save(_saveData);
            Debug.Log("AutoSaveService: saved");
        }
    }
}
