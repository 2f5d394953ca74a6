/*
 * Like the global selector but without Wrap or string lists: its allowed values come only from an
 * increment and a range.
 */
namespace GearsAPI.Settings.Global
{
    public interface ISliderGlobalSetting : IGlobalValueSetting
    {
        string FormatterString { get; set; }

        void SetAllowedValues(int increment, int min, int max);
        void SetAllowedValues(float increment, float min, float max);
        string[] GetAllowedValues();
    }
}
