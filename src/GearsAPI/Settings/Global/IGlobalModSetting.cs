/*
 * Adds to every global setting its tab, its category and an event raised when its value changes.
 */
namespace GearsAPI.Settings.Global
{
    public interface IGlobalModSetting : IModSetting
    {
        IGlobalModSettingsCategory Category { get; }
        IGlobalModSettingsTab Tab { get; }

        event OnSettingChangedEvent OnSettingChanged;
    }
}
