/*
 * The entry point to one mod's global settings. Tabs are found or created by name, and overloads
 * take an optional display key. The settings can be listed flat and saved.
 */
using System.Collections.Generic;

namespace GearsAPI.Settings.Global
{
    /// <summary>
    /// One mod's global settings: named tabs of categories of settings.
    /// </summary>
    public interface IModGlobalSettings
    {
        IGlobalModSettingsTab GetTab(string name);
        IGlobalModSettingsTab CreateTab(string name);
        IGlobalModSettingsTab CreateTab(string name, string displayNameKey);
        IGlobalModSettingsTab GetOrCreateTab(string name);
        IGlobalModSettingsTab GetOrCreateTab(string name, string displayNameKey);
        List<IGlobalModSettingsTab> GetTabs();
        /// <summary>
        /// Categories can appear in this flat list, so callers skip them by type, as ExampleMod
        /// does.
        /// </summary>
        List<IGlobalModSetting> GetAllGlobalSettings();
        void SaveSettings();
    }
}
