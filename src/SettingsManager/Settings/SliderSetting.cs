/*
 * A global value setting over a numeric range built from int or float increments, with EmptyValues
 * until a range is set. The formatter is pushed into the allowed values only when FormatterString
 * is assigned. Set the range before FormatterString, or the formatter never reaches the values.
 */
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using System.Xml.Linq;

namespace Gears.SettingsManager.Settings
{
    public class SliderSetting : GlobalModValueSetting, ISliderGlobalSetting
    {
        private IValuesSettingProperty allowedValues;

        FormatterProperty formatter;

        public string FormatterString
        {
            get
            {
                if (formatter == null)
                {
                    return null;
                }

                return formatter.FormatterString;
            }
            set
            {
                formatter = new FormatterProperty(value);
                if (allowedValues is IFormattableProperty f)
                {
                    f.FormatterString = value;
                }
            }
        }

        protected internal SliderSetting(string name, string displayName) : base(name, displayName)
        {
            allowedValues = new EmptyValues();
        }

        /// <summary>
        /// Unlike SelectorSetting, these overloads do not reapply an existing formatter to the new
        /// values.
        /// </summary>
        public void SetAllowedValues(int increment, int min, int max)
        {
            allowedValues = new IncrementalIntProperty(increment, min, max);
        }

        public void SetAllowedValues(float increment, float min, float max)
        {
            allowedValues = new IncrementalFloatProperty(increment, min, max);
        }

        public string[] GetAllowedValues()
        {
            return allowedValues.GetAllowedValues();
        }

        /// <summary>
        /// Returns the live property object, not a copy.
        /// </summary>
        internal IValuesSettingProperty GetProperty()
        {
            return allowedValues;
        }

        /// <summary>
        /// Adopts the other slider's allowed values, as the same object, only while this one has
        /// EmptyValues, and its formatter only if this one has none. The formatter is not pushed
        /// into adopted values.
        /// </summary>
        internal override void MergeSettingFrom(IModSetting other)
        {
            if (other is SliderSetting sliderSetting && other != null)
            {
                base.MergeSettingFrom(other);
                if (this.allowedValues is EmptyValues)
                {
                    this.allowedValues = sliderSetting.allowedValues;
                }
                if(this.formatter == null)
                {
                    this.formatter = sliderSetting.formatter;
                }
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            // Given a Category or Tab container, writes into a new Slider child.
            if (element.Name.LocalName == "Category" || element.Name.LocalName == "Tab")
            {
                var parentElement = element;
                element = new XElement("Slider");
                parentElement.Add(element);
            }

            base.SaveToXml(element);

            if (!(allowedValues is EmptyValues))
            {
                var propertyElement = new XElement("Property");
                element.Add(propertyElement);
                allowedValues.SaveToXml(propertyElement);
            }

            // The formatter Property is written whenever a formatter exists, even if the values
            // cannot format, unlike in SelectorSetting.
            if (formatter != null)
            {
                var formatterElement = new XElement("Property");
                element.Add(formatterElement);
                formatter.SaveToXml(formatterElement);
            }

            return element;
        }
    }
}
