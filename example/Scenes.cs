/*
 * Builds the hub and dungeon scenes as object trees of components whose fields are set by name.
 * Add creates a component and assigns each named field through Set, and Obj, Text, Button and
 * Trigger make the plain objects. Prefab-built templates cover effects, popups, telegraphs,
 * enemies, doors and chunks. Program.Boot registers Hub and Dungeon as scene builders, and each
 * one rebuilds the camera, the player, a canvas with the HUD, and its own screens and points.
 * Floor stores its result in _floor and Popup stores its prefab in _popup, so repeated dungeon
 * loads reuse the same definitions. Everything reads Assets, so Assets.Create must run first.
 */
using System;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.EngineHost;

namespace PriroRex.Example
{
    /// <summary>
    /// Builds HubScene and DungeonScene as their scene files would hold them: only the objects the scripts
    /// look up or bind. Art is blank: models, VFX and chunks are empty objects.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Program.Boot gives these layer numbers their names. The player and enemy objects built
        /// here are placed on them.
        /// </summary>
        public const int PlayerLayer = 8, EnemyLayer = 9, PlayerDashLayer = 10;

        /// <summary>
        /// These are cached for the whole process. Floor returns the first DungeonFloorDef it
        /// built, so enemy and room definitions are created only once.
        /// </summary>
        private static DungeonFloorDef _floor;
        /// <summary>
        /// The damage popup prefab is made on first use and then shared by the player and every
        /// enemy prefab.
        /// </summary>
        private static GameObject _popup;

        // ---- plain helpers -------------------------------------------------------------------

        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            // With worldPositionStays set to false, the child keeps its fresh local transform
            // under the parent. Objects asked to start inactive are switched off right after they
            // are made.
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Fields are assigned in the order given, after the component is added. Each name must
        /// match the field that Set looks up on the component.
        /// </summary>
        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            var c = go.AddComponent<T>();
            foreach (var (field, value) in fields) Set(c, field, value);
            return c;
        }

        /// <summary>
        /// A localized text gets a LocalizedText component and holds a key, such as "hub.press_e",
        /// as its text.
        /// </summary>
        private static TextMeshProUGUI Text(string name, Transform parent, string text = "", bool localized = false)
        {
            var t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            if (localized) t.gameObject.AddComponent<LocalizedText>();
            return t;
        }

        private static Button Button(string name, Transform parent) => Obj(name, parent).AddComponent<Button>();

        private static SphereCollider Trigger(GameObject go, float radius)
        {
            var c = go.AddComponent<SphereCollider>();
            c.radius = radius;
            c.isTrigger = true;
            return c;
        }

        /// <summary>
        /// Builds an effect prefab under the given name, carrying only a ParticleSystem.
        /// </summary>
        public static GameObject Vfx(string name) => Prefab(name, go => go.AddComponent<ParticleSystem>());

        /// <summary>
        /// The ??= operator builds the prefab only when _popup is still null.
        /// </summary>
        private static GameObject Popup() => _popup ??= Prefab("DamagePopup", go =>
        {
            Add<DamagePopup>(go, ("textMesh", go.AddComponent<TextMeshPro>()));
            go.AddComponent<Billboard>();
        });

        /// <summary>
        /// Each telegraph prefab gets a TelegraphZone whose ring is the transform of a child named
        /// "Ring".
        /// </summary>
        private static GameObject Telegraph(string name) => Prefab(name, go =>
            Add<TelegraphZone>(go, ("ring", Obj("Ring", go.transform).transform)));

        // ---- shared by both scenes --------------------------------------------------------------

        private static void Camera()
        {
            var main = Obj("Main Camera");
            // The "MainCamera" tag is how Camera.main finds a camera.
            main.AddComponent<Camera>().gameObject.tag = "MainCamera";
            // The follow offset is read right after the component is added, so the camera's angle
            // comes from the component's starting offset.
            var offset = Obj("CinemachineCamera").AddComponent<CinemachineCamera>().FollowOffset;
            main.transform.rotation = Quaternion.LookRotation(-offset); // looks down at the player along the follow offset
        }

        private static GameObject Player(Vector3 position)
        {
            var player = Obj("Player");
            // Commands finds the player through the "Player" tag, in both Goto and Look.
            player.tag = "Player";
            player.layer = PlayerLayer;
            player.transform.position = position;
            player.AddComponent<SphereCollider>().radius = 0.5f;
            Add<PlayerController>(player, ("inputAsset", Assets.Input));
            // Fetching HealthComponent and MovementComponent here depends on adding
            // PlayerController having already put them on the object.
            Set(player.GetComponent<HealthComponent>(), "useRunRevives", true);
            Set(player.GetComponent<MovementComponent>(), "dashVfxPrefab", Vfx("DashVfx"));
            var model = Obj("Model", player.transform);
            model.AddComponent<Animator>();
            model.AddComponent<AnimationEventSink>();
            player.AddComponent<PlayerAnimatorBridge>();
            Add<PlayerCritHandler>(player, ("critVfxPrefab", Vfx("CritVfx")));
            Add<PlayerDamageFeedback>(player, ("popupPrefab", Popup().GetComponent<DamagePopup>()));
            Add<FootstepEmitter>(player, ("maxAudibleDistance", 0f));
            return player;
        }

        /// <summary>
        /// Builds six skill slots, SkillSlot1 to SkillSlot6, each with an icon, a level text and a
        /// border. The HudScreen is returned so Dungeon can hand it to the room controller.
        /// </summary>
        private static HudScreen Hud(Transform canvas)
        {
            var hud = Obj("HudScreen", canvas);
            var slots = Enumerable.Range(1, 6).Select(i =>
            {
                var slot = Obj($"SkillSlot{i}", hud.transform);
                return Add<SkillSlotWidget>(slot, ("icon", Obj("Icon", slot.transform).AddComponent<Image>()),
                    ("levelText", Text($"SkillSlot{i}Level", slot.transform)), ("categoryBorder", Obj("Border", slot.transform).AddComponent<Image>()));
            }).ToArray();
            return Add<HudScreen>(hud, ("hpSlider", Obj("HpBar", hud.transform).AddComponent<Slider>()),
                ("oreText", Text("OreText", hud.transform)), ("memoryText", Text("MemoryText", hud.transform)),
                ("beerText", Text("BeerText", hud.transform)), ("enterDoorPrompt", Text("EnterDoorPrompt", hud.transform)),
                ("skillSlots", slots));
        }

        /// <summary>
        /// Each screen object is named after its type, such as "DeathScreen", and is created active
        /// or inactive as requested.
        /// </summary>
        private static GameObject Screen<T>(Transform canvas, bool active, params (string field, object value)[] fields) where T : BaseScreen
        {
            var go = Obj(typeof(T).Name, canvas, active);
            Add<T>(go, fields);
            return go;
        }

        /// <summary>
        /// The SceneRegistrar receives every screen object passed in, including the ones that start
        /// inactive.
        /// </summary>
        private static void Registrar(params GameObject[] screens) => Add<SceneRegistrar>(Obj("SceneRegistrar"), ("items", screens));

        // ---- HubScene ------------------------------------------------------------------------------

        public static void Hub()
        {
            Camera();
            Player(Vector3.zero);
            var canvas = Obj("Canvas").transform;
            Hud(canvas);

            // The dialogue screen is created active, unlike the arsenal and upgrade screens, which
            // start inactive.
            var dialogue = Obj("DialogueScreen", canvas);
            Add<DialogueScreen>(dialogue, ("portrait", Obj("Portrait", dialogue.transform).AddComponent<Image>()),
                ("npcNameText", Text("NpcName", dialogue.transform)), ("dialogueText", Text("DialogueLine", dialogue.transform)),
                ("giveBeerButton", Button("GiveBeer", dialogue.transform)), ("closeButton", Button("DialogueClose", dialogue.transform)));

            var arsenal = Obj("ArsenalScreen", canvas, false);
            // Makes one slot per weapon, in Assets.Weapons order. The lock hint text sits under
            // the locked overlay, so hiding the overlay hides the hint as well.
            var slots = Assets.Weapons.Select(w =>
            {
                var slot = Obj($"Slot_{w.WeaponId}", arsenal.transform);
                var overlay = Obj($"Locked_{w.WeaponId}", slot.transform);
                return Add<WeaponSlotWidget>(slot, ("icon", Obj("Icon", slot.transform).AddComponent<Image>()),
                    ("nameText", Text($"Name_{w.WeaponId}", slot.transform)), ("statText", Text($"Stats_{w.WeaponId}", slot.transform)),
                    ("specialText", Text($"Special_{w.WeaponId}", slot.transform)), ("lockedOverlay", overlay),
                    ("lockedHintText", Text($"LockedHint_{w.WeaponId}", overlay.transform)));
            }).ToArray();
            Add<ArsenalScreen>(arsenal, ("slots", slots), ("equipButton", Button("ArsenalEquip", arsenal.transform)),
                ("closeButton", Button("ArsenalClose", arsenal.transform)));

            var upgrades = Obj("UpgradeScreen", canvas, false);
            // Makes one row per upgrade definition. The buy buttons are named Buy_ followed by the
            // upgrade id, such as Buy_max_hp, which is the name the click command takes.
            var rows = Assets.Upgrades.Select(u =>
            {
                var row = Obj($"Upgrade_{u.upgradeId}", upgrades.transform);
                return Add<UpgradeRowWidget>(row, ("def", u), ("nameText", Text($"Name_{u.upgradeId}", row.transform)),
                    ("levelText", Text($"Level_{u.upgradeId}", row.transform)), ("costText", Text($"Cost_{u.upgradeId}", row.transform)),
                    ("descrText", Text($"Desc_{u.upgradeId}", row.transform)), ("upgradeButton", Button($"Buy_{u.upgradeId}", row.transform)));
            }).ToArray();
            Add<UpgradeScreen>(upgrades, ("rows", rows), ("closeButton", Button("UpgradeClose", upgrades.transform)));

            // The popup and exit screens start inactive and the onboarding screen starts active.
            // Their texts hold localization keys, and each button is attached to its screen under
            // a field name.
            var popup = Screen<NotImplementedPopup>(canvas, false);
            Text("PopupText", popup.transform, "popup.not_implemented", true);
            Set(popup.GetComponent<NotImplementedPopup>(), "closeButton", Button("PopupClose", popup.transform));
            var exit = Screen<ExitScreen>(canvas, false);
            Text("ExitText", exit.transform, "exit.title", true);
            Set(exit.GetComponent<ExitScreen>(), "confirmButton", Button("ExitConfirm", exit.transform));
            var onboarding = Screen<OnboardingScreen>(canvas, true);
            Text("OnboardingText", onboarding.transform, "onboarding.text", true);
            Set(onboarding.GetComponent<OnboardingScreen>(), "okButton", Button("OnboardingOk", onboarding.transform));
            Set(onboarding.GetComponent<OnboardingScreen>(), "dontShowButton", Button("OnboardingDontShow", onboarding.transform));
            Registrar(dialogue, arsenal, upgrades, popup, exit, onboarding);

            // Index 0 goes to x = -6 and every other index to x = 6, so with two NPCs the smith
            // stands at (-6, 0, 4) and the hunter at (6, 0, 4).
            for (int i = 0; i < Assets.Npcs.Length; i++)
                Point<NpcPoint>($"Npc_{Assets.Npcs[i].npcId}", new Vector3(i == 0 ? -6 : 6, 0, 4), ("npcDef", Assets.Npcs[i]));
            Point<ArsenalPoint>("ArsenalPoint", new Vector3(-6, 0, -4));
            Point<ShamanCirclePoint>("ShamanCircle", new Vector3(0, 0, 8));
            DialogPoint<BrewerPoint>("BrewerPoint", new Vector3(6, 0, -4), "brewer.offer", "BrewConfirm");
            DialogPoint<DeepEntryPoint>("DeepEntry", new Vector3(0, 0, -8), "deep.confirm", "DeepConfirm");

            // Racks line up at x = -10 and z = -4 + 2i, so Axe is at z = -4, Hammer at z = -2 and
            // Spear at z = 0.
            for (int i = 0; i < Assets.Weapons.Length; i++)
            {
                var rack = Obj($"Rack_{Assets.Weapons[i].WeaponId}");
                rack.transform.position = new Vector3(-10, 0, -4 + 2 * i);
                Add<WeaponRackDisplay>(rack, ("weaponId", Assets.Weapons[i].WeaponId),
                    ("weaponModel", Obj($"RackModel_{Assets.Weapons[i].WeaponId}", rack.transform)));
            }

            var lantern = Obj("Lantern");
            lantern.transform.position = new Vector3(2, 2, -8);
            Add<LanternLight>(lantern, ("lanternLight", lantern.AddComponent<Light>()));
        }

        /// <summary>
        /// Each point gets a 1.5 m trigger and an inactive hint child that shows the "hub.press_e"
        /// key on a billboard. The hint is added to the caller's fields as interactionHint.
        /// </summary>
        private static void Point<T>(string name, Vector3 position, params (string, object)[] fields) where T : HubPoint
        {
            var go = Obj(name);
            go.transform.position = position;
            Trigger(go, 1.5f);
            var hint = Obj($"{name}Hint", go.transform, false);
            Text($"{name}HintText", hint.transform, "hub.press_e", true);
            hint.AddComponent<Billboard>();
            Add<T>(go, fields.Append(("interactionHint", hint)).ToArray());
        }

        /// <summary>
        /// Unlike Point, the panel here is created active. Its confirm button gets the given name
        /// so the click command can reach it.
        /// </summary>
        private static void DialogPoint<T>(string name, Vector3 position, string textKey, string buttonName) where T : MonoBehaviour
        {
            var go = Obj(name);
            go.transform.position = position;
            Trigger(go, 1.5f);
            var panel = Obj($"{name}Panel", go.transform);
            Text($"{name}Text", panel.transform, textKey, true);
            Add<T>(go, ("dialogPanel", panel), ("confirmButton", Button(buttonName, panel.transform)));
        }

        // ---- DungeonScene --------------------------------------------------------------------------

        public static void Dungeon()
        {
            Camera();
            Player(Vector3.zero);
            var canvas = Obj("Canvas").transform;
            var hud = Hud(canvas);
            // The flash image is made as a sibling on the canvas, not as a child of the
            // ScreenDamageFlash object.
            Add<ScreenDamageFlash>(Obj("ScreenDamageFlash", canvas), ("image", Obj("FlashImage", canvas).AddComponent<Image>()));

            var death = Screen<DeathScreen>(canvas, false);
            Text("DeathTitle", death.transform, "death.title", true);
            Set(death.GetComponent<DeathScreen>(), "memoryEarnedText", Text("MemoryEarned", death.transform));
            Set(death.GetComponent<DeathScreen>(), "oreEarnedText", Text("OreEarned", death.transform));
            Set(death.GetComponent<DeathScreen>(), "returnToHubButton", Button("ReturnToHub", death.transform));

            // The pick screen and its inner panel both start inactive. Three cards, SkillCard1 to
            // SkillCard3, get select buttons named Pick1 to Pick3.
            var pick = Screen<SkillPickScreen>(canvas, false);
            var panel = Obj("SkillPickPanel", pick.transform, false);
            var cards = Enumerable.Range(1, 3).Select(i =>
            {
                var card = Obj($"SkillCard{i}", panel.transform);
                return Add<SkillCardWidget>(card, ("icon", Obj("Icon", card.transform).AddComponent<Image>()),
                    ("skillNameText", Text($"SkillCard{i}Name", card.transform)), ("descriptionText", Text($"SkillCard{i}Desc", card.transform)),
                    ("levelText", Text($"SkillCard{i}Level", card.transform)), ("selectButton", Button($"Pick{i}", card.transform)));
            }).ToArray();
            Set(pick.GetComponent<SkillPickScreen>(), "panel", panel);
            Set(pick.GetComponent<SkillPickScreen>(), "cards", cards);
            Registrar(death, pick);

            // The room controller receives the shared floor definition, the wave manager, the HUD
            // from this build, and a rune prefab with a RuneSpinner.
            var waves = Obj("WaveManager").AddComponent<WaveManager>();
            Add<DungeonRoomController>(Obj("DungeonRoomController"), ("floorDef", Floor()), ("waveManager", waves),
                ("hud", hud), ("runePrefab", Prefab("Rune", r => r.AddComponent<RuneSpinner>())));
        }

        // ---- dungeon data -------------------------------------------------------------------------

        public static DungeonFloorDef Floor()
        {
            if (_floor != null) return _floor;
            // The arguments run in the order id, HP, damage, move speed, attack range and attack
            // cooldown. Skeleton therefore has 40 HP, 8 damage, speed 3, range 1.5 and cooldown
            // 1.2, with a 0.3 s windup and the default detection range of 10.
            var skeleton = Enemy("Skeleton", 40, 8, 3f, 1.5f, 1.2f, g => g.AddComponent<MeleeChaserBehavior>(), windup: 0.3f);
            var goblin = Enemy("Goblin", 30, 6, 4f, 1.2f, 1f, g => g.AddComponent<GoblinRusherBehavior>());
            var ghost = Enemy("Ghost", 25, 7, 3.5f, 3.5f, 1.2f, g => g.AddComponent<GhostErraticBehavior>());
            var demon = Enemy("Demon", 120, 12, 2.5f, 2f, 2f, g => Add<DemonSlamBehavior>(g,
                ("telegraphPrefab", Telegraph("SlamTelegraph").GetComponent<TelegraphZone>()), ("impactVfx", Vfx("SlamImpact"))));
            var laser = Enemy("LaserDemon", 60, 5, 2.5f, 10f, 4f, g => Add<LaserDemonBehavior>(g,
                ("telegraphLinePrefab", Prefab("LaserLine", l => l.AddComponent<TelegraphLine>()).GetComponent<TelegraphLine>()),
                ("beamVfx", Vfx("LaserBeam"))), detection: 14f);
            var bomber = Enemy("Bomber", 35, 14, 2.5f, 8f, 3f, g => Add<BomberBehavior>(g, ("bombPrefab", Prefab("Bomb", b =>
                Add<Bomb>(b, ("telegraphPrefab", Telegraph("BombTelegraph").GetComponent<TelegraphZone>()), ("explosionVfx", Vfx("Explosion")))).GetComponent<Bomb>())));
            // One projectile prefab with a 0.3 m trigger is shared by the Necromancer and the
            // Keeper.
            var projectile = Prefab("Projectile", p =>
            {
                Trigger(p, 0.3f);
                p.AddComponent<Projectile>();
            });
            // The Necromancer summons the same Skeleton definition that the rooms spawn.
            var necromancer = Enemy("Necromancer", 60, 7, 2.5f, 8f, 2f, g => Add<NecromancerBehavior>(g,
                ("projectilePrefab", projectile), ("summonDef", skeleton), ("summonVfx", Vfx("SummonVfx"))), detection: 12f);
            var keeper = Enemy("Keeper", 35, 6, 3f, 8f, 1.5f, g => Add<RangedKeeperBehavior>(g, ("projectilePrefab", projectile)), detection: 12f);
            var screamer = Enemy("Screamer", 40, 0, 3f, 4f, 4f, g => Add<ScreamerBehavior>(g,
                ("screamTelegraph", Telegraph("ScreamTelegraph").GetComponent<TelegraphZone>()), ("screamVfx", Vfx("ScreamVfx"))));

            // The door prefab has a 1.5 m trigger and a "Blocker" child with its own collider.
            // Commands.Describe reads that collider to tell whether the door is open or closed.
            var door = Prefab("Door", d =>
            {
                Trigger(d, 1.5f);
                var blocker = Obj("Blocker", d.transform).AddComponent<SphereCollider>();
                Add<Door>(d, ("doorBlocker", blocker), ("runeSpawnPoint", Obj("RunePoint", d.transform).transform));
            });
            // If no prefab is given, the chunk gets an empty prefab under its own name. Only the
            // door chunk passes a prefab.
            RoomChunkDef Chunk(string name, ChunkType type, GameObject prefab = null) =>
                Assets.Asset<RoomChunkDef>(name, c => { c.Type = type; c.Prefab = prefab ?? Prefab(name); });
            var floors = new[] { Chunk("FloorTile", ChunkType.Floor), Chunk("FloorCracked", ChunkType.Floor) };
            var wall = Chunk("Wall", ChunkType.Wall);
            var pillar = Chunk("Pillar", ChunkType.Pillar);
            var doorway = Chunk("WallWithDoor", ChunkType.WallWithDoor, door);
            var obstacles = new[] { Chunk("Crate", ChunkType.Obstacle), Chunk("Column", ChunkType.Obstacle) };

            // Every room shares the same chunk definitions and has a rune reward. The door count
            // and waves are the only things that differ between rooms.
            RoomDef Room(string name, int doors, params WaveConfig[] waves) => Assets.Asset<RoomDef>(name, r =>
            {
                r.FloorChunks = floors;
                r.WallChunk = wall;
                r.PillarChunk = pillar;
                r.WallWithDoorChunk = doorway;
                r.ObstacleChunks = obstacles;
                r.Waves = waves;
                r.HasRuneReward = true;
                r.DoorCount = doors;
            });

            // There are two tier pools of two rooms each, plus one miniboss room. The result is
            // assigned to _floor inside the return, so later calls get this same object.
            return _floor = Assets.Asset<DungeonFloorDef>("Floor1", f =>
            {
                f.TierPools = new[]
                {
                    new DungeonFloorDef.TierPool { Rooms = new[]
                    {
                        Room("Crypt", 2, Wave((skeleton, 2)), Wave((goblin, 2), (ghost, 1))),
                        Room("Ossuary", 2, Wave((goblin, 2)), Wave((keeper, 1), (skeleton, 1))),
                    } },
                    new DungeonFloorDef.TierPool { Rooms = new[]
                    {
                        Room("Warren", 3, Wave((bomber, 1), (skeleton, 2)), Wave((necromancer, 1), (screamer, 1))),
                        Room("Furnace", 2, Wave((laser, 1), (ghost, 2)), Wave((keeper, 2))),
                    } },
                };
                f.MinibossRoomPool = new[] { Room("DemonLair", 2, Wave((demon, 1), (skeleton, 2))) };
            });
        }

        /// <summary>
        /// Every spawn waits 0.5 s, and every wave asset is named "Wave".
        /// </summary>
        private static WaveConfig Wave(params (EnemyDef enemy, int count)[] spawns) => Assets.Asset<WaveConfig>("Wave", w =>
            w.Spawns = spawns.Select(s => new WaveConfig.EnemySpawn { Enemy = s.enemy, Count = s.count, SpawnDelaySec = 0.5f }).ToArray());

        public static EnemyDef Enemy(string id, int hp, float damage, float speed, float attackRange, float cooldown,
            Action<GameObject> behavior, float detection = 10f, float windup = 0f)
        {
            // The definition is created first. Its prefab is set only after Asset returns, because
            // the prefab's EnemyController is given def, and def is assigned only once Asset has
            // returned.
            var def = Assets.Asset<EnemyDef>(id, d =>
            {
                d.EnemyId = id;
                d.MaxHp = hp;
                d.Damage = damage;
                d.MoveSpeed = speed;
                d.AttackRange = attackRange;
                d.AttackCooldown = cooldown;
                d.DetectionRange = detection;
                d.AttackWindup = windup;
                // Every enemy gets a death delay of 1 s.
                d.DeathDelay = 1f;
            });
            def.Prefab = Prefab(id, go =>
            {
                go.layer = EnemyLayer;
                go.AddComponent<SphereCollider>().radius = 0.5f;
                var controller = Add<EnemyController>(go, ("def", def), ("popupPrefab", Popup().GetComponent<DamagePopup>()));
                // The behaviour callback runs after the EnemyController is added and before the
                // model and health bar children are made.
                behavior(go);
                Obj("Model", go.transform).AddComponent<Animator>();
                var bar = Obj("HealthBar", go.transform);
                bar.AddComponent<Canvas>();
                var fill = Obj("Fill", bar.transform);
                // The health bar sits on its own canvas under the enemy, and its fill is a
                // RectTransform on a child named "Fill".
                Add<EnemyHealthBar>(bar, ("fillRect", fill.AddComponent<RectTransform>()));
            });
            return def;
        }
    }
}
