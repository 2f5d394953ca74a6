/*
 * Checks modsetting() calls in mods' XML patch files: values come from the saved and world
 * settings, a conditional follows a setting, and a bad call is logged and stops its patch. Most
 * tests write values into SavedModSettings.xml after a first start and start again with an xml
 * command that prints the patched items.xml. Item and Property then pick one item's property out
 * of that printout. The last test calls the lookup helper directly on the game started once for
 * the process.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Gears.SettingsManager;
using GearsAPI.Settings;

namespace Gears.Tests
{
    /// <summary>
    /// J7 and J8: modsetting() in the mods' XML patches.
    /// </summary>
    public class XmlPatchingTests
    {
        /// <summary>
        /// Starts once so that the saved file exists, then writes each value onto the Setting of
        /// that name; Single throws if a name is missing or appears twice.
        /// </summary>
        private static GameRun WithSaved(params (string name, string value)[] values)
        {
            var run = new GameRun();
            run.Start();
            string path = Path.Combine(run.UserDir, "Gears", "SavedModSettings.xml");
            var saved = XDocument.Load(path);
            foreach (var (name, value) in values)
                saved.Descendants("Setting").Single(s => (string)s.Attribute("name") == name).SetAttributeValue("value", value);
            saved.Save(path);
            return run;
        }

        private static XElement Item(string xml, string name)
        {
            // Takes the text from <items> through the end of </items>; 8 is the length of
            // "</items>", so the closing tag is kept and the slice parses as one element.
            var items = XElement.Parse(xml.Substring(xml.IndexOf("<items>"), xml.IndexOf("</items>") + 8 - xml.IndexOf("<items>")));
            return items.Elements("item").Single(i => (string)i.Attribute("name") == name);
        }

        /// <summary>
        /// Single throws unless the item has exactly one property of that name.
        /// </summary>
        private static string Property(XElement item, string name) => (string)item.Elements("property").Single(p => (string)p.Attribute("name") == name).Attribute("value");

        [Fact]
        public void J7_ThePatchedFileHoldsTheSettingsCurrentValues()
        {
            var run = WithSaved(("Count", "8"), ("Tint", "1,2,3,255"));
            string world = Directory.CreateDirectory(Path.Combine(run.UserDir, "Saves", "W", "G")).FullName;
            // The world file sets Loot to High, which the patch reads as a world setting.
            File.WriteAllText(Path.Combine(world, "WorldModSettings.xml"), "<WorldModSettings><Mod name=\"ExampleMod\"><Setting name=\"Loot\" value=\"High\" /></Mod></WorldModSettings>");

            var sword = Item(run.Start("start W G", "xml items.xml"), "exampleSword");

            Assert.Equal("8", Property(sword, "Damage"));
            Assert.Equal("1,2,3,255", Property(sword, "Tint"));
            Assert.Equal("High", Property(sword, "Loot"));
        }

        [Fact]
        public void J8_TheConditionalBranchFollowsTheSetting()
        {
            // With the default saved values the stoneAxe branch gives 20, and with Enabled Off it
            // gives 5.
            Assert.Equal("20", Property(Item(new GameRun().Start("xml items.xml"), "stoneAxe"), "Damage"));

            var run = WithSaved(("Enabled", "Off"));

            Assert.Equal("5", Property(Item(run.Start("xml items.xml"), "stoneAxe"), "Damage"));
        }

        [Fact]
        public void ABadCallIsLoggedWithFileAndLineAndStopsThatPatch()
        {
            var run = new GameRun();
            // Each call fails a different way: an unknown mod, a scope that is neither Global nor
            // World, only two arguments, and a setting that does not exist.
            string[] calls = { "'NoMod','Global','General.Main.Count'", "'ExampleMod','Local','General.Main.Count'", "'ExampleMod','Global'", "'ExampleMod','Global','General.Main.Nope'" };
            for (int i = 0; i < calls.Length; i++)
            {
                Directory.CreateDirectory(run.AddMod("Bad" + i) + "/Config");
                File.WriteAllText(run.ModDir("Bad" + i) + "/Config/items.xml", $"<configs>\n<append xpath=\"/items\"><item name=\"bad{i}\" value=\"modsetting({calls[i]})\" /></append>\n</configs>");
            }
            Directory.CreateDirectory(run.AddMod("BadCondition") + "/Config");
            // The condition names only the category Rules and no setting, so its lookup fails
            // inside an if.
            File.WriteAllText(run.ModDir("BadCondition") + "/Config/items.xml", "<configs><conditional><if cond=\"modsetting('ExampleMod','World','Rules')=='x'\"><append xpath=\"/items\"><item name=\"badCondition\"/></append></if></conditional></configs>");

            string output = run.Start("xml items.xml");

            Assert.Matches(@"XML\.items\.xml \(value, line 2 at pos \d+\): modsetting: mod NoMod could not be found", output);
            Assert.Contains("expected to be either 'Global or World'", output);
            Assert.Contains("invalid number of arguments (2, expected 3)", output);
            Assert.Contains("General.Main.Nope of mod ExampleMod could not be found", output);
            Assert.Contains("Patching 'items.xml' from mod 'BadCondition' failed", output);
            // No bad item reaches the output, while the example mod's patch still applies.
            Assert.DoesNotContain("<item name=\"bad", output);
            Assert.Contains("<item name=\"exampleSword\">", output);
        }

        [Fact]
        public void XmlPatchingUtilFindsTheNamedSettingOrThrows()
        {
            _ = StartedGame.Run;
            IGearsMod mod = GearsSettingsManager.GetGearsMod("ExampleMod");

            // Values come back as text, and the colour as four channels.
            Assert.Equal("5", XmlPatchingUtil.GetGlobalSettingValue(mod, new[] { "General", "Main", "Count" }));
            Assert.Equal("255,128,0,255", XmlPatchingUtil.GetGlobalSettingValue(mod, new[] { "General", "Main", "Tint" }));
            Assert.Equal("2", XmlPatchingUtil.GetWorldSetting(mod, new[] { "Rules", "Speed" }).CurrentValue);
            // Too few names, a wrong tab, a wrong category, and Action, which exists but is a
            // control binding, each throw ArgumentException.
            foreach (var names in new[] { new[] { "General", "Main" }, new[] { "Nope", "Main", "Count" }, new[] { "General", "Nope", "Count" }, new[] { "General", "Main", "Action" } })
                Assert.Throws<ArgumentException>(() => XmlPatchingUtil.GetGlobalSettingValue(mod, names));
            // A lone category name, a wrong category and a wrong setting each throw as well.
            foreach (var names in new[] { new[] { "Rules" }, new[] { "Nope", "Speed" }, new[] { "Rules", "Nope" } })
                Assert.Throws<ArgumentException>(() => XmlPatchingUtil.GetWorldSetting(mod, names));
        }
    }
}
