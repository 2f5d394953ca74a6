namespace Gears.SettingsManager.Settings
{
    /// <param name="isEnabled">whether the setting is enabled now or not</param>
    public delegate void OnEnabledChangedEvent(bool isEnabled);
}
