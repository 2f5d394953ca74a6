namespace GearsAPI.Settings.World
{
    /// <summary>
    /// A world setting; its value is text.
    /// </summary>
    public interface IWorldModSetting : IModSetting
    {
        IWorldModSettingsCategory Category { get; }
        string CurrentValue { get; set; }
        string DefaultValue { get; set; }
    }
}
