using InControl;

namespace GearsAPI.Settings.Global
{
    /// <summary>
    /// A control binding. The mod hands it the PlayerAction to rebind.
    /// </summary>
    public interface IControlBindingSetting : IGlobalModSetting
    {
        PlayerAction PlayerAction { get; set; }

        void ClearBinding();
    }
}
