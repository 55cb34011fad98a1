/*
 * Exercises the hub and progression rules. Most tests boot a full game through Play in a temporary
 * data folder and drive it with typed commands such as goto, key, click and wait. They then read
 * UI state by object name, values from the live services, and the save.json written to that
 * folder, so a check after an action shows what the game persisted. A few tests build
 * ResourceService, DialogueService, WeaponService or JsonProgressionRepository directly to check
 * one rule without a scene. Log output is checked through play.Out, because Play sends
 * EngineHost.Log there, and the assembly disables parallel runs because the engine host and
 * service locator are static.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PriroRex.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PriroRex.Tests
{
    public class HubTests
    {
        /// <summary>
        /// Each helper looks the object up by name at call time, so it reads the state left by the
        /// most recent command.
        /// </summary>
        private static string Text(string name) => Play.Find<TextMeshProUGUI>(name).text;
        private static bool Active(string name) => Play.Find(name).activeInHierarchy;
        private static bool Interactable(string name) => Play.Find<Button>(name).interactable;
        /// <summary>
        /// Reads save.json from disk on every call, so a test that calls it also asserts the game
        /// has already written a save; File.ReadAllText throws if the file is missing.
        /// </summary>
        private static SaveData Saved(Play play) => JsonConvert.DeserializeObject<SaveData>(play.SaveJson);
        /// <summary>
        /// Goes through the service locator, so it reads the resource service of the current boot
        /// rather than a SaveData copy.
        /// </summary>
        private static int Res(ResourceType type) => Play.Get<IResourceService>().Get(type);

        // ---- save and resume ----------------------------------------------------------------

        [Fact]
        public void RepositoryRoundTripKeepsResourcesUpgradesUnlocksDialogueAndTheActiveRun()
        {
            // Play supplies the folder the repository writes to; the check below finds save.json
            // in play.Dir.
            using var play = new Play();
            var repo = new JsonProgressionRepository();
            var data = new SaveData
            {
                Ore = 11, Beer = 2, AncestralMemory = 33,
                UpgradeLevels = { ["max_hp"] = 2 },
                NpcDialogueState = { ["smith"] = 2 },
                NpcsBeerGivenThisVisit = { "smith" },
                ActiveRun = new ActiveRunData
                {
                    CurrentHP = 64, RevivesRemaining = 1, DungeonSeed = 12345, CurrentRoomIndex = 4,
                    CurrentRoomCategory = RuneCategory.Earth, OreCollectedThisRun = 5,
                    ActiveSkills = { new SkillRuntimeData { SkillId = "FireDoT", Level = 2 } },
                },
            };
            // Only Hammer is added, yet the loaded list is Axe then Hammer, so Axe comes in as a
            // default and the expected order depends on it.
            data.WeaponUnlocks.Add("Hammer");
            repo.Save(data);
            Assert.True(File.Exists(Path.Combine(play.Dir, "save.json")));

            var back = repo.Load();
            Assert.Equal((11, 2, 33), (back.Ore, back.Beer, back.AncestralMemory));
            Assert.Equal(2, back.UpgradeLevels["max_hp"]);
            Assert.Equal(new[] { "Axe", "Hammer" }, back.WeaponUnlocks);
            Assert.Equal(2, back.NpcDialogueState["smith"]);
            Assert.Equal(new[] { "smith" }, back.NpcsBeerGivenThisVisit);
            var run = back.ActiveRun;
            Assert.Equal((64, 1, 12345, 4, RuneCategory.Earth, 5),
                (run.CurrentHP, run.RevivesRemaining, run.DungeonSeed, run.CurrentRoomIndex, run.CurrentRoomCategory, run.OreCollectedThisRun));
            var skill = Assert.Single(run.ActiveSkills);
            Assert.Equal(("FireDoT", 2), (skill.SkillId, skill.Level));

            // Reset followed by Load gives a fresh profile: only the default Axe and no active
            // run.
            repo.Reset();
            var fresh = repo.Load();
            Assert.Equal(new[] { "Axe" }, fresh.WeaponUnlocks);
            Assert.Null(fresh.ActiveRun);
        }

        [Fact]
        public void RunInProgressResumesAfterRestartAtItsRoomWithItsHpAndSkills()
        {
            // This first-launch boot begins with a current run. The run is moved to room 3 of the
            // Lightning category and the dungeon is reloaded, so the room that gets built is room
            // 3.
            using var play = new Play(firstLaunch: true);
            Play.Get<IRunService>().AdvanceToRoom(3, RuneCategory.Lightning);
            Play.Get<ISceneService>().LoadScene("DungeonScene");
            // The wait lets the engine build the reloaded dungeon before the player is damaged.
            play.Do("wait 0.1");
            Play.Player.Health.TakeDamage(new DamageData { Amount = 25 });
            Play.Get<ISkillService>().AddOrLevelUp(Play.Get<SkillRegistry>().Find("FireDoT"));
            // 100 max HP minus 25 damage gives 75; checking before the restart shows the later 75
            // is the restored value, not a fresh one.
            Assert.Equal(75, Play.Player.Health.CurrentHp);

            // Restart runs the quit command and boots again on the same folder, so everything
            // checked afterwards comes only from persisted data.
            play.Restart();

            Assert.Equal("DungeonScene", EngineHost.ActiveScene);
            var run = Play.Get<IRunService>().CurrentRun;
            Assert.Equal((3, RuneCategory.Lightning), (run.CurrentRoomIndex, run.CurrentRoomCategory));
            Assert.Equal(75, Play.Player.Health.CurrentHp);
            Assert.Equal("FireDoT", Assert.Single(Play.Get<ISkillService>().ActiveSkills).SkillId);
            // Each build of room 3 logs its room name, once before and once after the restart. Two
            // equal names show the resumed run rebuilt the same room.
            var rooms = Regex.Matches(play.Out.ToString(), @"Room 3: (\w+)").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(2, rooms.Count);
            Assert.Equal(rooms[0], rooms[1]);
        }

        // ---- localization -------------------------------------------------------------------

        [Fact]
        public void LocalizationTranslatesKnownKeysFillsArgumentsAndSceneLabelsShowRussian()
        {
            using var play = new Play();
            var loc = new LocalizationService();
            // Built directly, the service loads the Russian language resource, and a known key
            // returns its translation.
            Assert.Equal("Кузнец Торин", loc.Get("npc.smith.name"));
            // An unknown key comes back unchanged instead of empty or throwing.
            Assert.Equal("no.such.key", loc.Get("no.such.key"));
            // The extra arguments fill the hint's placeholders in order: the smith's name, then
            // the count 2.
            Assert.Equal("Отдаст Кузнец Торин после 2 кружек пива", loc.Get("arsenal.locked.hint", "Кузнец Торин", 2));

            // ExitText stays inactive until Escape opens the exit prompt, and then it shows the
            // localized question.
            Assert.False(Active("ExitText"));
            play.Do("key escape");
            Assert.True(Active("ExitText"));
            Assert.Equal("Выйти из игры?", Text("ExitText"));
        }

        [Fact]
        public void WithoutTheLanguageFileLocalizationLogsAnErrorAndReturnsKeys()
        {
            using var play = new Play();
            // ResourcesPath is static engine state shared by every test, so it is restored in
            // finally. Otherwise later tests would look for language files in a folder that
            // Dispose deletes.
            var resources = EngineHost.ResourcesPath;
            EngineHost.ResourcesPath = play.Dir;
            try
            {
                // The service is created after the path swap, so it looks in a folder that has no
                // Localization/ru resource.
                var loc = new LocalizationService();
                Assert.Equal("npc.smith.name", loc.Get("npc.smith.name"));
                // The missing file is reported through EngineHost.Log, which Play redirects to
                // play.Out.
                Assert.Contains("[Error] [LocalizationService] Resources/Localization/ru not found", play.Out.ToString());
            }
            finally { EngineHost.ResourcesPath = resources; }
        }

        // ---- hub points -----------------------------------------------------------------------

        [Fact]
        public void HubPointShowsItsHintInRangeInteractsOnEAndEscapeThenExitConfirmQuitsAndSaves()
        {
            using var play = new Play();
            // Play writes no save.json when save is null. The check before the exit confirm shows
            // that adding ore alone does not write one.
            var save = Path.Combine(play.Dir, "save.json");
            // The hint object stays inactive until the player stands in range of the point.
            Assert.False(Active("Npc_smithHint"));

            play.Do("goto Npc_smith");
            Assert.True(Active("Npc_smithHint"));
            Assert.Equal("[E] Взаимодействовать", Text("Npc_smithHintText"));
            // Moving away takes the player out of range, and the hint hides again.
            play.Do("move 1 0 1");
            Assert.False(Active("Npc_smithHint"));

            // Do runs its commands in order and returns true only if every one succeeds; All stops
            // at the first false.
            play.Do("goto Npc_smith", "key e");
            Assert.True(Active("DialogueScreen"));
            play.Do("click DialogueClose");
            Assert.False(Active("DialogueScreen"));

            Play.Get<IResourceService>().Add(ResourceType.Ore, 7);
            play.Do("key escape");
            Assert.True(Active("ExitScreen"));
            Assert.False(File.Exists(save));
            // The confirm click returns false as the game quits. Quitting writes the save, so the
            // 7 ore added above shows up in save.json.
            Assert.False(play.Do("click ExitConfirm"));
            Assert.True(EngineHost.QuitRequested);
            Assert.Equal(7, Saved(play).Ore);
        }

        // ---- NPC dialogue and beer -----------------------------------------------------------

        [Fact]
        public void GivingBeerAdvancesTheSmithOncePerVisitAndUnlocksTheHammerAtPhaseTwo()
        {
            // The save sets only Beer = 2; every other field takes its default, so the smith
            // starts at phase 0.
            using var play = new Play(save: """{"Beer":2}""");
            Assert.False(Active("RackModel_Hammer"));
            play.Do("goto Npc_smith", "key e");
            Assert.Equal("Кузнец Торин", Text("NpcName"));
            Assert.Equal("Чего уставился? Руда сама себя не накопает.", Text("DialogueLine"));
            // An open dialogue sets timeScale to 0, pausing the game behind the screen.
            Assert.Equal(0f, Time.timeScale);

            // One beer is spent, the smith moves to phase 1, and the save is written at once. The
            // button hides because the smith has had his beer for this visit.
            play.Do("click GiveBeer");
            Assert.Equal("Неплохое пиво. Мой молот помнит лучшие времена.", Text("DialogueLine"));
            Assert.Equal(1, Res(ResourceType.Beer));
            Assert.False(Active("GiveBeer"));
            var saved = Saved(play);
            Assert.Equal((1, 1), (saved.Beer, saved.NpcDialogueState["smith"]));
            // Phase 1 is below the Hammer's phase, so nothing unlocks yet.
            Assert.False(Play.Get<IWeaponService>().IsUnlocked("Hammer"));

            // Reopening the dialogue in the same visit still hides GiveBeer.
            play.Do("click DialogueClose", "key e");
            Assert.False(Active("GiveBeer"));
            play.Do("click DialogueClose");
            // EndRun(false) starts a new visit and clears the per-visit beer record, so the smith
            // can take a second beer.
            Play.Get<IRunService>().EndRun(false);
            play.Do("key e", "click GiveBeer");
            // The second beer brings the smith to phase 2. This unlocks the Hammer, shows its rack
            // model and adds it to the saved unlocks.
            Assert.Equal("Держи мой молот, он тебе нужнее.", Text("DialogueLine"));
            Assert.True(Play.Get<IWeaponService>().IsUnlocked("Hammer"));
            Assert.True(Active("RackModel_Hammer"));
            Assert.Contains("Hammer", Saved(play).WeaponUnlocks);

            play.Do("click DialogueClose");
            Play.Get<IRunService>().EndRun(false);
            // After another visit reset the service would accept beer, but the button stays hidden
            // with 0 beer in stock. The button needs both the service's permission and a beer to
            // give.
            play.Do("key e");
            Assert.True(Play.Get<IDialogueService>().CanGiveBeer("smith"));
            Assert.Equal(0, Res(ResourceType.Beer));
            Assert.False(Active("GiveBeer"));
        }

        [Fact]
        public void DialogueStopsAtTheLastLineAndReconcileUnlocksOnlyWhenTheGiversCountReachesThePhase()
        {
            using var play = new Play();
            // The smith starts at phase 3 and the hunter at phase 1; Assets.Npcs supplies the NPC
            // definitions.
            var save = new SaveData { NpcDialogueState = { ["smith"] = 3, ["hunter"] = 1 } };
            var dialogue = new DialogueService(save, Assets.Npcs);
            // Phase 3 is the smith's last, so he takes no more beer. GetDialogue returns the
            // localization key of his final line, not translated text.
            Assert.False(dialogue.CanGiveBeer("smith"));
            Assert.Equal("npc.smith.line3", dialogue.GetDialogue("smith"));
            // An unknown NPC id can take no beer and has an empty line; neither call throws.
            Assert.False(dialogue.CanGiveBeer("nobody"));
            Assert.Equal("", dialogue.GetDialogue("nobody"));

            // WeaponService shares the same SaveData, so unlocks land straight in
            // save.WeaponUnlocks.
            var weapons = new WeaponService(save, Assets.Weapons, dialogue);
            int changes = 0;
            weapons.OnUnlocksChanged += () => changes++;
            // The hunter moves to phase 2. The reconcile picks up the Hammer because the smith is
            // already at 3, past its phase of 2, but the hunter is not yet far enough for the
            // Spear.
            dialogue.GiveBeer("hunter");
            // One reconcile that added weapons raises exactly one OnUnlocksChanged.
            weapons.ReconcileUnlocks();
            Assert.Equal(new[] { "Axe", "Hammer" }, save.WeaponUnlocks);
            Assert.Equal(1, changes);

            // UnlockBeerVisit reopens beer giving within the same visit, so the hunter can take
            // another.
            dialogue.UnlockBeerVisit();
            Assert.True(dialogue.CanGiveBeer("hunter"));
            dialogue.GiveBeer("hunter");
            weapons.ReconcileUnlocks();
            // The repeated reconcile adds no duplicate Spear and raises no event, which is why
            // changes stays at 2.
            weapons.ReconcileUnlocks();
            Assert.Equal(new[] { "Axe", "Hammer", "Spear" }, save.WeaponUnlocks);
            Assert.Equal(2, changes);
            Assert.False(dialogue.CanGiveBeer("hunter"));
        }

        // ---- brewer -----------------------------------------------------------------------------

        [Fact]
        public void BrewerTurnsTwentyOreIntoOneBeerAndRefusesWhenOreIsShort()
        {
            // With 25 ore, one brew fits and a second does not.
            using var play = new Play(save: """{"Ore":25}""");
            // The brewer panel opens just by walking up; no E key is needed.
            Assert.False(Active("BrewerPointPanel"));
            play.Do("goto BrewerPoint");
            Assert.True(Active("BrewerPointPanel"));
            Assert.Equal("Сварить пиво: 20 руды за кружку", Text("BrewerPointText"));

            // 25 − 20 leaves 5 ore and gives 1 beer. The second click finds 5 < 20, changes
            // nothing and logs "Not enough ore".
            play.Do("click BrewConfirm");
            Assert.Equal((5, 1), (Res(ResourceType.Ore), Res(ResourceType.Beer)));
            play.Do("click BrewConfirm");
            Assert.Equal((5, 1), (Res(ResourceType.Ore), Res(ResourceType.Beer)));
            Assert.Contains("Not enough ore", play.Out.ToString());
        }

        // ---- shaman upgrades ----------------------------------------------------------------------

        [Fact]
        public void ShamanRowsShowLevelAndCostBuyingSpendsMemoryAndTheBonusReachesTheNextDungeon()
        {
            // 25 memory, with revive already at level 1, which is its maximum.
            using var play = new Play(save: """{"AncestralMemory":25,"UpgradeLevels":{"revive":1}}""");
            play.Do("goto ShamanCircle", "key e");
            Assert.True(Active("UpgradeScreen"));
            // Each row shows its localized name, its current level and the cost of the next level:
            // max_hp is at 0 and costs 10.
            Assert.Equal(("Крепость предков", "0", "10"), (Text("Name_max_hp"), Text("Level_max_hp"), Text("Cost_max_hp")));
            // A maxed upgrade shows an empty cost and a disabled buy button.
            Assert.Equal(("1", ""), (Text("Level_revive"), Text("Cost_revive")));
            Assert.False(Interactable("Buy_revive"));
            Assert.False(Interactable("Buy_dash"));
            Assert.True(Interactable("Buy_memory"));

            // 25 − 10 leaves 15 memory. max_hp goes to level 1 with a next cost of 20, and the HUD
            // counter and the save update at once.
            play.Do("click Buy_max_hp");
            Assert.Equal(15, Res(ResourceType.AncestralMemory));
            Assert.Equal(("1", "20"), (Text("Level_max_hp"), Text("Cost_max_hp")));
            Assert.Equal("15", Text("MemoryText"));
            Assert.Equal(1, Saved(play).UpgradeLevels["max_hp"]);

            // The bonus applies when the next dungeon starts: a base of 100 plus 20 for level 1
            // gives 120, and the player starts at full HP.
            play.Do("click UpgradeClose", "goto DeepEntry", "click DeepConfirm");
            Assert.Equal("DungeonScene", EngineHost.ActiveScene);
            Assert.Equal((120, 120), (Play.Player.Health.MaxHp, Play.Player.Health.CurrentHp));
        }

        // ---- arsenal ------------------------------------------------------------------------------

        [Fact]
        public void ArsenalListsWeaponsWithLockedHintsEquipOpensThePopupAndRacksShowUnlockedOnes()
        {
            // Racks show exactly the weapons the save lists as unlocked.
            using var play = new Play(save: """{"WeaponUnlocks":["Axe","Spear"]}""");
            Assert.True(Active("RackModel_Axe") && Active("RackModel_Spear"));
            Assert.False(Active("RackModel_Hammer"));

            play.Do("goto ArsenalPoint", "key e");
            Assert.True(Active("ArsenalScreen"));
            // Weapon names are localized by weapon id.
            Assert.Equal(("Топор", "Молот", "Копьё"), (Text("Name_Axe"), Text("Name_Hammer"), Text("Name_Spear")));
            Assert.False(Active("Locked_Axe") || Active("Locked_Spear"));
            Assert.True(Active("Locked_Hammer"));
            // The locked hint uses the same arsenal.locked.hint format checked in the localization
            // test.
            Assert.Equal("Отдаст Кузнец Торин после 2 кружек пива", Text("LockedHint_Hammer"));

            // Equip only opens the not-implemented popup.
            play.Do("click ArsenalEquip");
            Assert.True(Active("NotImplementedPopup"));
            Assert.Equal("Пока не готово", Text("PopupText"));
            play.Do("click PopupClose", "click ArsenalClose");
            Assert.False(Active("NotImplementedPopup") || Active("ArsenalScreen"));
            // timeScale returns to 1 only after both the popup and the arsenal are closed.
            Assert.Equal(1f, Time.timeScale);
        }

        // ---- onboarding ---------------------------------------------------------------------------

        [Fact]
        public void OnboardingPausesUntilOkReturnsNextLaunchAndDontShowKeepsItAway()
        {
            // A default Play writes prefs with both first_launch and onboarding_dismissed.
            // Overwriting them with first_launch alone and restarting shows onboarding without
            // repeating the first-launch path.
            using var play = new Play();
            var prefs = Path.Combine(play.Dir, "prefs.json");
            File.WriteAllText(prefs, """{"first_launch":1}""");
            play.Restart();
            Assert.True(Active("OnboardingScreen"));
            Assert.Equal("Двигайтесь, делайте рывок и бейте. Пиво развязывает языки.", Text("OnboardingText"));
            // Onboarding pauses the game with timeScale 0, so the move command leaves the player
            // at the origin.
            Assert.Equal(0f, Time.timeScale);
            play.Do("move 1 0 1");
            Assert.Equal(Vector3.zero, Play.Player.transform.position);

            play.Do("click OnboardingOk");
            Assert.False(Active("OnboardingScreen"));
            Assert.Equal(1f, Time.timeScale);

            // OK hides the screen only for this launch, so it returns after a restart. DontShow
            // keeps it away on later launches.
            play.Restart();
            Assert.True(Active("OnboardingScreen"));
            play.Do("click OnboardingDontShow");
            play.Restart();
            Assert.False(Active("OnboardingScreen"));
            Assert.Equal(1f, Time.timeScale);
        }

        // ---- enter the deep ----------------------------------------------------------------------

        [Fact]
        public void DeepEntryPanelConfirmStartsARunWithUpgradeRevivesAtRoomZeroInTheDungeon()
        {
            // Revive level 1 should give the new run one revive.
            using var play = new Play(save: """{"UpgradeLevels":{"revive":1}}""");
            // The deep entry panel opens by proximity, like the brewer's panel.
            Assert.False(Active("DeepEntryPanel"));
            play.Do("goto DeepEntry");
            Assert.True(Active("DeepEntryPanel"));
            Assert.Equal("Спуститься в глубины?", Text("DeepEntryText"));
            // A normal boot has no run while in the hub; the confirm creates one.
            Assert.Null(Play.Get<IRunService>().CurrentRun);

            play.Do("click DeepConfirm");
            Assert.Equal("DungeonScene", EngineHost.ActiveScene);
            var run = Play.Get<IRunService>().CurrentRun;
            // The run starts at room 0 with 1 revive from the upgrade and is saved immediately.
            Assert.Equal((0, 1), (run.CurrentRoomIndex, run.RevivesRemaining));
            Assert.Equal(0, Saved(play).ActiveRun.CurrentRoomIndex);
            Assert.Contains("[DungeonRoomController] Room 0:", play.Out.ToString());
        }

        // ---- HUD -----------------------------------------------------------------------------------

        [Fact]
        public void HudFollowsHealthResourcesAndSkillsAndShowsTheDoorPromptOnlyWhenAsked()
        {
            // A first-launch boot includes the HUD, whose HP bar starts at 100 of 100.
            using var play = new Play(firstLaunch: true);
            var slider = Play.Find<Slider>("HpBar");
            Assert.Equal((100f, 100f), (slider.value, slider.maxValue));
            Play.Player.Health.TakeDamage(new DamageData { Amount = 30 });
            // The slider follows damage at once: 100 − 30 gives 70.
            Assert.Equal(70f, slider.value);

            var res = Play.Get<IResourceService>();
            res.Add(ResourceType.Ore, 4);
            res.Add(ResourceType.AncestralMemory, 2);
            Assert.Equal(("4", "2"), (Text("OreText"), Text("MemoryText")));
            // The beer counter is hidden at 0, shown when beer arrives, and hidden again when it
            // is spent back to 0.
            Assert.False(Active("BeerText"));
            res.Add(ResourceType.Beer, 2);
            Assert.True(Active("BeerText"));
            Assert.Equal("2", Text("BeerText"));
            res.Spend(ResourceType.Beer, 2);
            Assert.False(Active("BeerText"));

            Assert.False(Active("SkillSlot1"));
            var fire = Play.Get<SkillRegistry>().Find("FireDoT");
            // Adding the same skill twice keeps one slot at level 2, and the second slot stays
            // hidden.
            Play.Get<ISkillService>().AddOrLevelUp(fire);
            Play.Get<ISkillService>().AddOrLevelUp(fire);
            Assert.True(Active("SkillSlot1"));
            Assert.Equal("2", Text("SkillSlot1Level"));
            Assert.False(Active("SkillSlot2"));

            // The prompt text is already set while the object is inactive; only
            // ShowEnterDoorPrompt activates it.
            Assert.False(Active("EnterDoorPrompt"));
            Assert.Equal("Войдите в любую дверь", Text("EnterDoorPrompt"));
            Play.Find<HudScreen>("HudScreen").ShowEnterDoorPrompt();
            Assert.True(Active("EnterDoorPrompt"));
        }

        // ---- rules the features rest on --------------------------------------------------------------------

        [Fact]
        public void SpendRefusesMoreThanHeldKeepsTheAmountAndRaisesNoChange()
        {
            // ResourceService works straight on a SaveData, with no game booted.
            var res = new ResourceService(new SaveData { Ore = 5 });
            var changes = new List<(ResourceType, int)>();
            res.OnResourceChanged += (t, a) => changes.Add((t, a));
            // Spending 6 of 5 is refused, leaves the amount at 5 and raises no event.
            Assert.False(res.Spend(ResourceType.Ore, 6));
            Assert.Equal(5, res.Get(ResourceType.Ore));
            Assert.Empty(changes);
            Assert.True(res.Spend(ResourceType.Ore, 5));
            Assert.Equal(0, res.Get(ResourceType.Ore));
            // A successful spend raises one event carrying the new amount, 0, not the amount
            // spent.
            Assert.Equal(new[] { (ResourceType.Ore, 0) }, changes);
        }

        [Fact]
        public void UpgradesStopAtMaxRefuseUnknownIdsAndStatBonusesSumEveryBoughtLevel()
        {
            // 100 memory, revive maxed at 1, and max_hp at level 2.
            using var play = new Play(save: """{"AncestralMemory":100,"UpgradeLevels":{"revive":1,"max_hp":2}}""");
            var progression = Play.Get<IProgressionService>();
            // The MaxHP bonus sums levels 1 and 2 to 40; a stat with no upgrade bought gives 0.
            Assert.Equal(40f, progression.GetStatBonus(StatType.MaxHP));
            Assert.Equal(1f, progression.GetStatBonus(StatType.ReviveCount));
            Assert.Equal(0f, progression.GetStatBonus(StatType.Damage));
            // An unknown id cannot be upgraded; a maxed one cannot either.
            Assert.False(progression.CanUpgrade("unknown"));
            Assert.False(progression.CanUpgrade("revive"));
            // Upgrading the maxed revive does nothing: level 1 and 100 memory stay.
            progression.Upgrade("revive");
            Assert.Equal((1, 100), (progression.GetLevel("revive"), Res(ResourceType.AncestralMemory)));

            // Going from level 2 to 3 costs 40, leaving 60 memory. The bonus grows by 30 to 70,
            // and level 3 is the cap.
            progression.Upgrade("max_hp");
            Assert.Equal((3, 60), (progression.GetLevel("max_hp"), Res(ResourceType.AncestralMemory)));
            Assert.Equal(70f, progression.GetStatBonus(StatType.MaxHP));
            Assert.False(progression.CanUpgrade("max_hp"));
        }

        [Fact]
        public void EndRunCreditsRunOreAndMemoryTimesGainRateOnceAndClearsTheRun()
        {
            // The save holds 3 ore, 1 memory and memory upgrade level 2. The smith has had beer
            // this visit, and the active run carries 7 ore and 20 memory.
            using var play = new Play(save: """{"Ore":3,"AncestralMemory":1,"UpgradeLevels":{"memory":2},"NpcsBeerGivenThisVisit":["smith"],"ActiveRun":{"OreCollectedThisRun":7,"AncestralMemoryCollectedThisRun":20}}""");
            // Memory level 2 gives a 0.25 gain rate, compared to 4 decimal places.
            Assert.Equal(0.25f, Play.Get<IProgressionService>().GetStatBonus(StatType.MemoryGainRate), 4);
            var runs = Play.Get<IRunService>();
            runs.EndRun(false);
            Assert.Null(runs.CurrentRun);
            // Ore is credited as-is: 3 + 7 = 10. Memory is multiplied by 1 + rate: 1 + 20 × 1.25 =
            // 26.
            Assert.Equal((10, 26), (Res(ResourceType.Ore), Res(ResourceType.AncestralMemory)));
            // Ending the run also resets the per-visit beer record and saves the totals with no
            // active run.
            Assert.True(Play.Get<IDialogueService>().CanGiveBeer("smith"));
            var saved = Saved(play);
            Assert.Equal((10, 26), (saved.Ore, saved.AncestralMemory));
            Assert.Null(saved.ActiveRun);

            // A second EndRun without a current run credits nothing.
            runs.EndRun(false);
            Assert.Equal((10, 26), (Res(ResourceType.Ore), Res(ResourceType.AncestralMemory)));
        }
    }
}
