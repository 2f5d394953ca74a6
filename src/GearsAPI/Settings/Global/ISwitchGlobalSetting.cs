/*
 * A text setting with two values, left and right, which SetSwitchValues sets together.
 */
namespace GearsAPI.Settings.Global
{
    public interface ISwitchGlobalSetting : IGlobalValueSetting
    {
        string LeftValue { get; set; }
        string RightValue { get; set; }

        void SetSwitchValues(string leftValue, string rightValue);
    }
}
