/*
 * Checks that setting definitions written as XML become the typed global and world settings that
 * the API hands out. Each test builds its own mod through Load, which places the XML in a fresh
 * GameRun, loads the mod and then reads its settings, so no test sees another's definitions. The
 * first test reads the repository's example file and checks the setting order, allowed values,
 * defaults and formatter. The second checks where an integer range stops and that float values are
 * parsed and written with a dot while the current culture uses a comma.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Gears.SettingsManager;
using Gears.SettingsManager.Settings;
using Gears.SettingsManager.Settings.XmlLoading;
using GearsAPI.Settings.Global;
using GearsAPI.Settings.World;

namespace Gears.Tests
{
    /// <summary>
    /// J2: setting definitions read from a mod's ModSettings.xml.
    /// </summary>
    public class SettingsFromXmlTests
    {
        /// <summary>
        /// Returns a mod whose settings come only from the given XML text; AddMod returns the
        /// folder it placed the mod in, and that folder becomes the Path the settings are read
        /// from.
        /// </summary>
        private static GearsMod Load(string modSettings)
        {
            var run = new GameRun(false);
            string dir = run.AddMod("XmlMod", modSettings);
            var mod = GearsMod.LoadFromMod(new Mod { Name = "XmlMod", DisplayName = "XmlMod", Path = dir });
            // Settings are read in a step of their own after the mod object exists, so each test
            // sees exactly what LoadSettingsFromMod builds from the file.
            ModSettingsFromXml.LoadSettingsFromMod(mod);
            return mod;
        }

        [Fact]
        public void TheExampleFileGivesItsTreeAndAllowedValues()
        {
            var mod = Load(File.ReadAllText(Path.Combine(GameRun.RepoRoot, "example", "ModSettings.xml")));

            var category = mod.GlobalSettings.GetTab("General").GetCategory("Main");
            Assert.Equal(new[] { "Main", "Difficulty", "Count", "Volume", "Enabled", "Tint", "Action" }, category.GetAllSettings().Select(s => s.Name));
            var difficulty = category.GetSetting<ISelectorGlobalSetting>("Difficulty");
            Assert.Equal(new[] { "Easy", "Normal", "Hard" }, difficulty.GetAllowedValues());
            Assert.True(difficulty.Wrap);
            Assert.Equal("Normal", difficulty.CurrentValue);
            Assert.Equal(11, category.GetSetting<ISliderGlobalSetting>("Count").GetAllowedValues().Length);
            var volume = category.GetSetting<ISliderGlobalSetting>("Volume");
            Assert.Equal("P0", volume.FormatterString);
            // Index 1 is the second step of the range; the expected text is 0.1 formatted with P0
            // in the running culture, so the check follows that culture rather than a fixed
            // string.
            Assert.Equal(0.1f.ToString("P0"), volume.GetAllowedValues()[1]);
            Assert.Equal(("Off", "On"), (category.GetSetting<ISwitchGlobalSetting>("Enabled").LeftValue, category.GetSetting<ISwitchGlobalSetting>("Enabled").RightValue));
            // ToSDString gives the colour as four comma-separated channel values.
            Assert.Equal("255,128,0,255", category.GetSetting<IColorSelectorGlobalSetting>("Tint").CurrentColor.ToSDString());
            Assert.NotNull(category.GetSetting<IControlBindingSetting>("Action"));

            var rules = mod.WorldSettings.GetCategory("Rules");
            Assert.Equal(new[] { "Low", "Normal", "High" }, rules.GetSetting<ISelectorWorldSetting>("Loot").GetAllowedValues());
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, rules.GetSetting<ISliderWorldSetting>("Speed").GetAllowedValues());
            Assert.Equal("Off", rules.GetSetting<ISwitchWorldSetting>("PvP").CurrentValue);
        }

        [Fact]
        public void AnIntRangeEndsAtItsLastWholeStepAndAFloatRangeIsReadAndWrittenWithADotInACommaCulture()
        {
            // The culture is swapped for one that writes decimals with a comma and is restored in
            // finally, because the culture belongs to the whole test process and later tests must
            // not inherit it.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var mod = Load("<ModSettings><Global><Tab name=\"T\"><Category name=\"C\"><Selector name=\"I\"><Property type=\"incrementalValuesInt\" increment=\"4\" minValue=\"0\" maxValue=\"11\"/></Selector>" +
                    "<Selector name=\"F\"><Property type=\"incrementalValuesFloat\" increment=\"0.25\" minValue=\"0\" maxValue=\"1\"/><Property type=\"formatter\" formatString=\"0.00\"/></Selector></Category></Tab></Global></ModSettings>");
                var category = mod.GlobalSettings.GetTab("T").GetCategory("C");
                // Saving into a detached Global element lets the test look at the written
                // attributes directly.
                var written = new XElement("Global");
                ((GlobalModSettings)mod.GlobalSettings).SaveSettingsXml(written);

                Assert.Equal(new[] { "0", "4", "8" }, category.GetSetting<ISelectorGlobalSetting>("I").GetAllowedValues());
                // German would format 0.25 as 0,25, so these dotted values show that neither
                // parsing nor formatting followed the comma culture.
                Assert.Equal(new[] { "0.00", "0.25", "0.50", "0.75", "1.00" }, category.GetSetting<ISelectorGlobalSetting>("F").GetAllowedValues());
                // The written increment must stay 0.25 and not 0,25, so the saved definition reads
                // back the same under any culture.
                Assert.Equal("0.25", (string)written.Descendants("Property").First(p => (string)p.Attribute("type") == "incrementalValuesFloat").Attribute("increment"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
