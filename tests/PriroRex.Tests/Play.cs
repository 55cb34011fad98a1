using System;
using System.IO;
using System.Linq;
using PriroRex.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriroRex.Tests
{
    /// <summary>A game started from the example host in its own data folder, driven by typed commands.</summary>
    public sealed class Play : IDisposable
    {
        /// <summary>
        /// A fresh folder per instance, so prefs and saves never carry over from another test.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "prirorex-test-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Out = new StringWriter();

        /// <param name="firstLaunch">false: the prefs already hold "first_launch", as after an earlier launch.</param>
        /// <param name="save">save.json content written before the start, or null for none.</param>
        public Play(bool firstLaunch = false, string save = null, int seed = 1)
        {
            Directory.CreateDirectory(Dir);
            // Written before Boot so the launch reads them; without the file the first-launch flow
            // runs.
            if (!firstLaunch) File.WriteAllText(Path.Combine(Dir, "prefs.json"), "{\"first_launch\":1,\"onboarding_dismissed\":1}");
            if (save != null) File.WriteAllText(Path.Combine(Dir, "save.json"), save);
            // Seeded before Boot so random draws made while booting repeat for the same seed.
            UnityEngine.Random.InitState(seed);
            // Set before Boot so boot messages also land in Out, which tests search.
            EngineHost.Log = Out.WriteLine;
            Program.Boot(Dir);
        }

        /// <summary>Starts the game again on the same data folder, as a new launch.</summary>
        public void Restart()
        {
            // Restart keeps Dir, so whatever the earlier launch wrote there is read by the new
            // one.
            Do("quit");
            Program.Boot(Dir);
        }

        /// <summary>
        /// All stops at the first command that returns false; later lines are not run.
        /// </summary>
        public bool Do(params string[] lines) => lines.All(l => Commands.Execute(l, Out));

        public string Look()
        {
            var o = new StringWriter();
            Commands.Execute("look", o);
            return o.ToString();
        }

        public static T Get<T>() where T : class => ServiceLocator.Get<T>();
        public static GameObject Find(string name) => EngineHost.Find(name);
        public static T Find<T>(string name) where T : Component => EngineHost.Find(name).GetComponent<T>();
        public static PlayerController Player => GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        public string SaveJson => File.ReadAllText(Path.Combine(Dir, "save.json"));

        public void Dispose()
        {
            // EngineHost state and Log are static, so both are reset here before the next test.
            EngineHost.Reset();
            EngineHost.Log = Console.WriteLine;
            Directory.Delete(Dir, true);
        }
    }
}
