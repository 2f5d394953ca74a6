/*
 * The world counterpart of the selector. Its text value comes from IWorldModSetting, and its
 * allowed values come from strings or from an increment and a range.
 */
namespace GearsAPI.Settings.World
{
    public interface ISelectorWorldSetting : IWorldModSetting
    {
        bool Wrap { get; set; }
        string FormatterString { get; set; }

        void SetAllowedValues(string values);
        void SetAllowedValues(params string[] values);
        void SetAllowedValues(int increment, int min, int max);
        void SetAllowedValues(float increment, float min, float max);
        string[] GetAllowedValues();
    }
}
