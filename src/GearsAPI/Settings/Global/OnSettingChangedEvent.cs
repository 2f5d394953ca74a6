namespace GearsAPI.Settings.Global
{
    /// <param name="setting">the setting whose value changed</param>
    /// <param name="newValue">its new value as text</param>
    public delegate void OnSettingChangedEvent(IGlobalModSetting setting, string newValue);
}
