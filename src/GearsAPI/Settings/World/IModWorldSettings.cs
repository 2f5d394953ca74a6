using System.Collections.Generic;

namespace GearsAPI.Settings.World
{
    /// <summary>
    /// One mod's world settings: named categories of settings, with one value per world.
    /// </summary>
    public interface IModWorldSettings
    {
        IWorldModSettingsCategory GetCategory(string categoryName);
        IWorldModSettingsCategory CreateCategory(string categoryName, string displayName);
        IWorldModSettingsCategory GetOrCreateCategory(string categoryName, string displayName);
        bool AddCategory(IWorldModSettingsCategory category);
        bool RemoveCategory(string categoryName);
        bool RemoveCategory(IWorldModSettingsCategory category);
        List<IWorldModSettingsCategory> GetAllCategories();
        List<IWorldModSetting> GetAllWorldSettings();
        void SaveSettings();
    }
}
