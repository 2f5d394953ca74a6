using Gears.SettingsManager.Settings;
using InControl;

namespace Gears.UI
{
    /// <summary>
    /// Represents a delegate for handling the event when the settings binding is changed.
    /// </summary>
    /// <param name="setting">The mod setting that triggered the event.</param>
    /// <param name="binding">The binding source that triggered the event.</param>
    public delegate void SettingsBindingChanged(ModSetting setting, BindingSource binding);
}
