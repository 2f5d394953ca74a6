/*
 * Starts the game and the mod-loading steps and checks what the log and the saved settings file
 * show afterwards. J1, J2 and J3 start a GameRun and search its output text. J2 and J3 also read
 * the SavedModSettings.xml under the user folder, and J3 edits it between two starts to see a
 * value carried into the next run. The nested API classes give the loader one type it can create
 * and two it must pass over, counted through a shared static. J4 works on the game started once
 * for the process, so its changes stay in that shared state.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Gears.SettingsManager;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;

namespace Gears.Tests
{
    /// <summary>
    /// J1 to J4 from the start: mod code started, settings loaded, saved values and the API.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void J1_TheExampleCallbacksRunOnceInOrder()
        {
            string output = new GameRun().Start();

            // The log is compared by line index: the patch line must come before InitMod, and
            // InitMod before OnGlobalSettingsLoaded. FindIndex gives -1 for a missing line, which
            // the patched >= 0 test and the ordering reject. The whole output is the failure
            // message.
            var lines = output.Split('\n').ToList();
            int patched = lines.FindIndex(l => l.Contains("[Gears] Loaded Patch"));
            int init = lines.FindIndex(l => l.Contains("[ExampleMod] InitMod ExampleMod"));
            int loaded = lines.FindIndex(l => l.Contains("[ExampleMod] OnGlobalSettingsLoaded"));
            Assert.True(patched >= 0 && patched < init && init < loaded, output);
            Assert.Single(lines, l => l.Contains("[ExampleMod] InitMod"));
            Assert.Single(lines, l => l.Contains("OnGlobalSettingsLoaded Main.Difficulty = Normal"));
        }

        public abstract class AbstractModApi : IGearsModApi
        {
            /// <summary>
            /// Counts constructor runs of every subclass; it is static and never reset in this
            /// code.
            /// </summary>
            public static int Created;
            protected AbstractModApi() => Created++;
            public void InitMod(IGearsMod modInstance) { }
            public void OnGlobalSettingsLoaded(IModGlobalSettings modSettings) { }
            public void OnWorldSettingsLoaded(GearsAPI.Settings.World.IModWorldSettings modSettings) { }
        }

        /// <summary>
        /// Concrete and with the implicit parameterless constructor, so the loader can create it.
        /// </summary>
        public class ModApi : AbstractModApi { }

        /// <summary>
        /// Its only constructor takes an int, so it has no parameterless constructor and must be
        /// passed over.
        /// </summary>
        public class ModApiWithArgument : AbstractModApi { public ModApiWithArgument(int argument) { } }

        [Fact]
        public void AbstractApiTypesAndTypesWithoutAParameterlessConstructorAreSkipped()
        {
            var mod = new Mod { Name = "Tests", Path = GameRun.RepoRoot };
            // The test assembly itself is offered to the loader, so the API types above are among
            // the types it scans.
            mod.AllAssemblies.Add(typeof(ModApi).Assembly);

            Assert.True(GearsMod.LoadFromMod(mod).LoadIGearsModApiCode());
            // A count of exactly one means the abstract type and ModApiWithArgument were not
            // created.
            Assert.Equal(1, AbstractModApi.Created);
        }

        [Fact]
        public void J2_AMissingUnparsableEmptyOrMisnamedFileIsLoggedAndSkipped()
        {
            var run = new GameRun(false);
            // Each mod fails a different way: no settings file, an unclosed element, a root with
            // no children, and a wrong root name; only Good is well formed.
            run.AddMod("Missing");
            run.AddMod("Bad", "<ModSettings><Global>");
            run.AddMod("Empty", "<ModSettings/>");
            run.AddMod("Misnamed", "<Settings><Global><Tab name=\"T\"/></Global></Settings>");
            run.AddMod("Good", "<ModSettings><Global><Tab name=\"T\"><Category name=\"C\"><Switch name=\"S\" defaultValue=\"a\" leftValue=\"a\" rightValue=\"b\"/></Category></Tab></Global></ModSettings>");

            string output = run.Start();

            Assert.Contains("Mod Missing Folder Missing does not contain a ModSettings.xml", output);
            Assert.Contains("Mod Bad ModSettings Failed parsing", output);
            Assert.Contains("Mod Empty No elements found", output);
            Assert.Contains("Mod Misnamed Root element is not ModSettings", output);
            // This line shows that the start went on past every failed mod.
            Assert.Contains("Game ready", output);
            var saved = XDocument.Load(Path.Combine(run.UserDir, "Gears", "SavedModSettings.xml"));
            // Only Good has an entry in the saved file, so failed mods write nothing there.
            Assert.Equal(new[] { "Good" }, saved.Root.Elements("Mod").Select(m => (string)m.Attribute("name")));
        }

        [Fact]
        public void J3_AValueSavedInOneRunIsTheCurrentValueInTheNext()
        {
            var run = new GameRun();
            // AWorldOnly defines only world settings.
            run.AddMod("AWorldOnly", "<ModSettings><World><Category name=\"C\"><Switch name=\"S\" defaultValue=\"a\"/></Category></World></ModSettings>");
            run.AddMod("AGlobal", "<ModSettings><Global><Tab name=\"T\"><Category name=\"C\"><Selector name=\"S\" defaultValue=\"x\"/></Category></Tab></Global></ModSettings>");
            string path = Path.Combine(run.UserDir, "Gears", "SavedModSettings.xml");

            // The first start finds no saved file; the Load below shows it writes one.
            Assert.Contains("No saved mod settings found", run.Start());
            var saved = XDocument.Load(path);
            // AWorldOnly has no entry although it was loaded, so the saved file holds the mods
            // with global settings.
            Assert.Equal(new[] { "AGlobal", "ExampleMod" }, saved.Root.Elements("Mod").Select(m => (string)m.Attribute("name")));
            // Difficulty is set to Hard, and an AWorldOnly entry is added first to see whether the
            // next start drops it.
            saved.Root.Descendants("Setting").Single(s => (string)s.Attribute("name") == "Difficulty").SetAttributeValue("value", "Hard");
            saved.Root.AddFirst(new XElement("Mod", new XAttribute("name", "AWorldOnly")));
            saved.Save(path);

            string output = run.Start();

            Assert.Contains("OnGlobalSettingsLoaded Main.Difficulty = Hard", output);
            saved = XDocument.Load(path);
            // After the second start the added AWorldOnly entry is gone and Hard is kept.
            Assert.Equal(new[] { "AGlobal", "ExampleMod" }, saved.Root.Elements("Mod").Select(m => (string)m.Attribute("name")));
            Assert.Equal("Hard", (string)saved.Root.Descendants("Setting").Single(s => (string)s.Attribute("name") == "Difficulty").Attribute("value"));
        }

        [Fact]
        public void J4_TheCodeMadeSettingIsThereChangesAreReportedAndSavingWritesBothFiles()
        {
            // Uses the game started once per process, so the value changed here stays changed for
            // later tests that use it.
            var run = StartedGame.Run;
            IGearsMod mod = GearsSettingsManager.GetGearsMod("ExampleMod");
            Assert.Contains(mod, GearsSettingsManager.GetMods());
            // FromCode is absent from the example file's list checked in SettingsFromXmlTests; it
            // is the setting the mod adds in code.
            var fromCode = mod.GlobalSettings.GetTab("General").GetCategory("Main").GetSetting<ISwitchGlobalSetting>("FromCode");
            string reported = null;
            // The handler keeps the new value, so the test can see that the event fired and what
            // it carried.
            fromCode.OnSettingChanged += (setting, newValue) => reported = newValue;

            fromCode.CurrentValue = "No";

            Assert.Equal("No", reported);
            Assert.True(mod.SaveSettings());
            var modSettings = XDocument.Load(Path.Combine(run.ModDir("ExampleMod"), "ModSettings.xml"));
            // ModSettings.xml gains the code-made switch with its default Yes, while the saved
            // file below holds the changed current value No.
            Assert.Contains(modSettings.Descendants("Switch"), s => (string)s.Attribute("name") == "FromCode" && (string)s.Attribute("defaultValue") == "Yes");
            var saved = XDocument.Load(Path.Combine(run.UserDir, "Gears", "SavedModSettings.xml"));
            Assert.Equal("No", (string)saved.Descendants("Setting").Single(s => (string)s.Attribute("name") == "FromCode").Attribute("value"));
        }
    }
}
