using System;
using System.Collections.Generic;
using System.Linq;
using PriroRex.Example;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace PriroRex.Tests
{
    public class CombatTests
    {
        // ---- fight control

        private static PlayerController P => Play.Player;
        private static Vector3 PPos => P.transform.position;
        private static ISkillService Skills => Play.Get<ISkillService>();
        private static SkillRegistry Registry => Play.Get<SkillRegistry>();
        private static ActiveRunData Run => Play.Get<IRunService>().CurrentRun;

        // A fresh run in the DungeonScene, the room's waves stopped and enemies removed; no random crits.
        private static Play Fight(string save = null)
        {
            var play = new Play(firstLaunch: true, save: save);
            var waves = Play.Find("WaveManager").GetComponent<WaveManager>();
            waves.StopAllCoroutines();
            foreach (Transform enemy in waves.transform) UnityEngine.Object.Destroy(enemy.gameObject);
            EngineHost.Step();
            P.Combat.CritChance = 0f;
            EngineHost.Played.Clear();
            return play;
        }

        private static EnemyDef Def(string id)
        {
            var floor = Scenes.Floor();
            return floor.TierPools.SelectMany(t => t.Rooms).Concat(floor.MinibossRoomPool).SelectMany(r => r.Waves)
                .SelectMany(w => w.Spawns).Select(s => s.Enemy).First(d => d.EnemyId == id);
        }

        // Spawns an enemy as the waves do, near the player, and runs its Start.
        private static EnemyController Spawn(string id, Vector3 offset, float multiplier = 1f)
        {
            var enemy = EnemyFactory.Spawn(Def(id), PPos + offset, Play.Find("WaveManager").transform, multiplier);
            EngineHost.Step();
            return enemy;
        }

        // A 200 HP skeleton that stands still and never strikes back (AI off after Start).
        private static EnemyController Dummy(Vector3 offset)
        {
            var enemy = Spawn("Skeleton", offset, 5f);
            enemy.enabled = false;
            return enemy;
        }

        private static readonly Vector3 Ahead = new Vector3(0f, 0f, 1.5f);
        private static HealthComponent Hp(Component c) => c.GetComponent<HealthComponent>();
        private static DamageData Dmg(float amount) => new DamageData { Amount = amount };
        private static bool Played(string clip) => EngineHost.Played.Any(p => p.clip != null && p.clip.name == clip);
        private static string Name(SkillDef def) => Play.Get<ILocalizationService>().Get(def.nameKey);

        private static List<string> CardNames() => Enumerable.Range(1, 3).Where(i => Play.Find("SkillCard" + i).activeInHierarchy)
            .Select(i => Play.Find<TextMeshProUGUI>($"SkillCard{i}Name").text).ToList();

        // ---- player control

        [Fact]
        public void MoveWalksThePlayerAlongTheInput()
        {
            using var play = Fight();
            var start = PPos;
            play.Do("move 1 0 0.5");
            Assert.InRange(PPos.x - start.x, 2.7f, 3.3f); // 6 m/s
            Assert.Equal(start.z, PPos.z, 3);
            Assert.Equal(1f, P.transform.forward.x, 2);

            // a missing or bad argument shows the commands and leaves the stick released
            Assert.True(play.Do("wait 0.5", "move 1 0", "move 1 0 x", "wait", "key", "click"));
            Assert.Contains("Commands: ", play.Out.ToString());
            start = PPos;
            play.Do("wait 0.5");
            Assert.Equal(start, PPos);
        }

        [Fact]
        public void DashSpendsAChargeRushesAheadDodgesABlowAndRechargesAfterTheCooldown()
        {
            using var play = Fight();
            Spawn("Skeleton", Ahead);
            for (int i = 0; i < 120 && !Played("sfx_EnemyAttack"); i++) EngineHost.Step();
            Assert.True(Played("sfx_EnemyAttack"));
            play.Do("wait 0.25"); // the blow lands 0.3 s after the swing: dash into it
            var start = PPos;
            play.Do("dash");
            Assert.Equal(0, P.Movement.CurrentDashCharges);
            Assert.True(P.Movement.IsInvincible);
            play.Do("wait 0.25");
            Assert.Equal(100, P.Health.CurrentHp);
            Assert.True((PPos - start).magnitude > 3f); // 30 m/s for 0.12 s
            Assert.False(P.Movement.IsInvincible);
            play.Do("wait 0.45");
            Assert.Equal(0, P.Movement.CurrentDashCharges);
            play.Do("wait 0.3");
            Assert.Equal(1, P.Movement.CurrentDashCharges);
        }

        [Fact]
        public void AttackHitsTheEnemyInFrontAfterTheHitDelayOncePerIntervalAndACritDoubles()
        {
            using var play = Fight();
            var hp = Hp(Dummy(Ahead));
            play.Do("attack", "attack"); // the second press falls inside the attack interval
            Assert.Equal(200, hp.CurrentHp);
            play.Do("wait 0.4");
            Assert.Equal(180, hp.CurrentHp);

            P.Combat.GuaranteedCrit = true;
            play.Do("attack", "wait 0.4");
            Assert.Equal(140, hp.CurrentHp);
            Assert.False(P.Combat.GuaranteedCrit);
            Assert.True(Played("sfx_Crit"));
        }

        [Fact]
        public void SpecialHitsAroundThePlayerAndThenWaitsForItsCooldown()
        {
            using var play = Fight();
            var hp = Hp(Dummy(new Vector3(2f, 0f, 0f)));
            play.Do("special", "wait 0.5");
            Assert.Equal(160, hp.CurrentHp);
            play.Do("special", "wait 0.5");
            Assert.Equal(160, hp.CurrentHp);
            Assert.True(P.Combat.SpecialCooldownNormalized > 0f);
            play.Do("wait 2.1", "special", "wait 0.5");
            Assert.Equal(120, hp.CurrentHp);
        }

        [Fact]
        public void InputIsIgnoredWhileBlocked()
        {
            using var play = Fight();
            var hp = Hp(Dummy(Ahead));
            var start = PPos;
            P.InputBlocked = true;
            play.Do("move 1 0 0.3", "dash", "attack", "special", "wait 0.5");
            Assert.True((PPos - start).magnitude < 1e-4f);
            Assert.Equal(1, P.Movement.CurrentDashCharges);
            Assert.Equal(200, hp.CurrentHp);
            Assert.Equal(0f, P.Combat.SpecialCooldownNormalized);
        }

        [Fact]
        public void TheSkillPickScreenBlocksPlayerInputWhileOpen()
        {
            using var play = Fight();
            var hp = Hp(Dummy(Ahead));
            Skills.RequestSkillPick(RuneCategory.Might, null);
            play.Do("attack", "dash"); // e.g. the press that clicks a card
            Assert.Equal(1, P.Movement.CurrentDashCharges);
            play.Do("click Pick1", "wait 0.5");
            Assert.Equal(200, hp.CurrentHp);
        }

        // ---- player health and death

        [Fact]
        public void DamageReductionLowersIncomingDamageUpToFullProtection()
        {
            using var play = Fight();
            P.Health.DamageReduction = 0.25f;
            P.Health.TakeDamage(Dmg(20));
            Assert.Equal(85, P.Health.CurrentHp);
            P.Health.DamageReduction = 1.5f;
            P.Health.TakeDamage(Dmg(20));
            Assert.Equal(85, P.Health.CurrentHp);
        }

        [Fact]
        public void AReviveBringsThePlayerBackAtThirtyPercentOnceThenDeathComes()
        {
            using var play = Fight();
            Run.RevivesRemaining = 1;
            P.Health.TakeDamage(Dmg(150));
            Assert.False(P.Health.IsDead);
            Assert.Equal(30, P.Health.CurrentHp);
            Assert.Equal(30, Run.CurrentHP);
            Assert.Equal(0, Run.RevivesRemaining);
            Assert.True(Played("sfx_Revive"));
            Assert.NotNull(Play.Find("ReviveNova(Clone)"));

            P.Health.TakeDamage(Dmg(150));
            Assert.True(P.Health.IsDead);
            Assert.True(Play.Find("DeathScreen").activeInHierarchy);
        }

        [Fact]
        public void DamageShowsAPopupFlashesTheScreenAndShakesTheCamera()
        {
            using var play = Fight();
            EngineHost.Impulses.Clear();
            P.Health.TakeDamage(Dmg(25));
            var popup = Play.Find("DamagePopup(Clone)");
            Assert.Equal("25", popup.GetComponent<TextMeshPro>().text);
            var flash = Play.Find<Image>("FlashImage");
            Assert.Equal(0.4f, flash.color.a, 3);
            Assert.Equal((2.5f, 0.25f), EngineHost.Impulses.Single());

            play.Do("wait 0.1");
            Assert.InRange(flash.color.a, 0.05f, 0.35f);
            play.Do("wait 0.8");
            Assert.Equal(0f, flash.color.a);
            Assert.False(popup);
        }

        [Fact]
        public void DeathShowsEarnedMemoryAndOreCreditsThemAndReturnsToTheHub()
        {
            using var play = Fight(save: "{\"UpgradeLevels\":{\"memory\":1}}"); // MemoryGainRate +10%
            Run.OreCollectedThisRun = 7;
            Run.AncestralMemoryCollectedThisRun = 20;
            P.Health.TakeDamage(Dmg(500));

            Assert.True(Play.Find("DeathScreen").activeInHierarchy);
            Assert.Equal("22", Play.Find<TextMeshProUGUI>("MemoryEarned").text);
            Assert.Equal("7", Play.Find<TextMeshProUGUI>("OreEarned").text);
            var resources = Play.Get<IResourceService>();
            Assert.Equal(7, resources.Get(ResourceType.Ore));
            Assert.Equal(22, resources.Get(ResourceType.AncestralMemory));
            Assert.Null(Run);

            play.Do("click ReturnToHub", "wait 0.1");
            Assert.Equal("HubScene", EngineHost.ActiveScene);
        }

        // ---- enemies

        [Fact]
        public void AnEnemyIsSpawnedWithHpAndDamageScaledByTheDifficultyMultiplier()
        {
            using var play = Fight();
            var hp = Hp(Spawn("Skeleton", Ahead, 1.5f));
            Assert.Equal(60, hp.MaxHp);
            Assert.Equal(60, hp.CurrentHp);
            play.Do("wait 1");
            Assert.Equal(88, P.Health.CurrentHp); // 8 x 1.5
        }

        [Fact]
        public void AnEnemyIdlesThenChasesThenAttacksByDistance()
        {
            using var play = Fight();
            var enemy = Spawn("Skeleton", new Vector3(0f, 0f, 16f)); // beyond detection even after patrolling
            var agent = enemy.GetComponent<NavMeshAgent>();
            play.Do("wait 0.5");
            Assert.False(Played("sfx_EnemyAggro"));
            Assert.Equal(3f * 0.4f, agent.speed, 3); // patrols at 40 % of its MoveSpeed

            P.transform.position = enemy.transform.position + new Vector3(0f, 0f, -8f);
            play.Do("wait 0.1");
            Assert.True(Played("sfx_EnemyAggro"));
            Assert.Equal(3f, agent.speed, 3);
            Assert.True(agent.hasPath);
            Assert.Equal(PPos.z, agent.destination.z, 2);

            play.Do("wait 3");
            Assert.False(agent.hasPath);
            Assert.Equal(92, P.Health.CurrentHp);
            Assert.True(Vector3.Distance(enemy.transform.position, PPos) <= 1.5f);
        }

        [Theory]
        [InlineData("Skeleton", "3")]
        [InlineData("Goblin", "3")]
        [InlineData("Ghost", "5")]
        [InlineData("Demon", "7")]
        [InlineData("LaserDemon", "5")]
        [InlineData("Bomber", "3")]
        [InlineData("Necromancer", "7")]
        [InlineData("Keeper", "3")]
        [InlineData("Screamer", "2")]
        public void EachEnemyBehaviourHurtsThePlayerItsOwnWay(string id, string seconds)
        {
            using var play = Fight();
            var def = Def(id);
            var hits = new List<(float amount, DamageType type, GameObject source, bool projectile)>();
            P.Health.OnDamageTaken += d => hits.Add((d.Amount, d.Type, d.Source, d.Source != null && d.Source.GetComponent<Projectile>() != null));
            var enemy = Spawn(id, new Vector3(0f, 0f, 5f));
            play.Do("wait " + seconds);
            var own = hits.Where(h => h.source == enemy.gameObject).ToList();

            switch (id)
            {
                case "Demon": // the telegraphed slam hits harder than its melee
                    Assert.Contains(own, h => Math.Abs(h.amount - def.Damage * 1.3f) < 1e-3f);
                    break;
                case "LaserDemon":
                case "Bomber":
                    Assert.NotEmpty(own);
                    Assert.All(own, h => Assert.Equal((def.Damage, DamageType.Fire), (h.amount, h.type)));
                    break;
                case "Necromancer":
                case "Keeper":
                    Assert.Contains(hits, h => h.projectile && h.amount == def.Damage);
                    if (id == "Necromancer")
                        Assert.Equal(2, EngineHost.Objects.Count(g => g.name == "Skeleton(Clone)"));
                    break;
                case "Screamer": // no damage: the scream slows the player's walk by 40%
                    Assert.Empty(hits);
                    var x = PPos.x;
                    play.Do("move 1 0 0.5");
                    Assert.InRange(PPos.x - x, 1.6f, 2f);
                    break;
                default:
                    Assert.NotEmpty(own);
                    Assert.All(own, h => Assert.Equal((def.Damage, DamageType.Physical), (h.amount, h.type)));
                    break;
            }
        }

        [Theory]
        [InlineData("Skeleton")]
        [InlineData("Goblin")]
        [InlineData("Ghost")]
        [InlineData("Demon")]
        public void AnEnemyKilledWhileItsStrikeWindsUpNeverLandsIt(string id)
        {
            using var play = Fight();
            var enemy = Spawn(id, Ahead);
            for (int i = 0; i < 600 && !Played("sfx_EnemyAttack"); i++) EngineHost.Step();
            Assert.True(Played("sfx_EnemyAttack"));
            P.Combat.DealDirectDamage(Hp(enemy), 1000f, DamageType.Physical);
            play.Do("wait 0.9");
            Assert.Equal(100, P.Health.CurrentHp);
        }

        [Fact]
        public void ADeadEnemyDropsItsLootIntoTheRunAndItsBodyGoesAfterTheDeathDelay()
        {
            using var play = Fight();
            var enemy = Spawn("Goblin", new Vector3(0f, 0f, 12f));
            int ore = Run.OreCollectedThisRun, memory = Run.AncestralMemoryCollectedThisRun;
            P.Combat.DealDirectDamage(Hp(enemy), 1000f, DamageType.Physical);
            Assert.Equal(ore + enemy.Def.OreDrop, Run.OreCollectedThisRun);
            Assert.Equal(memory + enemy.Def.MemoryDrop, Run.AncestralMemoryCollectedThisRun);
            Assert.True(Played("sfx_EnemyDeath"));
            Assert.False(enemy.GetComponent<NavMeshAgent>().enabled);
            play.Do("wait 0.9");
            Assert.True(enemy);
            play.Do("wait 0.2");
            Assert.False(enemy);
        }

        // ---- status effects

        [Fact]
        public void FireDoTTicksOncePerSecondUntilItExpires()
        {
            using var play = Fight();
            var enemy = Dummy(Ahead);
            var hp = Hp(enemy);
            enemy.StatusEffects.Add(new FireDoTEffect(5f, 3f));
            var burn = enemy.transform.Find("BurnLight").gameObject;
            play.Do("wait 0.9");
            Assert.Equal(200, hp.CurrentHp);
            play.Do("wait 0.2");
            Assert.Equal(195, hp.CurrentHp);
            play.Do("wait 1");
            Assert.Equal(190, hp.CurrentHp);
            play.Do("wait 1.5");
            Assert.Equal(185, hp.CurrentHp);
            Assert.False(enemy.StatusEffects.HasEffect<FireDoTEffect>());
            Assert.False(burn);
        }

        [Fact]
        public void SlowLowersTheAgentSpeedAndRestoresItWhenItExpires()
        {
            using var play = Fight();
            var enemy = Dummy(Ahead);
            var agent = enemy.GetComponent<NavMeshAgent>();
            var animator = enemy.GetComponentInChildren<Animator>();
            float speed = agent.speed;
            enemy.StatusEffects.Add(new SlowEffect(0.5f, 1f));
            Assert.Equal(speed * 0.5f, agent.speed, 3);
            Assert.Equal(0.5f, animator.speed, 3);
            play.Do("wait 1.1");
            Assert.Equal(speed, agent.speed, 3);
            Assert.Equal(1f, animator.speed, 3);
            Assert.False(enemy.StatusEffects.HasEffect<SlowEffect>());
        }

        [Fact]
        public void KnockbackPushesTheAgentAlongItsDirection()
        {
            using var play = Fight();
            var enemy = Dummy(Ahead);
            var start = enemy.transform.position;
            enemy.StatusEffects.Add(new KnockbackEffect(Vector3.right, 10f));
            play.Do("wait 0.4");
            Assert.InRange(enemy.transform.position.x - start.x, 1f, 2f);
            Assert.Equal(start.z, enemy.transform.position.z, 3);
            Assert.False(enemy.StatusEffects.HasEffect<KnockbackEffect>());
        }

        [Fact]
        public void AddingAnEffectOfTheSameTypeReplacesThePreviousOne()
        {
            using var play = Fight();
            var enemy = Dummy(Ahead);
            var agent = enemy.GetComponent<NavMeshAgent>();
            float speed = agent.speed;
            enemy.StatusEffects.Add(new SlowEffect(0.5f, 10f));
            enemy.StatusEffects.Add(new SlowEffect(0.2f, 10f));
            Assert.Equal(speed * 0.8f, agent.speed, 3);
            enemy.StatusEffects.Add(new FireDoTEffect(5f, 10f));
            enemy.StatusEffects.Add(new FireDoTEffect(5f, 10f));
            play.Do("wait 1.1");
            Assert.Equal(195, Hp(enemy).CurrentHp);
            Assert.Single(enemy.GetComponentsInChildren<Light>());
            Assert.True(enemy.StatusEffects.HasEffect<SlowEffect>());
        }

        [Fact]
        public void AllEffectsAreRemovedWhenTheEnemyDies()
        {
            using var play = Fight();
            var enemy = Dummy(Ahead);
            var agent = enemy.GetComponent<NavMeshAgent>();
            float speed = agent.speed;
            enemy.StatusEffects.Add(new SlowEffect(0.5f, 10f));
            enemy.StatusEffects.Add(new FireDoTEffect(5f, 10f));
            P.Combat.DealDirectDamage(Hp(enemy), 1000f, DamageType.Physical);
            Assert.False(enemy.StatusEffects.HasEffect<SlowEffect>());
            Assert.False(enemy.StatusEffects.HasEffect<FireDoTEffect>());
            Assert.Equal(speed, agent.speed, 3);
            play.Do("wait 0.1");
            Assert.Empty(enemy.GetComponentsInChildren<Light>());
        }

        // ---- skills

        [Fact]
        public void ASkillPickShowsCardsOfTheCategoryPausesAndThePickAddsTheSkillAndResumes()
        {
            using var play = Fight();
            bool done = false;
            Skills.RequestSkillPick(RuneCategory.Earth, () => done = true);
            Assert.True(Play.Find("SkillPickPanel").activeInHierarchy);
            Assert.Equal(0f, Time.timeScale);
            var earth = Registry.GetByCategory(RuneCategory.Earth);
            var shown = CardNames();
            Assert.Equal(3, shown.Distinct().Count());
            Assert.All(shown, n => Assert.Contains(n, earth.Select(Name)));

            var chosen = earth.First(d => Name(d) == shown[0]);
            play.Do("click Pick1");
            var skill = Assert.Single(Skills.ActiveSkills);
            Assert.Equal((chosen.name, 1), (skill.SkillId, skill.Level));
            Assert.True(done);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Play.Find("SkillPickPanel").activeInHierarchy);
            Assert.True(Played("sfx_SkillPick"));
        }

        [Fact]
        public void PickingASkillAgainLevelsItUpToMaxLevelAndNeverPast()
        {
            using var play = Fight();
            var mighty = Registry.Find("MightyStrike");
            for (int level = 1; level <= mighty.MaxLevel + 1; level++)
            {
                Skills.RequestSkillPick(RuneCategory.Might, null);
                int card = Enumerable.Range(1, 3).FirstOrDefault(i => Play.Find("SkillCard" + i).activeInHierarchy
                    && Play.Find<TextMeshProUGUI>($"SkillCard{i}Name").text == Name(mighty));
                if (level > mighty.MaxLevel)
                {
                    Assert.Equal(0, card); // no longer offered
                    play.Do("click Pick1");
                    break;
                }
                Assert.Equal(level.ToString(), Play.Find<TextMeshProUGUI>($"SkillCard{card}Level").text);
                play.Do($"click Pick{card}");
            }
            Skills.AddOrLevelUp(mighty);
            Assert.Equal(mighty.MaxLevel, Skills.ActiveSkills.Single(s => s.SkillId == "MightyStrike").Level);
            Assert.Equal(1f + mighty.V1[mighty.MaxLevel - 1], P.Combat.AttackDamageMultiplier, 3); // only the top level applies
        }

        [Fact]
        public void AnExhaustedCategoryFallsBackToAnotherCategoryAndNoSkillLeftSkipsThePick()
        {
            using var play = Fight();
            var might = Registry.GetByCategory(RuneCategory.Might);
            foreach (var def in might)
                for (int i = 0; i < def.MaxLevel; i++) Skills.AddOrLevelUp(def);
            Skills.RequestSkillPick(RuneCategory.Might, null);
            var shown = CardNames();
            Assert.NotEmpty(shown);
            Assert.All(shown, n => Assert.DoesNotContain(n, might.Select(Name)));
            play.Do("click Pick1");

            foreach (var def in Registry.AllSkills) // every skill at max: the pick is skipped and play goes on
                for (int i = 0; i < def.MaxLevel; i++) Skills.AddOrLevelUp(def);
            bool done = false;
            Skills.RequestSkillPick(RuneCategory.Might, () => done = true);
            Assert.True(done);
            Assert.False(Play.Find("SkillPickPanel").activeInHierarchy);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void PickedEffectsActInCombatAndRemoveAllTakesThemOff()
        {
            using var play = Fight();
            var enemy = Dummy(Ahead);
            var hp = Hp(enemy);
            foreach (var id in new[] { "MightyStrike", "Vitality", "FireDoT" }) Skills.AddOrLevelUp(Registry.Find(id));
            Assert.Equal(120, P.Health.MaxHp);
            play.Do("attack", "wait 0.4");
            Assert.Equal(178, hp.CurrentHp); // 20 x 1.1
            Assert.True(enemy.StatusEffects.HasEffect<FireDoTEffect>());
            play.Do("wait 1");
            Assert.Equal(174, hp.CurrentHp); // burns 4 a second

            Skills.RemoveAll(P);
            Assert.Empty(Skills.ActiveSkills);
            Assert.Equal(100, P.Health.MaxHp);
            play.Do("wait 2.5"); // the running burn ends: 2 more ticks
            Assert.Equal(166, hp.CurrentHp);
            play.Do("attack", "wait 0.4");
            Assert.Equal(146, hp.CurrentHp);
            Assert.False(enemy.StatusEffects.HasEffect<FireDoTEffect>());
        }

        // ---- audio, VFX, camera

        [Fact]
        public void AMappedSfxPlaysItsClip()
        {
            using var play = Fight();
            play.Do("dash");
            Assert.True(Played("sfx_Dash"));
            Play.Get<IAudioService>().PlaySfx(SfxType.BombExplosion, 0.5f);
            Assert.Equal(("sfx_BombExplosion", 0.5f), (EngineHost.Played.Last().clip.name, EngineHost.Played.Last().volume));
        }

        [Fact]
        public void CombatMusicCrossFadesInAndStopMusicStopsIt()
        {
            using var play = Fight();
            var sources = Play.Find("AudioRuntime").GetComponentsInChildren<AudioSource>();
            Assert.Contains(sources, s => s.isPlaying && s.clip != null && s.clip.name == "music_combat"); // the room started it
            var audio = Play.Get<IAudioService>();
            audio.StopMusic();
            Assert.DoesNotContain(sources, s => s.isPlaying);

            audio.PlayMusic(MusicType.Combat, 2f);
            var music = sources.Single(s => s.isPlaying);
            Assert.Equal("music_combat", music.clip.name);
            Assert.Equal(0f, music.volume);
            play.Do("wait 1");
            Assert.InRange(music.volume, 0.2f, 0.3f);
            play.Do("wait 1.1");
            Assert.Equal(0.5f, music.volume);
            audio.StopMusic();
            Assert.False(music.isPlaying);
        }

        [Fact]
        public void VfxPlaySpawnsTheMappedPrefabWhichDestroysItselfWhenItsParticlesFinish()
        {
            using var play = Fight();
            var at = new Vector3(3f, 0f, 2f);
            Play.Get<IVfxService>().Play(VfxType.ReviveNova, at, Quaternion.identity);
            var vfx = Play.Find("ReviveNova(Clone)");
            Assert.True((vfx.transform.position - at).magnitude < 1e-4f);
            play.Do("wait 0.9");
            Assert.True(vfx);
            play.Do("wait 0.2");
            Assert.False(vfx);
        }

        [Fact]
        public void ALightFlashFadesAndDies()
        {
            using var play = Fight();
            LightFlash.Spawn(PPos, 4f, 5f, Color.white, 0.5f);
            var flash = Play.Find("LightFlash");
            var light = flash.GetComponent<Light>();
            play.Do("wait 0.25");
            Assert.InRange(light.intensity, 1.5f, 2.5f);
            play.Do("wait 0.3");
            Assert.False(flash);
        }

        [Fact]
        public void TheCameraFollowsThePlayer()
        {
            using var play = Fight();
            var cam = Play.Find<CinemachineCamera>("CinemachineCamera");
            Assert.Same(P.transform, cam.Follow);
            play.Do("move 0 1 0.5");
            Assert.True((cam.transform.position - (PPos + cam.FollowOffset)).magnitude < 1e-3f);
        }

        // ---- rules the features rest on

        [Fact]
        public void TakeDamageIsIgnoredWhileInvincibleAndAfterDeath()
        {
            using var play = Fight();
            var hp = Hp(Dummy(Ahead));
            int hits = 0, deaths = 0;
            hp.OnDamageTaken += _ => hits++;
            hp.OnDeath += () => deaths++;
            hp.IsInvincible = true;
            hp.TakeDamage(Dmg(50));
            Assert.Equal((200, 0), (hp.CurrentHp, hits));

            hp.IsInvincible = false;
            int ore = Run.OreCollectedThisRun;
            hp.TakeDamage(Dmg(500));
            hp.TakeDamage(Dmg(50));
            Assert.Equal((0, 1, 1), (hp.CurrentHp, hits, deaths));
            Assert.Equal(ore + 1, Run.OreCollectedThisRun); // looted once
        }

        [Fact]
        public void MaxHpChangesCarryTheCurrentHpAndAreClamped()
        {
            using var play = Fight();
            var h = P.Health;
            h.AddMaxHp(20);
            Assert.Equal((120, 120), (h.MaxHp, h.CurrentHp));
            h.TakeDamage(Dmg(50));
            h.AddMaxHp(-30);
            Assert.Equal((90, 40), (h.MaxHp, h.CurrentHp));
            Assert.Equal(40, Run.CurrentHP);
            h.AddMaxHp(-500);
            Assert.Equal((1, 1), (h.MaxHp, h.CurrentHp));
            h.SetCurrentHp(50);
            Assert.Equal(1, h.CurrentHp);
        }

        [Fact]
        public void ADashClearsASlowAndASlowDuringTheDashIsIgnored()
        {
            using var play = Fight();
            P.Movement.ApplySlow(0.5f, 5f);
            var x = PPos.x;
            play.Do("move 1 0 0.5");
            Assert.InRange(PPos.x - x, 1.3f, 1.7f);

            play.Do("dash");
            P.Movement.ApplySlow(0.5f, 5f);
            play.Do("wait 0.3");
            x = PPos.x;
            play.Do("move 1 0 0.5");
            Assert.InRange(PPos.x - x, 2.7f, 3.3f);
        }

        private sealed class StrikeBack : IDamageable
        {
            private readonly CombatComponent _combat;
            public int Hits;
            public StrikeBack(CombatComponent combat) => _combat = combat;

            public void TakeDamage(DamageData data)
            {
                Hits++;
                _combat.DealDirectDamage(this, data.Amount, data.Type);
            }
        }

        [Fact]
        public void DealDirectDamageHitsForTheExactAmountWithoutCritsAndNeverReenters()
        {
            using var play = Fight();
            var hp = Hp(Dummy(Ahead));
            DamageData got = default;
            hp.OnDamageTaken += d => got = d;
            P.Combat.AttackDamageMultiplier = 3f;
            P.Combat.GuaranteedCrit = true;
            P.Combat.DealDirectDamage(hp, 10f, DamageType.Lightning);
            Assert.Equal(190, hp.CurrentHp);
            Assert.Equal((DamageType.Lightning, false), (got.Type, got.IsCritical));
            Assert.Same(P.gameObject, got.Source);
            Assert.True(P.Combat.GuaranteedCrit); // kept for the next swing

            var echo = new StrikeBack(P.Combat);
            P.Combat.DealDirectDamage(echo, 5f, DamageType.Physical);
            Assert.Equal(1, echo.Hits);
            P.Combat.DealDirectDamage(hp, 10f, DamageType.Physical);
            Assert.Equal(180, hp.CurrentHp);
        }
    }
}
