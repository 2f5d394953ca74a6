/*
 * Defines a world setting shown as a slider over an int or float range. The range lives in a
 * replaceable property that starts as an empty placeholder, and a formatter string is kept beside
 * it. Merging fills a missing range or formatter from another slider, and saving writes a Slider
 * element with Property children for each.
 */
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;
using GearsAPI.Settings;
using GearsAPI.Settings.World;
using UnityEngine;

namespace Gears.SettingsManager.Settings
{
    public class SliderWorldSetting : WorldModSetting, ISliderWorldSetting
    {

        /// <summary>
        /// EmptyValues marks that no range was set yet; merging and saving both test for it.
        /// </summary>
        private IValuesSettingProperty allowedValues;
        private FormatterProperty formatter;

        public string FormatterString
        {
            get => (formatter == null ? null : formatter.FormatterString);
            set
            {
                // The formatter is copied into the current range property only if that property is
                // formattable.
                formatter = new FormatterProperty(value);

                if(allowedValues is IFormattableProperty prop)
                {
                    prop.FormatterString = value;
                }
            }
        }

        protected internal SliderWorldSetting(string name, string displayName): base(name, displayName)
        {
            allowedValues = new EmptyValues();
        }


        public void SetAllowedValues(int increment, int min, int max)
        {
            // The stored formatter is not copied into the new range here; only the FormatterString
            // setter does that.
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
        /// Hands internal callers the live property object rather than a copy of its values.
        /// </summary>
        internal IValuesSettingProperty GetProperty()
        {
            return allowedValues;
        }

        internal override void MergeSettingFrom(IModSetting other)
        {
            // Only another SliderWorldSetting is merged from; for any other type nothing changes,
            // not even the tooltip.
            if(other is SliderWorldSetting sliderSetting)
            {
                base.MergeSettingFrom(other);

                if(allowedValues is EmptyValues)
                {
                    allowedValues = sliderSetting.allowedValues;
                }
                if(formatter == null)
                {
                    formatter = sliderSetting.formatter;
                }
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            // When handed a Category element, a new Slider element is nested under it; any other
            // element is written to directly.
            if(element.Name.LocalName == "Category")
            {
                var tmp = element;
                element = new XElement("Slider");
                tmp.Add(element);
            }


            base.SaveToXml(element);

            if (!(allowedValues is EmptyValues))
            {
                var propertyElement = new XElement("Property");
                element.Add(propertyElement);
                allowedValues.SaveToXml(propertyElement);
            }

            // Unlike the selector, the formatter is written whenever one is set, whatever kind of
            // range property is present.
            if(formatter != null)
            {
                var propertyElement = new XElement("Property");
                element.Add(propertyElement);
                formatter.SaveToXml(propertyElement);
            }
           

            return element;
        }
    }
}
