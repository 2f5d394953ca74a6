using Gears.SettingsManager.Settings;

namespace Gears.SettingsManager.Settings
{
    /// <summary>
    /// A Setting Property that requires a list of allowed values.
    /// </summary>
    internal interface IValuesSettingProperty : ISettingProperty
    {
        /// <summary>
        /// Gets a list of all allowed values for the setting.
        /// </summary>
        string[] GetAllowedValues();
    }
}
