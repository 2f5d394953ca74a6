/*
 * Wraps one loaded game mod with its global and world settings objects, optional banner and icon
 * paths read from ModInfo.xml, and any IGearsModApi implementations found in its assemblies.
 * LoadFromMod builds the wrapper, and LoadIGearsModApiCode fills the API list by reflection.
 * ModInit, OnGlobalSettingsLoaded and OnWorldSettingsLoaded then forward lifecycle callbacks to
 * each instance in list order. SaveSettings writes the settings definitions to ModSettings.xml in
 * the mod folder and writes the current global values into the shared saved-settings XML.
 */
using System;
using GearsAPI.Settings;
using UnityEngine;
using Gears.SettingsManager.Settings;
using System.Reflection;
using System.Collections.Generic;

namespace Gears.SettingsManager
{
    public class GearsMod : IGearsMod
    {
        private const string TAG = nameof(GearsMod);
        public Mod Mod { get; protected set; }
        public GearsAPI.Settings.Global.IModGlobalSettings GlobalSettings { get; protected set; }
        public GearsAPI.Settings.World.IModWorldSettings WorldSettings { get; protected set; }
        public string BannerPath { get; set; }
        public string IconPath { get; set; }
        /// <summary>
        /// Only LoadIGearsModApiCode fills this list; while it is empty, every callback method does
        /// nothing and HasGearsApi returns false.
        /// </summary>
        private readonly List<IGearsModApi> apiList = new List<IGearsModApi>();

        /// <summary>
        /// The settings objects receive this wrapper as their owner; instances are normally created
        /// through LoadFromMod.
        /// </summary>
        protected GearsMod(Mod mod)
        {
            this.Mod = mod;
            // Add settings
            GlobalSettings = new GlobalModSettings(this);
            WorldSettings = new WorldModSettings(this);
        }

        /// <summary>
        /// A settings object with no tabs counts as having no global settings.
        /// </summary>
        public bool HasGlobalSettings()
        {
            return GlobalSettings.GetTabs().Count > 0;
        }

        public bool HasWorldSettings()
        {
            return WorldSettings.GetAllWorldSettings().Count > 0;
        }

        public bool HasGearsApi()
        {
            return apiList.Count > 0;
        }

        public bool HasBanner()
        {
            // Both banner and icon need a non-empty relative path and an existing file under the
            // mod folder, e.g. Mod.Path "Mods/X" with BannerPath "banner.png" checks
            // "Mods/X/banner.png".
            return !string.IsNullOrEmpty(BannerPath) && SdFile.Exists($"{Mod.Path}/{BannerPath}");
        }

        public bool HasIcon()
        {
            return !string.IsNullOrEmpty(IconPath) && SdFile.Exists($"{Mod.Path}/{IconPath}");
        }

        /// <summary>
        /// Builds a ModSettings element with a Global and a World child, filling each only when the
        /// settings object is the concrete type, and overwrites ModSettings.xml in the mod folder.
        /// The result is true only if that file exists afterwards and saving current values through
        /// GearsSettingsManagerImpl also succeeds.
        /// </summary>
        public bool SaveSettings()
        {
            var globalModRootXML = GearsSettingsManagerImpl.GetSavedSettingsModsRootXml(this);
            var modSettingsXML = new System.Xml.Linq.XElement("ModSettings");
            var globalXML = new System.Xml.Linq.XElement("Global");
            modSettingsXML.Add(globalXML);
            if (GlobalSettings is GlobalModSettings globalModSettings)
            {
                globalModSettings.SaveSettingsXml(globalXML);
                // Current global values go into the element returned by
                // GetSavedSettingsModsRootXml for this mod, separately from the definition XML
                // built above.
                globalModSettings.SaveCurrentSettings(globalModRootXML);
            }

            var worldXML = new System.Xml.Linq.XElement("World");
            modSettingsXML.Add(worldXML);
            if (WorldSettings is WorldModSettings worldModSettings)
            {
                worldModSettings.SaveSettingsXml(worldXML);
            }
            string path = Mod.Path + "/ModSettings.xml";
            modSettingsXML.Save(path);
            // The && short-circuits, so SaveCurrentSettingValues is not called when the file is
            // missing.
            return SdFile.Exists(path) && GearsSettingsManagerImpl.SaveCurrentSettingValues();
        }

        /// <summary>
        /// Writes only global current values; world settings have no counterpart here.
        /// </summary>
        internal void SaveCurrentSettings(System.Xml.Linq.XElement modRoot)
        {
            if (GlobalSettings is GlobalModSettings globalModSettings)
            {
                globalModSettings.SaveCurrentSettings(modRoot);
            }
        }

        /// <summary>
        /// Returns false only when creating an instance throws. A mod with no assemblies, or with
        /// an assembly whose types fail to load, still returns true. Instances created before an
        /// exception stay in apiList.
        /// </summary>
        internal bool LoadIGearsModApiCode()
        {
            if (Mod.AllAssemblies.Count > 0)
            {
                Type settingsType = typeof(IGearsModApi);
                foreach (var assembly in Mod.AllAssemblies)
                {
                    try
                    {
                        foreach (var type in assembly.GetTypes())
                        {
                            // Every type assignable to IGearsModApi, except the interface itself,
                            // gets its own instance through a parameterless constructor; abstract
                            // types and types without one are skipped. Several implementations in
                            // one mod all get callbacks.
                            if (settingsType.IsAssignableFrom(type) && !settingsType.Equals(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                            {
                                Logging.Inform("Found IGearsModAPI for '" + Mod.Name + "' in " + ReflectionHelpers.GetAssemblyNameWithLocation(assembly) + ", creating instance");
                                IGearsModApi instance = (IGearsModApi)Activator.CreateInstance(type);
                                apiList.Add(instance);
                            }
                        }
                    }
                    catch (ReflectionTypeLoadException)
                    {
                        // A type-load failure skips that assembly with a warning, and the scan
                        // continues with the next one.
                        Logging.Warning("Failed iterating types in assembly " + ReflectionHelpers.GetAssemblyNameWithLocation(assembly));
                    }
                    catch (Exception e)
                    {
                        // Any other exception ends the whole scan, so later assemblies are not
                        // searched.
                        Logging.Error("Failed creating IGearsModAPI instance from assembly " + ReflectionHelpers.GetAssemblyNameWithLocation(assembly));
                        Log.Exception(e);
                        return false;
                    }
                }

                return true;
            }

            return true;
        }

        internal void ModInit()
        {
            // One try wraps the whole loop, so an exception from one instance is logged and the
            // remaining instances get no call.
            try
            {
                foreach (var instance in apiList)
                {
                    instance.InitMod(this);
                }
            }
            catch (Exception e)
            {
                Logging.Error($"Error thrown in {nameof(ModInit)}() for {Mod.DisplayName}");
                Log.Exception(e);
            }
        }

        internal void OnGlobalSettingsLoaded()
        {
            try
            {
                foreach (var instance in apiList)
                {
                    instance.OnGlobalSettingsLoaded(GlobalSettings);
                }
            }
            catch (Exception e)
            {
                Logging.Error($"Error thrown in {nameof(OnGlobalSettingsLoaded)}() for {Mod.DisplayName}");
                Log.Exception(e);
            }
        }

        internal void OnWorldSettingsLoaded()
        {
            // Mods without world settings get no world callback at all, even when they have API
            // instances.
            if (!HasWorldSettings())
                return;
            try
            {
                foreach (var instance in apiList)
                {
                    instance.OnWorldSettingsLoaded(WorldSettings);
                }
            }
            catch (Exception e)
            {
                Logging.Error($"Error thrown in {nameof(OnWorldSettingsLoaded)}() for {Mod.DisplayName}");
                Log.Exception(e);
            }
        }

        internal static GearsMod LoadFromMod(Mod mod)
        {
            var gearsMod = new GearsMod(mod);

            // Without ModInfo.xml, the wrapper is returned with no banner or icon path.
            if (!SdFile.Exists(mod.Path + "/ModInfo.xml"))
                return gearsMod;

            XmlFile xml = new XmlFile(mod.Path, "ModInfo.xml", false, false);
            var root = xml.XmlDoc.Root;
            // Banner and Icon are read as direct children of the root only when the root has no
            // ModInfo child. Each path comes from the element's value attribute and stays null
            // when that attribute is absent.
            if (root.Element("ModInfo") is null)
            {
                var bannerWithAttribute = root.Element("Banner");
                if (bannerWithAttribute != null)
                {
                    gearsMod.BannerPath = bannerWithAttribute.Attribute("value")?.Value;
                }
                var iconWithAttribute = root.Element("Icon");
                if (iconWithAttribute != null)
                {
                    gearsMod.IconPath = iconWithAttribute.Attribute("value")?.Value;
                }
            }

            return gearsMod;
        }

        public override string ToString()
        {
            return Mod.Name;
        }
    }
}
