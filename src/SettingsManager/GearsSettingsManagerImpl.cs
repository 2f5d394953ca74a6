/*
 * Keeps a static, name-keyed list of GearsMod objects built from the loaded mods, and drives their
 * startup. InitSettingsManager registers the singleton, fills the list, runs each mod's API code,
 * then loads settings. Loading reads each mod's XML definitions, then rewrites every mod's element
 * in the saved-settings document with current values, writes it to disk and notifies each mod. The
 * saved document stays in a static field for later saves and lookups, so LoadSettings must run
 * before GetSavedSettingsModsRootXml or SaveCurrentSettingValues. The world-settings and count
 * helpers only read the list.
 */
using GearsAPI;
using GearsAPI.Settings;
using Gears.SettingsManager.Settings;
using Gears.SettingsManager.Settings.XmlLoading;
using Gears.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Gears.SettingsManager
{
    public class GearsSettingsManagerImpl : GearsSettingsManager
    {
        private const string CompatFolderPath = "/CompatPatches";

        /// <summary>
        /// Shared by every static member here; the order of its list is the order in which
        /// initialization, loading and saving visit mods.
        /// </summary>
        private static DictionaryList<string, GearsMod> modList = new DictionaryList<string, GearsMod>();

        /// <summary>
        /// Assigned only in LoadingSavedSettingsFile, so it is null until LoadSettings has run.
        /// </summary>
        private static XmlFile savedSettingsFile;

        /// <summary>
        /// These flags make InitModCode and LoadSettings do their work only once, however often
        /// they are called; LoadModList has no such guard.
        /// </summary>
        private static bool initModCodeCalled = false;
        private static bool loadSettingsCalled = false;

        public static List<GearsMod> GetMods()
        {
            return modList.list;
        }

        /// <summary>
        /// Returns null for an unknown name rather than throwing.
        /// </summary>
        public static GearsMod GetGearsMod(string modName)
        {
            if (modList.dict.TryGetValue(modName, out GearsMod modSettings))
            {
                return modSettings;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Constructing the object registers it as GearsSettingsManager.instance, which
        /// InitSettingsManager checks so that only one instance is created through that path.
        /// </summary>
        public GearsSettingsManagerImpl()
        {
            GearsSettingsManager.instance = this;
        }

        /// <summary>
        /// Builds a new list on each call, so callers that change it do not touch the internal mod
        /// list.
        /// </summary>
        protected internal override List<IGearsMod> GetModsInternal()
        {
            return GetMods().Cast<IGearsMod>().ToList();
        }

        protected internal override IGearsMod GetGearsModInternal(string modName)
        {
            return GetGearsMod(modName);
        }

        internal static void InitSettingsManager()
        {
            if (GearsSettingsManager.instance == null)
            {
                new GearsSettingsManagerImpl();
            }

            // The order matters: the list must be filled before any mod code is found or
            // initialized, and every ModInit runs before the mods' settings XML is loaded.
            LoadModList(ModManager.GetLoadedMods());
            InitModCode();
            LoadSettings();
        }

        internal static void LoadModList( List<Mod> mods)
        {
            foreach (Mod mod in mods)
            {
                modList.Add(mod.Name, GearsMod.LoadFromMod(mod));
            }
        }

        /// <summary>
        /// Uses two passes, so every mod's API code is loaded before any mod's ModInit is called.
        /// </summary>
        internal static void InitModCode()
        {
            if (initModCodeCalled)
            {
                return;
            }
            initModCodeCalled = true;

            Logging.Inform($"Finding Mods' IGearsModApi");
            foreach (var settings in modList.list)
            {
                settings.LoadIGearsModApiCode();
            }
            Logging.Inform($"Loading done");

            Logging.Inform($"Initializing Mods IGearAPI");
            foreach (var modSettings in modList.list)
            {
                modSettings.ModInit();
            }
            Logging.Inform($"Initializing done");
        }

        internal static void LoadSettings()
        {
            if (loadSettingsCalled)
            {
                return;
            }
            loadSettingsCalled = true;

            Logging.Out("ModList count = " + modList.list.Count);
            Logging.Inform($"Loading Mod Settings");
            foreach (var modSettings in modList.list)
            {
                Logging.Out("Trying to load settings in " + modSettings.Mod.Name);
                ModSettingsFromXml.LoadSettingsFromMod(modSettings);
            }

            // Runs after every mod's definitions are loaded, so the saved file is rebuilt from
            // settings that already exist, and before OnGlobalSettingsLoaded fires.
            LoadingSavedSettingsFile();

            // Apply global settings from saved setting
            foreach (var modSettings in modList.list)
            {
                modSettings.OnGlobalSettingsLoaded();
            }
            Logging.Inform($"Loading done");
        }

        private static void LoadingSavedSettingsFile()
        {
            Logging.Out($"Loading Saved Settings File");
            savedSettingsFile = SavedModSettingsFromXml.LoadSavedModSettingsFromFile();
            var root = savedSettingsFile.XmlDoc.Element("ModSettings");

            // Walks the mods in reverse and adds each one with AddFirst, so the saved elements end
            // up at the front in load order: mods A, B, C are handled as C, B, A and end as A, B,
            // C.
            var reversedModList = new List<GearsMod>(modList.list);
            reversedModList.Reverse();
            foreach (var modSettings in reversedModList)
            {
                var modRoot = GetSavedSettingsModsRootXml(modSettings);
                // Detaches the element, which the lookup above appended if it was missing. Mods
                // without global settings are therefore dropped from the saved file, and re-adding
                // at the front does not duplicate anyone. Elements for names not in the list stay
                // after them.
                modRoot.Remove();
                if (modSettings.HasGlobalSettings())
                {
                    root.AddFirst(modRoot);
                    modSettings.SaveCurrentSettings(modRoot);
                }
            }
            root.Save(GearsIO.GetSavedModSettingsPath());
        }

        /// <summary>
        /// Matches the first Mod element whose name attribute equals the mod's name. If none
        /// exists, it appends a new one, so the result is always attached to the document.
        /// </summary>
        internal static XElement GetSavedSettingsModsRootXml(GearsMod mod)
        {
            var root = savedSettingsFile.XmlDoc.Element("ModSettings");
            var modRoot = root.Elements("Mod").Where(x => ((string)x.Attribute("name") == mod.Mod.Name)).FirstOrDefault();
            if (modRoot == null)
            {
                modRoot = new XElement("Mod", new XAttribute("name", mod.Mod.Name));
                root.Add(modRoot);
            }
            return modRoot;
        }

        /// <summary>
        /// Writes the in-memory document as it stands, creating the directory first if needed. The
        /// result only reports whether a file exists at the path after the write.
        /// </summary>
        internal static bool SaveCurrentSettingValues()
        {
            var root = savedSettingsFile.XmlDoc.Element("ModSettings");

            var directoryPath = GearsIO.GetSavedModSettingsDirectoryPath();
            if (!SdDirectory.Exists(directoryPath))
            {
                SdDirectory.CreateDirectory(directoryPath);
            }

            var fileName = GearsIO.GetSavedModSettingsPath();
            root.Save(fileName);
            return SdFile.Exists(fileName);
        }
        /// <summary>
        /// Builds a fresh root on each call. Only mods whose WorldSettings is a WorldModSettings
        /// and that report world settings write into it, so with none of them an empty
        /// WorldModSettings element is saved.
        /// </summary>
        internal static void SaveWorldSettings(string fileName)
        {
            var root = new XElement("WorldModSettings");

            foreach (var modSettings in modList.list)
            {
                WorldModSettings worldSettings = modSettings.WorldSettings as WorldModSettings;
                if (worldSettings != null && modSettings.HasWorldSettings())
                {
                    worldSettings.SaveWorldSettings(root);
                }
            }

            root.Save(fileName);
        }

        /// <summary>
        /// Takes the largest per-tab setting count across all mods: mods whose biggest tabs hold 3
        /// and 5 settings give 5. With no mods the result is 0.
        /// </summary>
        internal static int GetMaxGlobalSettingsCount()
        {
            int max = 0;
            foreach (var modSettings in modList.list)
            {
                if (modSettings.GlobalSettings is GlobalModSettings globalSettings)
                {
                    int count = globalSettings.GetMaxCountOfSettings();
                    max = Math.Max(max, count);
                }
            }
            return max;
        }

        internal static int GetMaxWorldSettingsCount()
        {
            int max = 0;
            foreach (var modSettings in modList.list)
            {
                if (modSettings.HasWorldSettings() && modSettings.WorldSettings is WorldModSettings worldSettings)
                {
                    int count = worldSettings.GetMaxCountOfSettings();
                    max = Math.Max(max, count);
                }
            }
            return max;
        }

        internal static List<GearsMod> GetModsWithWorldSettings()
        {
            return modList.list.Where(n => n.HasWorldSettings()).ToList();
        }

        /// <summary>
        /// Gives the same number as GetModsWithWorldSettings().Count without building a list.
        /// </summary>
        internal static int GetModsWithWorldSettingsCount()
        {
            int count = 0;
            foreach (var modSettings in modList.list)
            {
                if (modSettings.HasWorldSettings())
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// True once LoadModList has added at least one mod.
        /// </summary>
        internal static bool AreModsLoaded()
        {
            return modList.Count > 0;
        }
    }
}
