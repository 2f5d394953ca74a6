/*
 * Gives each test a game folder of its own under the temp directory and drives the built game as a
 * child process through its standard input. The constructor copies the game's Data, the Gears mod
 * and, by default, ExampleMod; AddMod can add more mods afterwards. Each Start launches a new
 * process on the same folders, so whatever one run writes under UserDir is seen by the next Start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Gears.Tests
{
    /// <summary>
    /// Runs the start command (the stand-in game) on a game folder of its own, with typed
    /// commands, and returns what it printed.
    /// </summary>
    public class GameRun
    {
        /// <summary>
        /// Found once, by walking up from the test binaries' folder. The game is then read from the
        /// game folder under it.
        /// </summary>
        public static readonly string RepoRoot = FindRoot();
        public static readonly string BuiltGame = Path.Combine(RepoRoot, "game");

        public readonly string GameDir;
        public readonly string UserDir;

        /// <summary>
        /// The locale the game runs in (LC_ALL), when set.
        /// </summary>
        public string Language;

        /// <summary>
        /// A game folder with the game's data, the built Gears and, unless left out, the example.
        /// </summary>
        public GameRun(bool withExample = true)
        {
            // A new GUID for each instance keeps tests from sharing a folder. The game folder and
            // the user folder sit side by side under it.
            string dir = Path.Combine(Path.GetTempPath(), "gears-tests", Guid.NewGuid().ToString("N"));
            GameDir = Path.Combine(dir, "game");
            UserDir = Path.Combine(dir, "user");
            Copy(Path.Combine(BuiltGame, "Data"), Path.Combine(GameDir, "Data"));
            Copy(Path.Combine(BuiltGame, "Mods", "Gears"), ModDir("Gears"));
            if (withExample)
                Copy(Path.Combine(BuiltGame, "Mods", "ExampleMod"), ModDir("ExampleMod"));
        }

        public string ModDir(string name) => Path.Combine(GameDir, "Mods", name);

        /// <summary>
        /// A mod folder with a ModInfo.xml and, when given, a ModSettings.xml.
        /// </summary>
        public string AddMod(string name, string modSettings = null)
        {
            string dir = ModDir(name);
            Directory.CreateDirectory(dir);
            // The name goes into the XML as it stands, with no escaping, so it must hold no quotes
            // or angle brackets.
            File.WriteAllText(Path.Combine(dir, "ModInfo.xml"), $"<xml><Name value=\"{name}\" /><DisplayName value=\"{name}\" /><Version value=\"1.0\" /></xml>");
            if (modSettings != null)
                File.WriteAllText(Path.Combine(dir, "ModSettings.xml"), modSettings);
            return dir;
        }

        public string Start(params string[] commands) => StartAs(UserDir, commands);

        public string StartAs(string userDir, params string[] commands)
        {
            // The game and user folders are passed as two arguments, each quoted so that paths
            // with spaces stay whole.
            var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(BuiltGame, "Game.dll")}\" \"{GameDir}\" \"{userDir}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // LC_ALL is set only when Language is given; otherwise the process runs in the test
            // host's own locale.
            if (Language != null)
                info.Environment["LC_ALL"] = Language;
            using var process = Process.Start(info);
            // Commands go one per line with quit added last. Closing the input lets the game see
            // end of input after them.
            process.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            string errors = process.StandardError.ReadToEnd();
            process.WaitForExit();
            // A nonzero exit code fails the test, and the message holds everything the game
            // printed, standard error included.
            Assert.True(process.ExitCode == 0, output + errors);
            return output;
        }

        /// <summary>
        /// Copies recursively, file by file. File.Copy does not overwrite, so the target folder
        /// must be fresh.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        private static string FindRoot()
        {
            // Checks the binaries' folder first, then each parent in turn.
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Gears.slnx")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
