/*
 * A two-valued world setting whose left and right values SetSwitchValues sets in one call.
 */
namespace GearsAPI.Settings.World
{
    public interface ISwitchWorldSetting : IWorldModSetting
    {
        string LeftValue { get; set; }
        string RightValue { get; set; }

        void SetSwitchValues(string leftValue, string rightValue);
    }
}
