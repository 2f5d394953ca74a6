/*
 * A world setting whose allowed values come only from an int or float increment and range, shown
 * through FormatterString.
 */
namespace GearsAPI.Settings.World
{
    public interface ISliderWorldSetting : IWorldModSetting
    {
        string FormatterString { get; set; }

        void SetAllowedValues(int increment, int min, int max);
        void SetAllowedValues(float increment, float min, float max);
        string[] GetAllowedValues();
    }
}
