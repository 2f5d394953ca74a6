/*
 * A named tab of a mod's global settings. It holds categories that can be found, created or
 * removed by name. Like a setting, it has display and tooltip keys, but it is not a setting
 * itself.
 */
using System.Collections.Generic;

namespace GearsAPI.Settings.Global
{
    public interface IGlobalModSettingsTab
    {
        string Name { get; }
        string DisplayKey { get; }
        string TooltipKey { get; set; }

        IGlobalModSettingsCategory GetCategory(string categoryName);
        IGlobalModSettingsCategory CreateCategory(string categoryName, string displayNameKey);
        IGlobalModSettingsCategory GetOrCreateCategory(string categoryName, string displayNameKey);
        bool AddCategory(IGlobalModSettingsCategory category);
        bool RemoveCategory(string categoryName);
        bool RemoveCategory(IGlobalModSettingsCategory category);
        List<IGlobalModSettingsCategory> GetAllCategories();
        /// <summary>
        /// Returns settings rather than categories, gathered across this tab.
        /// </summary>
        List<IGlobalModSetting> GetAllModSettings();
        string GetDisplayName();
        bool HasToolTip();
        string GetToolTipText();
    }
}
