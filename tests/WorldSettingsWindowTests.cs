/*
 * Drives the world settings window of the New Game and Continue Game screens through scripted UI
 * commands and checks what it shows and what it saves. Shows cuts the output into the text printed
 * by each show command, so shows[0] is the first screen shown. The tests compare those screens
 * with the WorldModSettings.xml written for the chosen world and game, and with the values a later
 * start logs.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Gears.Tests
{
    /// <summary>
    /// J11: the world settings window of the New Game / Continue Game screen.
    /// </summary>
    public class WorldSettingsWindowTests
    {
        /// <summary>
        /// Splitting on "&gt; show" and skipping the first piece drops everything before the first
        /// show. Each piece is then cut at the next "\n&gt; " prompt. For "a\n&gt; show\nX\n&gt;
        /// set" the result is one element, "\nX".
        /// </summary>
        private static string[] Shows(string output) => output.Split("> show").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();

        [Fact]
        public void J11_AValueSavedForANewGameIsShownAgainAndIsTheServersValueWhenItStarts()
        {
            var run = new GameRun();
            // The first run saves High for the list setting from the New Game screen.
            run.Start("open mainMenu", "press btnNewGame", "type txtWorld W", "type txtGame New", "press btnWorldSettings", "set comboBoxList High", "press btnSave");
            // The second run opens the same world and game from Continue Game, shows the saved
            // value, then sets the int setting to 3.
            var reopened = Shows(run.Start("open mainMenu", "press btnContinueGame", "type txtWorld W", "type txtGame New", "press btnWorldSettings", "show", "set comboBoxInt 3", "press btnSave"));

            string output = run.Start("start W New");

            Assert.Contains("combobox #comboBoxList value='High'", reopened[0]);
            Assert.Contains("ExampleMod.Rules.Loot = High", output);
            Assert.Contains("ExampleMod.Rules.Speed = 3", output);
            Assert.Contains("[ExampleMod] OnWorldSettingsLoaded Rules.Loot = High", output);
        }

        [Fact]
        public void AFloatIsShownAndSavedWithADotInACommaCulture()
        {
            // A German locale, where decimals are written with a comma.
            var run = new GameRun { Language = "de_DE.UTF-8" };
            run.AddMod("Floats", "<ModSettings><World><Category name=\"C\"><Slider name=\"Rate\" defaultValue=\"0.5\"><Property type=\"incrementalValuesFloat\" increment=\"0.25\" minValue=\"0\" maxValue=\"1\"/></Slider></Category></World></ModSettings>");

            // tabButtonSimple#1 opens the page after ExampleMod's, here the Floats mod; the value
            // is typed with a comma, as a German user would.
            var shows = Shows(run.Start("open mainMenu", "press btnContinueGame", "type txtWorld W", "type txtGame G", "press btnWorldSettings", "press tabButtonSimple#1", "show", "set comboBoxFloat 0,75", "press btnSave"));

            // The value is shown with a comma, while the range and step keep the dot.
            Assert.Contains("combobox #comboBoxFloat value='0,5' range 0..1 step 0.25", shows[0]);
            var saved = XDocument.Load(Path.Combine(run.UserDir, "Saves", "W", "G", "WorldModSettings.xml"));
            // Saved with a dot, so the file does not depend on the locale it was written in.
            Assert.Equal("0.75", (string)saved.Descendants("Setting").Single(s => (string)s.Attribute("name") == "Rate").Attribute("value"));
        }

        [Fact]
        public void EachModHasAPageDefaultsResetItAndBackOrCancelClose()
        {
            var run = new GameRun();
            run.AddMod("Zed", "<ModSettings><World><Category name=\"Z\"><Switch name=\"Night\" defaultValue=\"Off\" leftValue=\"Off\" rightValue=\"On\"/></Category></World></ModSettings>");
            // A first start creates the Old game so Continue Game can open it.
            run.Start("start W Old");

            // The shows are: 0 Zed's page; 1 after setting 4 and then pressing Default; 2 after
            // Save and Back; 3 after reopening the window and cancelling.
            var shows = Shows(run.Start("open mainMenu", "press btnContinueGame", "type txtWorld W", "type txtGame Old", "press btnWorldSettings", "press tabButtonSimple#1", "show",
                "press tabButtonSimple#0", "set comboBoxInt 4", "press btnDefault", "show", "set comboBoxList Low", "press btnSave", "press btnBack", "show", "press btnWorldSettings", "cancel", "show"));

            Assert.Contains("label #tabButtonLabel 'Zed'", shows[0]);
            Assert.Contains("label #settingLabel 'Night'", shows[0]);
            Assert.DoesNotContain("'Loot'", shows[0]);
            // Default puts the int back to 2 and discards the 4 set before it.
            Assert.Contains("combobox #comboBoxInt value='2'", shows[1]);
            Assert.Contains("Continue Game", shows[2]);
            Assert.DoesNotContain("gearsWorldSettings", shows[2]);
            Assert.DoesNotContain("gearsWorldSettings", shows[3]);
            var saved = XDocument.Load(Path.Combine(run.UserDir, "Saves", "W", "Old", "WorldModSettings.xml"));
            // In saved order, ExampleMod's Loot, Speed and PvP are followed by Zed's Night: Low
            // was set after Default, Speed stays 2 and both switches stay Off.
            Assert.Equal(new[] { "Low", "2", "Off", "Off" }, saved.Descendants("Setting").Select(s => (string)s.Attribute("value")));
            Assert.Equal(new[] { "ExampleMod", "Zed" }, saved.Root.Elements("Mod").Select(m => (string)m.Attribute("name")));
        }
    }
}
