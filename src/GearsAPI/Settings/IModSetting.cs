using Gears.SettingsManager.Settings;

namespace GearsAPI.Settings
{
    /// <summary>
    /// What every setting has, global or world: its name, localisation keys and enabled state.
    /// </summary>
    public interface IModSetting
    {
        string Name { get; }
        string DisplayKey { get; }
        string TooltipKey { get; set; }
        bool Enabled { get; set; }

        event OnEnabledChangedEvent OnEnabledChanged;

        bool HasToolTip();
        string GetToolTipText();
        string GetDisplayName();
        void SetToDefault();
    }
}
