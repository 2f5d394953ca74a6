/*
 * Holds one mod's global settings as tabs keyed by name, and each tab holds categories of
 * settings. Tabs only enter the dictionary through CreateTab and AddTab, both with
 * GlobalModSettingsTab, so the casts below hold. Saving is handed to the owning GearsMod. The XML
 * methods ask each tab to write either its definitions or its current values into the given root.
 */
using GearsAPI.Settings.Global;
using Gears.SettingsManager.Extensions;
using Gears.SettingsManager.Settings.XmlLoading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Gears.SettingsManager.Settings
{
    public class GlobalModSettings : IModGlobalSettings
    {
        private GearsMod gearsMod;
        private Dictionary<string, IGlobalModSettingsTab> settingTabs;

        public GlobalModSettings(GearsMod gearsMod)
        {
            this.gearsMod = gearsMod;
            this.settingTabs = new Dictionary<string, IGlobalModSettingsTab>();
        }

        /// <summary>
        /// Returns null when no tab has that name.
        /// </summary>
        public IGlobalModSettingsTab GetTab(string name)
        {
            settingTabs.TryGetValue(name, out var value);
            return value;
        }

        public IGlobalModSettingsTab CreateTab(string name)
        {
            return CreateTab(name, name);
        }

        public IGlobalModSettingsTab CreateTab(string name, string displayNameKey)
        {
            var tab = new GlobalModSettingsTab(name, displayNameKey);
            // Dictionary.Add throws on a duplicate name; GetOrCreateTab and AddTab avoid that.
            settingTabs.Add(name, tab);
            return tab;
        }

        public IGlobalModSettingsTab GetOrCreateTab(string name)
        {
            return GetOrCreateTab(name, name);
        }

        /// <summary>
        /// An existing tab is returned unchanged; displayNameKey is used only when a new tab is
        /// created.
        /// </summary>
        public IGlobalModSettingsTab GetOrCreateTab(string name, string displayNameKey)
        {
            if (settingTabs.TryGetValue(name, out var tab))
            {
                return tab;
            }
            else
            {
                return CreateTab(name, displayNameKey);
            }
        }

        public List<IGlobalModSettingsTab> GetTabs()
        {
            return settingTabs.Values.ToList();
        }

        /// <summary>
        /// Flattens the settings tab by tab and category by category into one new list.
        /// </summary>
        public List<IGlobalModSetting> GetAllGlobalSettings()
        {
            var globalSettings = new List<IGlobalModSetting>();
            foreach (var tab in GetTabs())
            {
                foreach(var category in ((GlobalModSettingsTab)tab).GetAllCategories())
                {
                    globalSettings.AddRange(category.GetAllSettings());
                }
            }
            return globalSettings;
        }

        public void SaveSettings()
        {
            gearsMod.SaveSettings();
        }

        internal void SaveSettingsXml(XElement root)
        {
            foreach (var tab in settingTabs.Values)
            {
                ((GlobalModSettingsTab)tab).SaveToXml(root);
            }
        }

        internal void SaveCurrentSettings(XElement root)
        {
            // Clears the root's children first, so it ends up holding only the values written now.
            root.RemoveNodes();
            foreach (var tab in settingTabs.Values)
            {
                ((GlobalModSettingsTab)tab).SaveCurrentSettingValueToXml(root);
            }
        }

        /// <summary>
        /// When the name is taken, returns false and keeps the existing tab instead of throwing
        /// like CreateTab.
        /// </summary>
        internal bool AddTab(GlobalModSettingsTab tab)
        {
            if (!settingTabs.ContainsKey(tab.Name))
            {
                settingTabs.Add(tab.Name, tab);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the largest per-tab total: tabs with 2 and 4 settings give 4, and no tabs give
        /// 0.
        /// </summary>
        internal int GetMaxCountOfSettings()
        {
            int max = 0;
            foreach (var tab in GetTabs())
            {
                int count = ((GlobalModSettingsTab)tab).GetAllModSettings().Count;
                max = Math.Max(max, count);
            }
            return max;
        }
    }
}
