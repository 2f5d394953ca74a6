/*
 * Tests the Mods window end to end. Each test starts the game with a script of typed commands,
 * cuts the output into the text each show printed, and checks single lines for labels, values,
 * tooltips and disabled markers. Some tests read SavedModSettings.xml from the user folder to see
 * what Apply wrote. A later Start on the same GameRun shows what the next launch loads.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Gears.Tests
{
    /// <summary>
    /// J9, J10 and J12: the Mods window, its global settings editor and the colour picker, as the
    /// stand-in renderer shows them.
    /// </summary>
    public class ModsWindowTests
    {
        /// <summary>
        /// Every test reaches the window the same way: open the main menu, then press its Mods
        /// button.
        /// </summary>
        private static readonly string[] OpenMods = { "open mainMenu", "press btnMods" };

        /// <summary>
        /// What each `show` printed, in order.
        /// </summary>
        private static string[] Shows(string output) => output.Split("> show").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();

        /// <summary>
        /// Takes one piece from Shows, which splits the output at each '&gt; show' prompt and cuts
        /// each piece at the next prompt. Returns the first line holding the id, and First throws,
        /// failing the test, when none does.
        /// </summary>
        private static string Line(string show, string id) => show.Split('\n').First(l => l.Contains(id));

        /// <summary>
        /// Loads the saved file fresh on each call and expects exactly one Setting with that name;
        /// Single throws on none or on several.
        /// </summary>
        private static string Saved(GameRun run, string name) => (string)XDocument.Load(Path.Combine(run.UserDir, "Gears", "SavedModSettings.xml")).Descendants("Setting").Single(s => (string)s.Attribute("name") == name).Attribute("value");

        [Fact]
        public void J9_TheMainMenuModsButtonOpensTheWindowAndBackReturns()
        {
            // shows[0] is the Mods window. shows[1] comes after Back, with the main menu group
            // showing and gearsMods gone.
            var shows = Shows(new GameRun().Start(OpenMods.Concat(new[] { "show", "press btnBack", "show" }).ToArray()));

            Assert.Contains("label 'Example Mod'", shows[0]);
            Assert.Contains("label 'Gears'", shows[0]);
            Assert.Contains("#modAuthor 'Example Author'", shows[0]);
            Assert.Contains("#modVersion '0.1.0'", shows[0]);
            Assert.Contains("#modDescription 'Shows what a mod gets from Gears.'", shows[0]);
            Assert.Contains("ExampleMod/Banner.png", Line(shows[0], "#ModBanner"));
            Assert.Contains("[window group mainMenu]", shows[1]);
            Assert.DoesNotContain("gearsMods", shows[1]);
        }

        [Fact]
        public void TheListSortsSearchesAndTheInGameMenuGetsItsWindowBack()
        {
            var run = new GameRun();
            // Opened from the in-game menu. ModWebsite asks for confirmation and btnOk answers it,
            // then ModFolder opens the folder. Three sort presses step through three orders, and
            // typing GEA filters the list.
            string output = run.Start("open inGameMenu", "press btnMods", "press ModWebsite", "show", "press btnOk", "press ModFolder", "press btnSortList", "show",
                "press btnSortList", "show", "press btnSortList", "show", "type searchInput GEA", "show", "press btnBack", "show");
            var shows = Shows(output);

            Assert.Contains("'Open https://example.org/examplemod in your browser?'", shows[0]);
            Assert.Contains("Explorer opened at " + run.ModDir("ExampleMod"), output);
            // Each press of the sort button moves to the next order, and its tooltip names that
            // order.
            Assert.Contains("tooltip='Sorted alphabetically'", shows[1]);
            Assert.Contains("tooltip='Sorted by load order'", shows[2]);
            Assert.Contains("tooltip='Sorted by mods with settings first'", shows[3]);
            // GEA keeps Gears, which holds it only in other letter case, and drops Example Mod, so
            // the search ignores case.
            Assert.DoesNotContain("'Example Mod'", shows[4]);
            Assert.Contains("#modName 'Gears'", shows[4]);
            // With Gears the only entry left, its website button is expected to be disabled.
            Assert.Contains("(disabled)", Line(shows[4], "#ModWebsite"));
            // Back from a window opened in game returns to the inGameMenu group.
            Assert.Contains("[window group inGameMenu]", shows[5]);
            Assert.DoesNotContain("gearsMods", shows[5]);
        }

        [Fact]
        public void J10_EditsReachTheSettingsAndTheSavedFileOnlyOnApply()
        {
            var run = new GameRun();
            // First start: the edit enables Apply, but the file still holds Normal because nothing
            // was applied before quit.
            var shows = Shows(run.Start(OpenMods.Concat(new[] { "show", "set comboBoxList Hard", "show" }).ToArray()));
            Assert.Contains("(disabled)", Line(shows[0], "#btnApply"));
            Assert.DoesNotContain("(disabled)", Line(shows[1], "#btnApply"));
            Assert.Equal("Normal", Saved(run, "Difficulty"));

            // Second start on the same folders: Apply runs the mod's change message, disables
            // Apply again and writes Hard.
            string output = run.Start(OpenMods.Concat(new[] { "set comboBoxList Hard", "press btnApply", "show" }).ToArray());

            Assert.Contains("[ExampleMod] Difficulty changed to Hard", output);
            Assert.Contains("(disabled)", Line(Shows(output)[0], "#btnApply"));
            Assert.Equal("Hard", Saved(run, "Difficulty"));
            // A third start with no commands shows the mod reading Hard when its settings load.
            Assert.Contains("OnGlobalSettingsLoaded Main.Difficulty = Hard", run.Start());
        }

        [Fact]
        public void AFloatIsShownAndSavedWithADotInACommaCulture()
        {
            // A comma-decimal locale: the input 0,8 is accepted, and the file stores it as 0.8
            // with a dot.
            var run = new GameRun { Language = "de_DE.UTF-8" };
            var shows = Shows(run.Start(OpenMods.Concat(new[] { "show", "set comboBoxFloat 0,8", "press btnApply" }).ToArray()));

            // Before the edit, the float row shows its value as a percentage, '50 %'.
            Assert.Contains("value='50 %'", Line(shows[0], "#comboBoxFloat"));
            Assert.Equal("0.8", Saved(run, "Volume"));
        }

        [Fact]
        public void AnUndoneEditIsNoLongerPendingAndDefaultsResetTheRows()
        {
            // Setting 7 and then back to 5 undoes the edit. Hard followed by Defaults also ends
            // with nothing pending.
            var shows = Shows(new GameRun().Start(OpenMods.Concat(new[] { "set comboBoxInt 7", "set comboBoxInt 5", "show",
                "set comboBoxList Hard", "press btnDefaults", "show", "pick colorPicker 1,2,3", "press btnApply", "press btnDefaults", "show" }).ToArray()));

            Assert.Contains("(disabled)", Line(shows[0], "#btnApply"));
            Assert.Contains("value='Normal'", Line(shows[1], "#comboBoxList"));
            Assert.Contains("(disabled)", Line(shows[1], "#btnApply"));
            // After pick 1,2,3 and Apply, Defaults puts back 255,128,0. That differs from the
            // applied value, so Apply is enabled again.
            Assert.Contains("color=255,128,0", Line(shows[2], "#colorPicker"));
            Assert.DoesNotContain("(disabled)", Line(shows[2], "#btnApply"));
        }

        [Fact]
        public void BindingsAndColoursAreEditedAndAppliedRowByRow()
        {
            var run = new GameRun();
            // Pressing the binding row starts a rebind of ExampleAction, key G sets it and Unbind
            // clears it. Then the colour row's text fields are typed into, a colour is picked and
            // applied, and the hex field is hovered.
            var shows = Shows(run.Start(OpenMods.Concat(new[] { "press bindingBackground", "show", "key G", "show", "press bindingUnbind", "show",
                "type txtColorG 300", "show", "type txtHex 0a0B0cZZ", "show", "pick colorPicker 1,2,3", "press btnApply", "hover txtHex", "show" }).ToArray()));

            Assert.Contains("#lblAction 'ExampleAction'", shows[0]);
            Assert.Contains("'G'", Line(shows[1], "#bindingValue"));
            Assert.Contains("'None'", Line(shows[2], "#bindingValue"));
            // Typing 300 into the green field is held at 255, so the colour reads 255,255,0 and
            // the field shows 255.
            Assert.Contains("color=255,255,0", Line(shows[3], "#colorPicker"));
            Assert.Contains("text='255'", Line(shows[3], "#txtColorG"));
            // The hex text with trailing letters that are not hex digits still sets the colour to
            // 10,11,12.
            Assert.Contains("color=10,11,12", Line(shows[4], "#colorPicker"));
            Assert.Contains("#settingName 'Tint'", shows[5]);
            // The hex field shows six digits without alpha, while the file stores the alpha as a
            // fourth value.
            Assert.Contains("text='010203'", Line(shows[5], "#txtHex"));
            Assert.Equal("1,2,3,255", Saved(run, "Tint"));
        }

        [Fact]
        public void TabButtonsPageThroughMoreTabsThanButtons()
        {
            var run = new GameRun();
            // Adds a mod with five tabs, T1 to T5, each holding one switch, S1 to S5.
            run.AddMod("Tabs", "<ModSettings><Global>" + string.Concat(Enumerable.Range(1, 5).Select(i =>
                $"<Tab name=\"T{i}\"><Category name=\"C\"><Switch name=\"S{i}\" defaultValue=\"a\" leftValue=\"a\" rightValue=\"b\"/></Category></Tab>")) + "</Global></ModSettings>");

            var shows = Shows(run.Start(OpenMods.Concat(new[] { "press modEntry#1", "show", "press forwardButton", "press forwardButton", "press forwardButton", "show",
                "press backButton", "press tabButton#2", "show" }).ToArray()));

            // The first page shows T1 through T3 but not T4, and Back is disabled there.
            Assert.Contains("(disabled)", Line(shows[0], "#backButton"));
            Assert.Contains("label 'T1'\n", shows[0]);
            Assert.Contains("label 'T3'\n", shows[0]);
            Assert.DoesNotContain("'T4'", shows[0]);
            Assert.Contains("'S1'", shows[0]);
            // After three forward presses, Forward is disabled. The buttons list T5 but not T2,
            // and S3's tab is the one shown.
            Assert.Contains("(disabled)", Line(shows[1], "#forwardButton"));
            Assert.Contains("label 'T5'\n", shows[1]);
            Assert.DoesNotContain("'T2'", shows[1]);
            Assert.Contains("'S3'", shows[1]);
            // Back, then the tab button at index 2, brings up S4.
            Assert.Contains("'S4'", shows[2]);
        }

        [Fact]
        public void J12_TheColourPickersTextureWrapsWithClamp()
        {
            var shows = Shows(new GameRun().Start(OpenMods.Concat(new[] { "show" }).ToArray()));

            // The picker's texture line is expected to print wrap=Clamp.
            Assert.Contains("wrap=Clamp", Line(shows[0], "#svPicker"));
        }
    }
}
