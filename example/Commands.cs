/*
 * Turns typed command lines into player input and game time, and prints what the game currently
 * shows. Execute splits each line and dispatches on its first word. Input commands act on the
 * actions in the "Player" map from Assets.Input through EngineHost, then advance frames with
 * EngineHost.Run so the game reacts. Look reads the player, the services, the active screens, the
 * texts, the buttons and nearby objects. Quitting goes through EngineHost.QuitRequested, which
 * Execute checks after every command.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace PriroRex.Example
{
    /// <summary>The typed commands: each turns into the input a player would give, then frames run.</summary>
    public static class Commands
    {
        /// <summary>
        /// This list is printed at startup, for any unknown command, and whenever an argument is
        /// missing or malformed.
        /// </summary>
        public const string Help = "look | wait S | move X Y S | dash | attack | special | key e | key escape | goto NAME | click NAME | quit";

        // A command's input is seen in one frame and shown in the next.
        private const float FrameTime = 2f / 60f;

        /// <summary>
        /// The name must match an action that Assets.Create added to the "Player" map.
        /// </summary>
        private static InputAction Action(string name) => Assets.Input.FindActionMap("Player").FindAction(name);
        /// <summary>
        /// The invariant culture makes "0.5" parse the same way on every system locale. Malformed
        /// text throws a FormatException, which Execute catches.
        /// </summary>
        private static float ParseFloat(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Runs one command line; false once the game has quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            // Removing empty entries lets extra spaces between words pass. A blank line returns
            // true at once and runs no frames.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            try
            {
                // Only the command word is lower-cased here. Arguments keep their case except in
                // the key command.
                switch (words[0].ToLowerInvariant())
                {
                    case "look": Look(output); break;
                    // This runs S seconds of frames with no input held.
                    case "wait": EngineHost.Run(ParseFloat(words[1])); break;
                    case "move":
                        var (x, y, seconds) = (ParseFloat(words[1]), ParseFloat(words[2]), ParseFloat(words[3])); // all read before the stick is held
                        // The stick value is held for the given seconds and then reset to zero, so
                        // movement does not carry over into the next command. For example, "move 1
                        // 0 2" holds (1, 0) for two seconds.
                        EngineHost.SetValue(Action("Move"), new Vector2(x, y));
                        EngineHost.Run(seconds);
                        EngineHost.SetValue(Action("Move"), Vector2.zero);
                        break;
                    case "dash": Press("Dash"); break;
                    case "attack": Press("Attack"); break;
                    case "special": Press("SpecialAttack"); break;
                    case "key":
                        // The key name is lower-cased, so "key Escape" presses "escape".
                        EngineHost.PressKey(words[1].ToLowerInvariant());
                        EngineHost.Run(FrameTime);
                        break;
                    // The remaining words are joined again, so names that contain spaces still
                    // work.
                    case "goto": Goto(string.Join(" ", words.Skip(1)), output); break;
                    case "click":
                        // A failed click is reported, but one frame still runs.
                        if (!EngineHost.Click(words[1])) output.WriteLine($"no active button '{words[1]}'");
                        EngineHost.Run(FrameTime);
                        break;
                    case "quit":
                        // This only sets the flag. The shutdown itself happens in the shared check
                        // after the switch.
                        EngineHost.QuitRequested = true;
                        break;
                    default:
                        output.WriteLine("Commands: " + Help);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                output.WriteLine("Commands: " + Help); // an argument is missing or not a number
            }
            // The check runs after every command, not only after quit. Whenever the flag is set,
            // the game shuts down and false is returned, which ends Program's read loop.
            if (!EngineHost.QuitRequested) return true;
            EngineHost.Quit();
            output.WriteLine("Quit.");
            return false;
        }

        /// <summary>
        /// The action fires once, and then enough time passes for the game to see it and show the
        /// result.
        /// </summary>
        private static void Press(string action)
        {
            EngineHost.Perform(Action(action));
            EngineHost.Run(FrameTime);
        }

        /// <summary>
        /// Moves the player onto the target and runs 0.05 s so the game updates with the player at
        /// that spot. Nothing happens unless both the target and an object tagged "Player" exist.
        /// </summary>
        private static void Goto(string name, TextWriter output)
        {
            // An exact match through Find is tried first. Otherwise the first active object whose
            // name starts with the text is used, so "goto Npc_" reaches whichever NPC point comes
            // first in EngineHost.Objects.
            var target = EngineHost.Find(name) ?? EngineHost.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name.StartsWith(name));
            var player = GameObject.FindWithTag("Player");
            if (target == null || player == null)
            {
                output.WriteLine($"nothing named '{name}'");
                return;
            }
            player.transform.position = target.transform.position;
            EngineHost.Run(0.05f);
        }

        private static void Look(TextWriter o)
        {
            // "(paused)" is added whenever Time.timeScale is zero.
            o.WriteLine($"scene: {EngineHost.ActiveScene}  time: {Time.time:0.0}s{(Time.timeScale == 0f ? " (paused)" : "")}");
            var player = GameObject.FindWithTag("Player");
            if (player != null)
            {
                var p = player.GetComponent<PlayerController>();
                o.WriteLine($"player: {player.transform.position}  HP {p.Health.CurrentHp}/{p.Health.MaxHp}  dash {p.Movement.CurrentDashCharges}/{p.Movement.MaxDashCharges}");
            }
            // TryGet lets Look still print the rest before any services are registered. The run
            // line only appears while a run is in progress.
            if (ServiceLocator.TryGet<IResourceService>(out var res))
                o.WriteLine($"resources: ore {res.Get(ResourceType.Ore)}, beer {res.Get(ResourceType.Beer)}, memory {res.Get(ResourceType.AncestralMemory)}");
            if (ServiceLocator.TryGet<IRunService>(out var runs) && runs.CurrentRun is { } run)
                o.WriteLine($"run: room {run.CurrentRoomIndex} ({run.CurrentRoomCategory}), revives {run.RevivesRemaining}, " +
                    $"collected ore {run.OreCollectedThisRun} memory {run.AncestralMemoryCollectedThisRun}, skills: " +
                    string.Join(", ", ServiceLocator.Get<ISkillService>().ActiveSkills.Select(s => $"{s.SkillId} {s.Level}")));

            // Screens, texts, buttons and nearby objects all come from objects that are active in
            // the hierarchy, so hidden screens are left out.
            var live = EngineHost.Objects.Where(g => g.activeInHierarchy).ToList();
            o.WriteLine("screens: " + string.Join(", ", live.Select(g => g.GetComponent<BaseScreen>()).Where(s => s != null).Select(s => s.GetType().Name)));
            // Texts with an empty string are skipped. Buttons are listed only while they are
            // interactable, under the names that click accepts.
            foreach (var text in live.Select(g => g.GetComponent<TextMeshProUGUI>()).Where(t => t != null && t.text != ""))
                o.WriteLine($"  {text.name}: {text.text}");
            o.WriteLine("buttons: " + string.Join(", ", live.Select(g => g.GetComponent<Button>()).Where(b => b != null && b.interactable).Select(b => b.name)));

            if (player == null) return;
            // Distance is measured from every active object to the player. Only objects within 25
            // m that Describe recognizes are kept, and they are listed nearest first.
            var near = live.Select(g => (g, d: Vector3.Distance(g.transform.position, player.transform.position), what: Describe(g)))
                .Where(x => x.d < 25f && x.what != null).OrderBy(x => x.d);
            foreach (var (g, d, what) in near)
                o.WriteLine($"  {g.name} at {d:0.0}m {what}");
        }

        /// <summary>
        /// Returns a short label for enemies, doors, hub points, and incoming projectiles or bombs,
        /// and null for anything else. Checks go in that order, and the first component found
        /// decides the label.
        /// </summary>
        private static string Describe(GameObject g)
        {
            if (g.GetComponent<EnemyController>() is { } enemy)
                return $"enemy HP {enemy.GetComponent<HealthComponent>().CurrentHp}/{enemy.GetComponent<HealthComponent>().MaxHp}";
            if (g.GetComponent<Door>() is { } door)
                return g.transform.Find("Blocker").GetComponent<Collider>().enabled ? "door (closed)" : $"door (open, rune {door.RewardCategory})";
            if (g.GetComponent<HubPoint>() != null || g.GetComponent<BrewerPoint>() != null || g.GetComponent<DeepEntryPoint>() != null)
                return "hub point";
            if (g.GetComponent<Projectile>() != null || g.GetComponent<Bomb>() != null) return "incoming";
            return null;
        }
    }
}
