namespace GearsAPI.Settings.Global
{
    /// <summary>
    /// A global setting whose value is text.
    /// </summary>
    public interface IGlobalValueSetting : IGlobalModSetting
    {
        string CurrentValue { get; set; }
        string DefaultValue { get; set; }
    }
}
