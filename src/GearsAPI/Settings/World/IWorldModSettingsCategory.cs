using System.Collections.Generic;

namespace GearsAPI.Settings.World
{
    /// <summary>
    /// A category is itself a world setting; GetAllSettings lists it first, then its settings.
    /// </summary>
    public interface IWorldModSettingsCategory : IWorldModSetting
    {
        IWorldModSetting GetSetting(string name);
        T GetSetting<T>(string name) where T : class, IWorldModSetting;
        T CreateSetting<T>(string name, string displayKey) where T : class, IWorldModSetting;
        T GetOrCreateSetting<T>(string name, string displayName) where T : class, IWorldModSetting;
        bool AddSetting(IWorldModSetting setting);
        bool RemoveSetting(string settingName);
        bool RemoveSetting(IWorldModSetting setting);
        List<IWorldModSetting> GetAllSettings();
    }
}
