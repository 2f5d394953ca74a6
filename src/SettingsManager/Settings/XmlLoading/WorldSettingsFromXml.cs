/*
 * Applies a world's saved current values to the world settings of installed mods. All three
 * loaders, taking an XmlFile's document, a file path or raw text, end in
 * LoadWorldSettingsFromXElement. That method walks the Mod elements and their Setting elements and
 * assigns each value to the world setting with the matching name. Unknown mods, mods without world
 * settings and unknown settings are logged and skipped, so one bad entry does not stop the rest.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using GearsAPI.Settings.World;

namespace Gears.SettingsManager.Settings.XmlLoading
{
    public static class WorldSettingsFromXml
    {
        private const string TAG = "WorldSettingsFromXml";

        public static void LoadWorldSettingsFromXmlFile(XmlFile file)
        {
            // Element returns null when the document's root is not named WorldModSettings, and the
            // shared loader then reports that no elements were found.
            XElement root = file.XmlDoc.Element("WorldModSettings");

            LoadWorldSettingsFromXElement(root);
        }

        public static void LoadWorldSettingsFromFile(string filename)
        {
            if (!SdFile.Exists(filename))
            {
                Logging.Warning(TAG, filename + " does not exist, ignoring");
                return;
            }

            LoadWorldSettingsFromString(SdFile.ReadAllText(filename));
        }

        private static void LoadWorldSettingsFromString(string content)
        {
            XElement xElement;
            try
            {
                // Empty, null or malformed text ends here with an error and nothing applied.
                using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(content ?? "")))
                {
                    xElement = XElement.Load(stream);
                }
            }
            catch (XmlException e)
            {
                Logging.Error(TAG, "Failed parsing WorldModSettings.xml :");
                Log.Exception(e);
                return;
            }

            LoadWorldSettingsFromXElement(xElement);
        }

        private static void LoadWorldSettingsFromXElement(XElement worldSettingsXml)
        {
            // A missing or childless root only informs, unlike the wrong-root case. Because it is
            // checked first, a childless root of any name gives this message.
            if (worldSettingsXml == null || worldSettingsXml.Elements().Count() == 0)
            {
                Logging.Inform(TAG, "No elements found in WorldModSettings.xml");
                return;
            }

            if (worldSettingsXml.Name.LocalName != "WorldModSettings")
            {
                Logging.Error(TAG, "Root element is not WorldModSettings");
                return;
            }

            //loop all Mod elements in the world settings
            foreach (var elMod in worldSettingsXml.Elements("Mod"))
            {
                // Each Mod element must carry a name attribute; without one, Attribute returns
                // null and reading Value throws.
                var modName = elMod.Attribute("name").Value;
                var mod = GearsSettingsManagerImpl.GetGearsMod(modName);
                if (mod == null)
                {
                    Logging.Warning(TAG, "Mod " + modName + " not found installed, unable to load the world's current settings for the mod");
                    continue;
                }
                if (!mod.HasWorldSettings())
                {
                    Logging.Warning(TAG, "Mod " + modName + " doesn't have any WorldSettings, unable to load the world's current settings");
                    continue;
                }
                if (!(mod.WorldSettings is WorldModSettings worldSettings))
                {
                    Logging.Warning(TAG, "IModWorldSettings in " + mod.Mod.Name + " is not an instance of WorldModSettings");
                    worldSettings = new WorldModSettings(mod);
                }

                //loop all the Setting elements of the mod

                foreach (var elSetting in elMod.Elements("Setting"))
                {
                    var settingName = elSetting.Attribute("name").Value;
                    var worldSetting = worldSettings.GetWorldSetting(settingName);
                    if (worldSetting == null)
                    {
                        Logging.Warning(TAG, "Mod " + modName + " : Setting " + settingName + " not found, unable to load the current world setting's current value");
                        continue;
                    }
                    // The text is assigned through the CurrentValue property. Each Setting element
                    // needs a value attribute just as it needs a name.
                    worldSetting.CurrentValue = elSetting.Attribute("value").Value;
                }
            }
        }
    }
}
