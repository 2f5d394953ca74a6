namespace Gears.SettingsManager.Settings
{
    /// <summary>
    /// A Setting Property that can be formatted by a string formatter.
    /// </summary>
    internal interface IFormattableProperty : ISettingProperty
    {
        /// <summary>
        /// Format string applied when the setting's value is displayed.
        /// </summary>
        string FormatterString { get; set; }
    }
}
