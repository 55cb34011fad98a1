/*
 * Builds every game service once in Awake, registers each in ServiceLocator under its interface,
 * and then chooses the first scene. A single SaveData instance from the JSON repository goes to
 * the resource, run, progression, dialogue, weapon and auto-save services, so they all read and
 * change the same object. Constructors that take an earlier service need that service built first,
 * which sets the order below.
 */
using UnityEngine;

namespace PriroRex
{
    public class Bootstrap : MonoBehaviour
    {
        [SerializeField] private SkillRegistry skillRegistry;
        [SerializeField] private NpcDef[] npcDefs;
        [SerializeField] private WeaponDef[] weaponDefs;
        [SerializeField] private UpgradeDef[] upgradeDefs;
        [SerializeField] private VfxMapping[] vfxMappings;
        [SerializeField] private SfxMapping[] sfxMappings;
        [SerializeField] private MusicConfig musicConfig;

        private void Awake()
        {
            ServiceLocator.Register<ILocalizationService>(new LocalizationService());

            var saveRepo = new JsonProgressionRepository();
            ServiceLocator.Register<IProgressionRepository>(saveRepo);
            // Loaded before any service is constructed, because the constructors below take this
            // object.
            var saveData = saveRepo.Load();

            var resourceService = new ResourceService(saveData);
            ServiceLocator.Register<IResourceService>(resourceService);

            var runService = new RunService(saveData);
            ServiceLocator.Register<IRunService>(runService);

            ServiceLocator.Register<IGameStateService>(new GameStateMachine());

            var progressionService = new ProgressionService(saveData, upgradeDefs, resourceService,
                saveRepo);
            ServiceLocator.Register<IProgressionService>(progressionService);

            // Skill registry + service must exist BEFORE WeaponService so conduit
            // modifiers count when reconciling weapon unlocks on load.
            ServiceLocator.Register(skillRegistry);
            var skillService = new SkillService(skillRegistry);
            ServiceLocator.Register<ISkillService>(skillService);

            ServiceLocator.Register<ISceneService>(new SceneService());
            ServiceLocator.Register<IScreenService>(new ScreenService());
            ServiceLocator.Register<ICameraService>(new CinemachineService());
            ServiceLocator.Register<IAudioService>(new AudioService(sfxMappings, musicConfig));
            ServiceLocator.Register<IVfxService>(new VfxService(vfxMappings));
            var dialogue = new DialogueService(saveData, npcDefs);
            ServiceLocator.Register<IDialogueService>(dialogue);
            var weaponService = new WeaponService(saveData, weaponDefs, dialogue);
            // ReconcileUnlocks runs before registration, so any later lookup of IWeaponService
            // gets an instance that has already been reconciled.
            weaponService.ReconcileUnlocks();
            ServiceLocator.Register<IWeaponService>(weaponService);

            // Auto-save hub: mutating services publish Dirty; one-shot lifecycle
            // points (scene loaded, run ended, app paused/quit) publish an immediate save.
            var saveService = new AutoSaveService(saveData, resourceService, runService, saveRepo,
                skillService);
            ServiceLocator.Register<ISaveService>(saveService);
            ApplicationLifecycleListener.Ensure(saveService);

            Debug.Log("Bootstrap: all services initialized");

            // A missing first_launch key marks the first start. The flag is written and saved at
            // once so later launches take the else branch. The player then goes straight into a
            // run started with null and DungeonScene.
            if (!PlayerPrefs.HasKey("first_launch"))
            {
                PlayerPrefs.SetInt("first_launch", 1);
                PlayerPrefs.Save();
                ServiceLocator.Get<IRunService>().StartRun(null);
                ServiceLocator.Get<ISceneService>().LoadScene("DungeonScene");
            }
            else
            {
                // On later launches the scene service picks the scene, given the loaded save data.
                ServiceLocator.Get<ISceneService>().LoadInitialScene(saveData);
            }
        }
    }
}
