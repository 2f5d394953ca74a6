/*
 * Tests the settings API as a caller sees it. Each test builds a fresh mod through NewMod, then
 * creates, removes, saves or merges settings and checks the tree of tabs, categories and settings
 * that results. The expected name lists show that a category counts itself first among its
 * settings. They also show that settings read from a file are merged into objects already made in
 * code, not put in their place.
 */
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
    /// The rules of the settings API that other mods call: what creating, merging and removing
    /// settings does.
    /// </summary>
    public class ApiRulesTests
    {
        /// <summary>
        /// Leaves the example mod out of the game folder. When modSettings is given, it is written
        /// as ApiMod's ModSettings.xml before GearsMod reads the folder.
        /// </summary>
        private static GearsMod NewMod(string modSettings = null)
        {
            var run = new GameRun(false);
            string dir = run.AddMod("ApiMod", modSettings);
            return GearsMod.LoadFromMod(new Mod { Name = "ApiMod", DisplayName = "ApiMod", Path = dir });
        }

        [Fact]
        public void CreateSettingMakesEachTypeInItsCategoryAndTab()
        {
            var mod = NewMod();
            var tab = mod.GlobalSettings.CreateTab("T");
            var category = tab.CreateCategory("C", "c");

            // Each concrete setting interface asked for comes back as an object of that interface.
            Assert.IsAssignableFrom<ISelectorGlobalSetting>(category.CreateSetting<ISelectorGlobalSetting>("Selector", "s"));
            Assert.IsAssignableFrom<ISliderGlobalSetting>(category.CreateSetting<ISliderGlobalSetting>("Slider", "s"));
            Assert.IsAssignableFrom<ISwitchGlobalSetting>(category.CreateSetting<ISwitchGlobalSetting>("Switch", "s"));
            // A binding setting knows its category and, through it, the tab, and both are the same
            // objects the test created.
            var binding = category.CreateSetting<IControlBindingSetting>("Binding", "s");
            Assert.Same(category, binding.Category);
            Assert.Same(tab, category.Tab);
            Assert.Same(tab, binding.Tab);
            // The category cannot make IGlobalValueSetting, so CreateSetting returns null and adds
            // nothing. The name list below holds no 'Other'.
            Assert.Null(category.CreateSetting<IGlobalValueSetting>("Other", "s"));
            // Names come back in creation order, with the category's own name first.
            Assert.Equal(new[] { "C", "Selector", "Slider", "Switch", "Binding" }, tab.GetAllModSettings().Select(s => s.Name));
            Assert.True(mod.HasGlobalSettings());

            var world = mod.WorldSettings.CreateCategory("W", "w");
            Assert.IsAssignableFrom<ISelectorWorldSetting>(world.CreateSetting<ISelectorWorldSetting>("Selector", "s"));
            Assert.IsAssignableFrom<ISliderWorldSetting>(world.CreateSetting<ISliderWorldSetting>("Slider", "s"));
            // A second GetOrCreateSetting with the same name returns the existing object, not a
            // new one.
            var pvp = world.GetOrCreateSetting<ISwitchWorldSetting>("Switch", "s");
            Assert.Same(pvp, world.GetOrCreateSetting<ISwitchWorldSetting>("Switch", "s"));
            Assert.Same(world, pvp.Category);
            Assert.True(mod.HasWorldSettings());
        }

        [Fact]
        public void RemovingDetachesTheSettingButNotTheCategoryItself()
        {
            var mod = NewMod();
            var category = mod.GlobalSettings.GetOrCreateTab("T").GetOrCreateCategory("C", "c");
            var a = category.CreateSetting<ISwitchGlobalSetting>("A", "a");
            var b = category.CreateSetting<ISwitchGlobalSetting>("B", "b");

            // Removal works both by name and by object, and either way clears the removed
            // setting's Category.
            category.RemoveSetting("A");
            category.RemoveSetting(b);

            Assert.Null(a.Category);
            Assert.Null(b.Category);
            // Passing the category to its own RemoveSetting returns false, and the category stays
            // as the only entry.
            Assert.False(category.RemoveSetting(category));
            Assert.Equal(new[] { "C" }, category.GetAllSettings().Select(s => s.Name));
            // Once its only category is removed from the tab, the mod has no global settings left.
            Assert.True(mod.GlobalSettings.GetTab("T").RemoveCategory("C"));
            Assert.Empty(mod.GlobalSettings.GetAllGlobalSettings());

            var world = mod.WorldSettings.CreateCategory("W", "w");
            var w = world.CreateSetting<ISliderWorldSetting>("S", "s");
            world.RemoveSetting(w);
            Assert.True(mod.WorldSettings.RemoveCategory("W"));
            // Removing the last world category leaves HasWorldSettings false.
            Assert.False(mod.HasWorldSettings());
        }

        [Fact]
        public void ASettingWithNoValueIsSavedWithAnEmptyOne()
        {
            var mod = NewMod();
            mod.GlobalSettings.CreateTab("T").CreateCategory("C", "c").CreateSetting<ISelectorGlobalSetting>("G", "g");
            mod.WorldSettings.CreateCategory("W", "w").CreateSetting<ISelectorWorldSetting>("S", "s");
            var saved = new XElement("Saved");

            // Global and world settings are saved by separate calls into the same element. The
            // world save is called on WorldModSettings after a cast.
            mod.SaveCurrentSettings(saved);
            ((WorldModSettings)mod.WorldSettings).SaveWorldSettings(saved);

            // Neither setting got a value or a default, so two Setting elements are expected, one
            // from each call, each with an empty value attribute.
            Assert.Equal(new[] { "", "" }, saved.Descendants("Setting").Select(s => (string)s.Attribute("value")));
        }

        [Fact]
        public void SettingsMadeInCodeMergeWithTheFile()
        {
            // The file repeats the names C and Shared that the code also creates. It adds FileOnly
            // settings and a FileTab that the code never makes.
            var mod = NewMod("<ModSettings><Global><Tab name=\"T\"><Category name=\"C\">" +
                "<Selector name=\"Shared\" tooltipKey=\"fromFile\" defaultValue=\"b\"><Property type=\"arrayValues\" allowedValues=\"a,b\"/></Selector>" +
                "<Switch name=\"FileOnly\" defaultValue=\"x\"/></Category></Tab><Tab name=\"FileTab\"/></Global>" +
                "<World><Category name=\"W\"><Slider name=\"Shared\" defaultValue=\"3\"/><Switch name=\"FileOnly\" defaultValue=\"y\"/></Category></World></ModSettings>");
            var category = mod.GlobalSettings.CreateTab("T").CreateCategory("C", "c");
            category.CreateSetting<ISwitchGlobalSetting>("CodeOnly", "s");
            var shared = category.CreateSetting<ISelectorGlobalSetting>("Shared", "s");
            var world = mod.WorldSettings.CreateCategory("W", "w");
            var worldShared = world.CreateSetting<ISliderWorldSetting>("Shared", "s");

            // The merge runs after the code has built its objects, so the checks below show the
            // file filling in those same objects.
            ModSettingsFromXml.LoadSettingsFromMod(mod);

            // Code-made settings keep their place ahead of the file-only one, and the shared name
            // appears once.
            Assert.Equal(new[] { "C", "CodeOnly", "Shared", "FileOnly" }, category.GetAllSettings().Select(s => s.Name));
            // The existing selector takes the file's tooltip key, its allowed values a,b and its
            // default b, which becomes its current value.
            Assert.Equal("fromFile", shared.TooltipKey);
            Assert.Equal(new[] { "a", "b" }, shared.GetAllowedValues());
            Assert.Equal("b", shared.CurrentValue);
            Assert.NotNull(mod.GlobalSettings.GetTab("FileTab"));
            Assert.Equal(new[] { "W", "Shared", "FileOnly" }, world.GetAllSettings().Select(s => s.Name));
            // The world slider likewise takes the file's default, so its current value is the
            // string "3".
            Assert.Equal("3", worldShared.CurrentValue);
        }
    
        [Fact]
        public void BannerAndIconComeFromModInfoValuesWhenTheFileIsThere()
        {
            var run = new GameRun();
            // ExampleMod comes from the built game with a Banner.png, and it is expected to have a
            // banner but no icon.
            var example = GearsMod.LoadFromMod(new Mod { Name = "ExampleMod", Path = run.ModDir("ExampleMod") });
            string nested = run.AddMod("Nested");
            // Nested's ModInfo.xml puts Banner after the ModInfo element. Even with the image
            // copied beside it, this mod is expected to have no banner.
            System.IO.File.WriteAllText(nested + "/ModInfo.xml", "<xml><ModInfo><Name value=\"Nested\"/></ModInfo><Banner value=\"Banner.png\"/></xml>");
            System.IO.File.Copy(run.ModDir("ExampleMod") + "/Banner.png", nested + "/Banner.png");

            Assert.True(example.HasBanner());
            Assert.False(example.HasIcon());
            Assert.False(GearsMod.LoadFromMod(new Mod { Name = "Nested", Path = nested }).HasBanner());
            // A BannerPath naming a file that does not exist turns HasBanner false, so the check
            // depends on the file being there.
            example.BannerPath = "Missing.png";
            Assert.False(example.HasBanner());
        }
    }
}
