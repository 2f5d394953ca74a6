/*
 * Applies the saved global values to the settings of the loaded mods. If the file is missing, an
 * empty one is written first. The file is then read Mod by Tab by Category by Setting, with each
 * level matched by its name attribute. A mod, tab or category that is not found now skips its
 * whole subtree with a warning. Each matched setting gets its value through LoadSavedValue. This
 * method only reads the file, so entries of mods that are gone stay in it.
 */
using System.Xml.Linq;
using Gears.Util;
using GearsAPI.Settings.Global;

namespace Gears.SettingsManager.Settings.XmlLoading
{
    /// <summary>
    /// Reads the saved-values file and applies each value to the matching global setting. Its
    /// layout is the one SaveCurrentSettingValueToXml writes: Mod, Tab, Category, then Setting
    /// with name and value.
    /// </summary>
    public static class SavedModSettingsFromXml
    {
        private const string TAG = "SavedModSettingsFromXml";

        /// <summary>
        /// Without a saved file, an empty one with a ModSettings root is written first; a file that
        /// exists is read as it is.
        /// </summary>
        public static XmlFile LoadSavedModSettingsFromFile()
        {
            var directoryPath = GearsIO.GetSavedModSettingsDirectoryPath();
            var fileName = GearsIO.GetSavedModSettingsPath();
            if (!SdFile.Exists(fileName))
            {
                Logging.Inform(TAG, "No saved mod settings found, creating " + fileName);
                if (!SdDirectory.Exists(directoryPath))
                {
                    SdDirectory.CreateDirectory(directoryPath);
                }
                // An empty ModSettings root lets the read below run normally and find no Mod
                // elements.
                new XElement("ModSettings").Save(fileName);
            }

            // XmlFile takes the folder and the bare file name separately, which is why GetFileName
            // strips the full path.
            var xmlFile = new XmlFile(directoryPath, System.IO.Path.GetFileName(fileName), false, false);
            foreach (var elMod in xmlFile.XmlDoc.Element("ModSettings").Elements("Mod"))
            {
                var modName = elMod.GetAttribute("name");
                // Matching is by mod name only, so a renamed mod loses its saved values.
                var mod = GearsSettingsManagerImpl.GetGearsMod(modName);
                if (mod == null)
                {
                    Logging.Warning(TAG, "Mod " + modName + " not found installed, its saved settings are ignored");
                    continue;
                }

                foreach (var elTab in elMod.Elements("Tab"))
                {
                    // The name is read from the element each time; the same lookup pattern repeats
                    // for categories below.
                    var tab = mod.GlobalSettings.GetTab(elTab.GetAttribute("name"));
                    if (tab == null)
                    {
                        Logging.Warning(TAG, "Mod " + modName + " : Tab " + elTab.GetAttribute("name") + " not found");
                        continue;
                    }

                    foreach (var elCategory in elTab.Elements("Category"))
                    {
                        var category = tab.GetCategory(elCategory.GetAttribute("name"));
                        if (category == null)
                        {
                            Logging.Warning(TAG, "Mod " + modName + " : Category " + elCategory.GetAttribute("name") + " not found");
                            continue;
                        }

                        foreach (var elSetting in elCategory.Elements("Setting"))
                        {
                            // GetSetting may find nothing; LoadSavedValue then reaches its warning
                            // branch, because a type test on null is false.
                            LoadSavedValue(modName, category.GetSetting(elSetting.GetAttribute("name")), elSetting);
                        }
                    }
                }
            }

            // By this point the values are already applied; the caller keeps the parsed document.
            return xmlFile;
        }

        private static void LoadSavedValue(string modName, IGlobalModSetting setting, XElement elSetting)
        {
            if (setting is IGlobalValueSetting valueSetting)
            {
                // The attribute text is stored as it is, with no check against allowed or switch
                // values here.
                valueSetting.CurrentValue = elSetting.GetAttribute("value");
            }
            else if (setting is IColorSelectorGlobalSetting colorSetting)
            {
                // Colours are saved as the byte text ToSDString writes, for example "255,0,0,255"
                // for opaque red, and are read back by ParseColor32.
                colorSetting.CurrentColor = StringParsers.ParseColor32(elSetting.GetAttribute("value"));
            }
            else
            {
                // Reached both when no setting has this name and when the setting has no storable
                // value, such as a control binding.
                Logging.Warning(TAG, "Mod " + modName + " : Setting " + elSetting.GetAttribute("name") + " not found, unable to load its saved value");
            }
        }
    }
}
