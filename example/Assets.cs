/*
 * Builds every data asset the game needs in code and keeps each one in a public static field.
 * Create fills all the fields in one pass: the input actions, a skill registry, NPC, weapon and
 * upgrade definitions, sound and effect mappings, and the music config. Each asset is made through
 * Asset, which creates a ScriptableObject, names it and runs an optional initializer. Scenes and
 * Commands read these fields after Create has run, and Scenes.Vfx supplies the effect prefabs that
 * skills and VFX mappings point at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PriroRex.Example
{
    /// <summary>The game's assets as the Unity project would hold them: data objects and the Bootstrap's serialized fields.</summary>
    public static class Assets
    {
        /// <summary>
        /// These fields stay null until Create runs. Program.Boot calls Create before it loads any
        /// scene, and both Scenes and Commands look up actions and definitions through these
        /// fields.
        /// </summary>
        public static InputActionAsset Input;
        public static SkillRegistry Skills;
        public static NpcDef[] Npcs;
        public static WeaponDef[] Weapons;
        public static UpgradeDef[] Upgrades;
        public static SfxMapping[] Sfx;
        public static VfxMapping[] Vfx;
        public static MusicConfig Music;

        /// <summary>
        /// Creates the instance, sets its name, and then runs init if one is given. A null init
        /// leaves the new object's defaults in place, and the initializer already sees the final
        /// name.
        /// </summary>
        public static T Asset<T>(string name, Action<T> init = null) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            init?.Invoke(asset);
            return asset;
        }

        // Five level values from first to last, evenly spaced.
        private static float[] Levels(float first, float last) =>
            Enumerable.Range(0, 5).Select(i => first + (last - first) * i / 4f).ToArray();

        /// <summary>
        /// Each skill takes its asset name, display name and localization keys from the effect
        /// type. For example, FireDoT gives "skill.FireDoT.name" and looks up the prefabs
        /// "FireDoTVfx" and "FireDoTVfx2".
        /// </summary>
        private static SkillDef Skill(SkillEffectType type, RuneCategory category, float[] v1, float[] v2 = null, float[] v3 = null, float[] v4 = null) =>
            Asset<SkillDef>(type.ToString(), s =>
            {
                s.EffectType = type;
                s.Category = category;
                s.SkillName = type.ToString();
                s.nameKey = $"skill.{type}.name";
                s.descKey = $"skill.{type}.desc";
                s.V1 = v1;
                // A missing value table becomes five zeros. This keeps V2 to V4 at five entries,
                // the same length as the Levels arrays every call passes for V1.
                s.V2 = v2 ?? new float[5];
                s.V3 = v3 ?? new float[5];
                s.V4 = v4 ?? new float[5];
                s.VfxPrefab = Scenes.Vfx($"{type}Vfx");
                s.VfxPrefab2 = Scenes.Vfx($"{type}Vfx2");
            });

        public static void Create()
        {
            // Only the "Player" map and its four action names are created, with no bindings.
            // Commands finds these actions by name and drives them directly, so the names here
            // must match the ones it looks up.
            Input = ScriptableObject.CreateInstance<InputActionAsset>();
            var map = Input.AddActionMap("Player");
            foreach (var action in new[] { "Move", "Dash", "Attack", "SpecialAttack" }) map.AddAction(action);

            // The registry holds sixteen skills across the Fire, Lightning, Earth and Might
            // categories. Each value table comes from Levels, which spaces five values evenly from
            // i = 0 to 4. For example, Levels(4, 12) gives 4, 6, 8, 10, 12, and Levels(0.05, 0.25)
            // gives 0.05, 0.1, 0.15, 0.2, 0.25.
            Skills = Asset<SkillRegistry>("SkillRegistry", r => r.AllSkills = new List<SkillDef>
            {
                Skill(SkillEffectType.FireDoT, RuneCategory.Fire, Levels(4, 12), Levels(3, 5)),
                Skill(SkillEffectType.DashFireTrail, RuneCategory.Fire, Levels(4, 8), Levels(2, 4), Levels(2, 4)),
                Skill(SkillEffectType.Detonation, RuneCategory.Fire, Levels(15, 40), Levels(3, 5), Levels(3, 7), Levels(2, 4)),
                Skill(SkillEffectType.FireStrike, RuneCategory.Fire, Levels(20, 45), Levels(3, 5), Levels(4, 8), Levels(2, 4)),
                Skill(SkillEffectType.LightningChain, RuneCategory.Lightning, Levels(10, 30), Levels(4, 6), Levels(0.2f, 0.4f)),
                Skill(SkillEffectType.StaticCharge, RuneCategory.Lightning, Levels(0.5f, 1.5f)),
                Skill(SkillEffectType.LightningSlow, RuneCategory.Lightning, Levels(0.3f, 0.5f), Levels(1.5f, 3)),
                Skill(SkillEffectType.AttackSpeed, RuneCategory.Lightning, Levels(0.1f, 0.3f)),
                Skill(SkillEffectType.ElectroShock, RuneCategory.Lightning, Levels(15, 35), Levels(4, 6)),
                Skill(SkillEffectType.StoneArmor, RuneCategory.Earth, Levels(0.1f, 0.3f)),
                Skill(SkillEffectType.Reflection, RuneCategory.Earth, Levels(0.25f, 0.6f), Levels(3, 5)),
                Skill(SkillEffectType.SeismicStrike, RuneCategory.Earth, Levels(6, 10), Levels(4, 6), Levels(0, 20)),
                Skill(SkillEffectType.Vitality, RuneCategory.Earth, Levels(20, 60)),
                Skill(SkillEffectType.MightyStrike, RuneCategory.Might, Levels(0.1f, 0.5f)),
                Skill(SkillEffectType.CritChance, RuneCategory.Might, Levels(0.05f, 0.25f)),
                Skill(SkillEffectType.DashStrike, RuneCategory.Might, Levels(15, 35), Levels(2, 3)),
            });

            // Each NPC id also serves as the asset name. Every NPC gets four dialogue keys,
            // npc.{id}.line0 through line3.
            Npcs = new[] { "smith", "hunter" }.Select(id => Asset<NpcDef>(id, n =>
            {
                n.npcId = id;
                n.nameKey = $"npc.{id}.name";
                n.dialogueKeys = Enumerable.Range(0, 4).Select(i => $"npc.{id}.line{i}").ToArray();
            })).ToArray();

            // Each tuple holds a weapon id, the id of the NPC who gives it, and an unlock phase.
            // Axe has no giver and phase 0. The localization keys use the lower-cased id, so
            // "Hammer" becomes "weapon.hammer.name".
            Weapons = new[] { ("Axe", (string)null, 0), ("Hammer", "smith", 2), ("Spear", "hunter", 3) }.Select(w =>
                Asset<WeaponDef>(w.Item1, d =>
                {
                    d.WeaponId = w.Item1;
                    var key = w.Item1.ToLowerInvariant();
                    d.nameKey = $"weapon.{key}.name";
                    d.statLineKey = $"weapon.{key}.stats";
                    d.specialDescKey = $"weapon.{key}.special";
                    d.giverNpcId = w.Item2;
                    d.unlockPhase = w.Item3;
                })).ToArray();

            // In each row the cost and effect arrays hold one entry per level, and the two arrays
            // have the same length. For example, "dash" has two levels costing 30 and 60, and each
            // level adds 1.
            Upgrades = new[]
            {
                Upgrade("max_hp", StatType.MaxHP, new[] { 10, 20, 40 }, new[] { 20f, 20f, 30f }),
                Upgrade("damage", StatType.Damage, new[] { 15, 30, 60 }, new[] { 0.1f, 0.1f, 0.15f }),
                Upgrade("dash", StatType.DashCharges, new[] { 30, 60 }, new[] { 1f, 1f }),
                Upgrade("revive", StatType.ReviveCount, new[] { 50 }, new[] { 1f }),
                Upgrade("memory", StatType.MemoryGainRate, new[] { 20, 40, 80 }, new[] { 0.1f, 0.15f, 0.25f }),
            };

            // Makes one mapping for every SfxType value, each holding a single clip named sfx_
            // followed by the enum name.
            Sfx = Enum.GetValues<SfxType>().Select(t => new SfxMapping
            {
                type = t,
                clips = new[] { new AudioClip { name = $"sfx_{t}" } },
            }).ToArray();
            // Makes one mapping for every VfxType value, taking its prefab from Scenes.Vfx under
            // the enum name.
            Vfx = Enum.GetValues<VfxType>().Select(t => new VfxMapping { type = t, prefab = Scenes.Vfx(t.ToString()) }).ToArray();
            // Only the combat track is set on the music config.
            Music = Asset<MusicConfig>("MusicConfig", m => m.combatTrack = new AudioClip { name = "music_combat" });
        }

        /// <summary>
        /// Builds the name and description keys from the id, so "max_hp" gives
        /// "upgrade.max_hp.name". The cost and effect arrays are stored as given, so the caller
        /// must keep them the same length.
        /// </summary>
        private static UpgradeDef Upgrade(string id, StatType stat, int[] costs, float[] effects) => Asset<UpgradeDef>(id, u =>
        {
            u.upgradeId = id;
            u.nameKey = $"upgrade.{id}.name";
            u.descKey = $"upgrade.{id}.desc";
            u.statType = stat;
            u.costPerLevel = costs;
            u.effectPerLevel = effects;
        });
    }
}
