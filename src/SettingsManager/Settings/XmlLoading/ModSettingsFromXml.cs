/*
 * Reads a mod's ModSettings.xml and feeds its definitions into the mod's global and world
 * settings. The whole file is parsed first. A missing file, a parse error, a root with no children
 * or a root not named ModSettings ends the load with a log entry and nothing applied. Each Tab
 * under Global and each Category under World is parsed by XmlSettingsParserV1 and added to the
 * mod's settings. When an add is refused, MergeTab or MergeCategory folds the parsed content into
 * the existing entry of the same name, down to individual settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;

namespace Gears.SettingsManager.Settings.XmlLoading
{
    public static class ModSettingsFromXml
    {
        private const string TAG = "ModSettingsFromXml";

        public static void LoadSettingsFromMod(GearsMod mod)
        {
            var filename = mod.Mod.Path + "/ModSettings.xml";
            var modString = " Mod " + mod.Mod.Name + " ";
            if (!SdFile.Exists(filename))
            {
                Logging.Out(TAG, modString + "Folder " + Path.GetFileName(mod.Mod.Path) + " does not contain a ModSettings.xml, ignoring");
                return;
            }

            var content = SdFile.ReadAllText(filename);
            XElement root;
            try
            {
                // A null read becomes an empty string, which XElement.Load rejects with an
                // XmlException, so it lands in the same catch as malformed XML.
                using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(content ?? "")))
                {
                    root = XElement.Load(stream);
                }
            }
            catch (XmlException e)
            {
                Logging.Error(TAG, modString + "ModSettings Failed parsing " + Path.GetFileName(mod.Mod.Path) + ":");
                Log.Exception(e);
                return;
            }

            // A root with no child elements, such as an empty ModSettings element, is reported
            // before the root name is checked.
            if (root == null || root.Elements().Count() == 0)
            {
                Logging.Error(TAG, modString + "No elements found in " + Path.GetFileName(mod.Mod.Path) + "ModSettings.xml");
                return;
            }

            if (root.Name.LocalName != "ModSettings")
            {
                Logging.Error(TAG, modString + "Root element is not ModSettings in ModSettings.xml");
                return;
            }

            root.GetAttribute("version");

            IXmlSettingsParser xmlParser = new XmlSettingsParserV1();

            var elGlobals = root.Element("Global");

            if (elGlobals != null)
            {
                // When the mod's global settings are of another class, a new GlobalModSettings
                // built from the mod is filled instead.
                if (!(mod.GlobalSettings is GlobalModSettings globalSettings))
                {
                    Logging.Warning(TAG, "IModGlobalSettings in " + mod.Mod.Name + " is not an instance of GlobalModSettings");
                    globalSettings = new GlobalModSettings(mod);
                }

                var elTabs = elGlobals.Elements("Tab");
                foreach (var elTab in elTabs)
                {
                    // Tabs that the parser returns as null are skipped without a log entry.
                    var gTab = xmlParser.ParseGlobalTab(elTab);
                    if (gTab != null)
                    {
                        if (!globalSettings.AddTab(gTab))
                        {
                            MergeTab(globalSettings, gTab);
                        }
                    }
                }
            }


            var elWorldSettings = root.Element("World");
            if (elWorldSettings != null)
            {
                if (!(mod.WorldSettings is WorldModSettings worldSettings))
                {
                    Logging.Warning(TAG, "IModWorldSettings in " + mod.Mod.Name + " is not an instance of WorldModSettings");
                    worldSettings = new WorldModSettings(mod);
                }

                var elCats = elWorldSettings.Elements("Category");
                foreach (var elCat in elCats)
                {
                    var wCat = xmlParser.ParseWorldCategory(elCat);
                    if (wCat != null)
                    {
                        if (!worldSettings.AddCategory(wCat))
                        {
                            MergeCategory(worldSettings, wCat);
                        }
                    }
                }
            }
        }

        private static void MergeTab(GlobalModSettings modSettings, GearsAPI.Settings.Global.IGlobalModSettingsTab tab)
        {
            var existingTab = modSettings.GetTab(tab.Name);
            Logging.Out(TAG, "Existing Tab = " + existingTab);
            foreach (var cat in tab.GetAllCategories())
            {
                // A parsed category that the existing tab accepts is moved over whole; with
                // GlobalModSettingsTab this also points its Tab at the existing tab. Otherwise its
                // settings are offered one by one to the category already stored under that name.
                if (!existingTab.AddCategory(cat))
                {
                    var existingCat = existingTab.GetCategory(cat.Name);
                    Logging.Out(TAG, "Existing Cat= " + existingCat);
                    foreach (var setting in cat.GetAllSettings())
                    {
                        // Entries that are themselves categories are passed over rather than
                        // copied as settings.
                        if (setting is GearsAPI.Settings.Global.IGlobalModSettingsCategory)
                        {
                            continue;
                        }

                        // A setting the category refuses is merged into the one it already holds,
                        // but only when that category is a GlobalModSettingsCategory; otherwise
                        // the parsed setting is dropped.
                        if (!existingCat.AddSetting(setting))
                        {
                            if (existingCat is GlobalModSettingsCategory settingsCategory)
                            {
                                settingsCategory.MergeSetting(setting);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same per-setting merge as MergeTab, one level shallower, since world settings
        /// have categories but no tabs.
        /// </summary>
        private static void MergeCategory(WorldModSettings modSettings, GearsAPI.Settings.World.IWorldModSettingsCategory cat)
        {
            var existingCat = modSettings.GetCategory(cat.Name);
            Logging.Out(TAG, "Existing Cat= " + existingCat);
            foreach (var setting in cat.GetAllSettings())
            {
                if (setting is GearsAPI.Settings.World.IWorldModSettingsCategory)
                {
                    continue;
                }

                if (!existingCat.AddSetting(setting))
                {
                    if (existingCat is WorldModSettingsCategory settingsCategory)
                    {
                        settingsCategory.MergeSetting(setting);
                    }
                }
            }
        }
    }
}
