using Gears.SettingsManager.Settings;

namespace Gears.UI
{
    /// <summary>
    /// Represents an event for when the value of a settings changes
    /// </summary>
    /// <param name="setting">The setting that was changed</param>
    /// <param name="newValue">The new value of the setting</param>
    public delegate void SettingsValueChanged(ModSetting setting, string newValue);
}
