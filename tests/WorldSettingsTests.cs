/*
 * Checks world settings as the game reads, writes and hands them on. It covers the per-game
 * WorldModSettings.xml under Saves, values a client gets from a host through a shared network
 * file, worlds that get no world settings, and the compressed form of the data. Most tests drive
 * their own GameRun with start, join and connect commands and then read the log and the written
 * file. The last test works on WorldSettingsStaticData directly.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Gears.Source.SettingsManager.Data;

namespace Gears.Tests
{
    /// <summary>
    /// J5 and J6: world settings at game start, and sent from the host to a client.
    /// </summary>
    public class WorldSettingsTests
    {
        /// <summary>
        /// The file sits under Saves, then the world name, then the game name; the tests use World
        /// and Game as those names.
        /// </summary>
        private static string WorldFile(GameRun run) => Path.Combine(run.UserDir, "Saves", "World", "Game", "WorldModSettings.xml");

        [Fact]
        public void J5_EditedFileValuesReachTheModAtGameStart()
        {
            var run = new GameRun();
            // The first start has no file yet, logs the default Normal and leaves a file behind
            // for the edits below.
            Assert.Contains("ExampleMod.Rules.Loot = Normal", run.Start("start World Game"));
            var file = XDocument.Load(WorldFile(run));
            file.Root.Element("Mod").Elements("Setting").Single(s => (string)s.Attribute("name") == "Loot").SetAttributeValue("value", "High");
            // A setting no mod defines is added to check that it is reported and then dropped.
            file.Root.Element("Mod").Add(new XElement("Setting", new XAttribute("name", "Unknown"), new XAttribute("value", "1")));
            file.Save(WorldFile(run));

            string output = run.Start("start World Game");

            Assert.Contains("ExampleMod.Rules.Loot = High", output);
            Assert.Contains("[ExampleMod] OnWorldSettingsLoaded Rules.Loot = High", output);
            Assert.Contains("Setting Unknown not found", output);
            // The rewritten file lists only the three known settings, so Unknown is gone.
            Assert.Equal(new[] { "Loot", "Speed", "PvP" }, XDocument.Load(WorldFile(run)).Descendants("Setting").Select(s => (string)s.Attribute("name")));
        }

        [Fact]
        public void J6_AClientEndsWithTheHostsValuesAndOtherFilesGoOnToTheGame()
        {
            var run = new GameRun();
            // Host and client share this file, which lies beside the user folder rather than
            // inside it.
            string network = Path.Combine(run.UserDir, "..", "network.txt");
            run.Start("start World Game");
            var file = XDocument.Load(WorldFile(run));
            file.Root.Descendants("Setting").Single(s => (string)s.Attribute("name") == "PvP").SetAttributeValue("value", "On");
            file.Save(WorldFile(run));
            // The host starts with PvP set to On and then joins through the network file.
            run.Start("start World Game", "join " + network);

            // The client uses a separate user folder, so the On it reports came through the
            // network file and not from a world file of its own.
            string client = run.StartAs(run.UserDir + "-client", "connect " + network);

            Assert.Contains("[ExampleMod] OnWorldSettingsLoaded Rules.PvP = On", client);
            // Other received config files, such as items, still reach the game.
            Assert.Contains("Loaded received config 'items'", client);
            Assert.DoesNotContain("No World ModSettings", client);
        }

        [Fact]
        public void AClientThatReceivedNoWorldSettingsFallsBackToTheDefaults()
        {
            var run = new GameRun();
            string network = Path.Combine(run.UserDir, "..", "network.txt");
            // An empty network file gives the client nothing to load.
            File.WriteAllText(network, "");

            string client = run.Start("connect " + network);

            Assert.Contains("No World ModSettings recieved", client);
            Assert.Contains("[ExampleMod] OnWorldSettingsLoaded Rules.PvP = Off", client);
        }

        [Fact]
        public void TheEmptyAndPlaytestingWorldsAreSkipped()
        {
            var run = new GameRun();

            string output = run.Start("start Empty", "start Playtesting");

            Assert.DoesNotContain("Loading World Settings", output);
            // No Saves folder means nothing was written for either world.
            Assert.False(Directory.Exists(Path.Combine(run.UserDir, "Saves")));
        }

        [Fact]
        public void TheCompressedCopyRoundTrips()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            var xml = new XElement("WorldModSettings", new XElement("Mod", new XAttribute("name", "M"), new XElement("Setting", new XAttribute("name", "S"), new XAttribute("value", "v"))));
            xml.Save(Path.Combine(dir, "WorldModSettings.xml"));

            // The file is read into the data object, and its compressed bytes are then rebuilt
            // into a new one.
            byte[] data = WorldSettingsStaticData.FromXmlFile(new XmlFile(dir, "WorldModSettings.xml", false, false)).WorldSettingsCompressedData;
            var copy = WorldSettingsStaticData.FromCompressedData(data);

            // FromCompressedData also makes the rebuilt object the shared Instance.
            Assert.Same(copy, WorldSettingsStaticData.Instance);
            Assert.Equal(xml.ToString(), copy.WorldSettingsXml.XmlDoc.Root.ToString());
        }
    }
}
