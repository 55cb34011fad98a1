/*
 * Runs the game from the console. Main chooses a data folder, boots the game, prints an initial
 * look, and then feeds each input line to Commands.Execute until it returns false or input ends.
 * Boot clears the engine and service state, names the three layers, creates the assets, registers
 * the Bootstrap, hub and dungeon scene builders, and loads the Bootstrap scene.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PriroRex.Example
{
    /// <summary>Console host playing Unity's part: loads the scenes and turns typed commands into player input.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // "--data" counts only when a value follows it. If it is the last argument, the
            // default folder under local application data is used.
            int data = Array.IndexOf(args, "--data");
            string dataDir = data >= 0 && data + 1 < args.Length
                ? args[data + 1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriroRex");
            Console.WriteLine($"PriroRex: save and prefs in {Path.GetFullPath(dataDir)}");
            Console.WriteLine("Commands: " + Commands.Help);
            Boot(dataDir);
            Commands.Execute("look", Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!Commands.Execute(line, Console.Out)) return;
            // When input ends without a quit command, this still shuts the game down through the
            // same path.
            Commands.Execute("quit", Console.Out);
        }

        /// <summary>Starts the game as the player would: the first scene holds the Bootstrap with its assets.</summary>
        public static void Boot(string dataDir)
        {
            // The engine and service state are cleared before anything is registered or created
            // for this boot.
            EngineHost.Reset();
            ServiceLocator.Clear();
            EngineHost.DataPath = dataDir;
            EngineHost.SetLayerName(Scenes.PlayerLayer, "Player");
            EngineHost.SetLayerName(Scenes.EnemyLayer, "Enemy");
            EngineHost.SetLayerName(Scenes.PlayerDashLayer, "PlayerDash");
            // The assets must exist before any scene loads, because the Bootstrap's fields and
            // both scene builders read them.
            Assets.Create();
            // The Bootstrap scene is a single object whose Bootstrap component gets the assets
            // under these field names.
            EngineHost.RegisterScene("Bootstrap", () => Scenes.Add<Bootstrap>(Scenes.Obj("Bootstrap"),
                ("skillRegistry", Assets.Skills), ("npcDefs", Assets.Npcs), ("weaponDefs", Assets.Weapons),
                ("upgradeDefs", Assets.Upgrades), ("vfxMappings", Assets.Vfx), ("sfxMappings", Assets.Sfx), ("musicConfig", Assets.Music)));
            EngineHost.RegisterScene("HubScene", Scenes.Hub);
            EngineHost.RegisterScene("DungeonScene", Scenes.Dungeon);
            // After the Bootstrap scene is loaded, 0.1 s of frames lets it run its startup.
            SceneManager.LoadScene("Bootstrap");
            EngineHost.Run(0.1f);
        }
    }
}
