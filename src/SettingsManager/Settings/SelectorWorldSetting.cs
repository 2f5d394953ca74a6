/*
 * Defines a world setting that picks from a list of allowed values. The values come from one
 * replaceable property: an empty placeholder until set, an explicit list, or an int or float
 * range. A formatter string is stored apart from that property and copied into it whenever the
 * property can be formatted, either when the formatter is set or after a range is installed.
 * Merging fills in what this selector lacks from another selector, and saving writes a Selector
 * element with one Property child for the values and one for the formatter.
 */
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;
using GearsAPI.Settings;
using GearsAPI.Settings.World;

namespace Gears.SettingsManager.Settings
{
    public class SelectorWorldSetting : WorldModSetting, ISelectorWorldSetting
    {

        private bool wrap;

        /// <summary>
        /// EmptyValues marks that no values were set yet; merging and saving both test for it.
        /// </summary>
        private IValuesSettingProperty allowedValues;
        private FormatterProperty formatter;

        public bool Wrap
        {
            get => wrap;

            set => wrap = value;
        }

        public string FormatterString
        {
            get => (formatter == null ? null : formatter.FormatterString);
            set
            {
                // The new formatter is pushed into the current values property only if it is
                // formattable; a property installed later receives it through RefreshFormatter.
                formatter = new FormatterProperty(value);
                if (allowedValues is IFormattableProperty prop)
                {
                    prop.FormatterString = value;
                }
            }
        }
        
        protected internal SelectorWorldSetting(string name, string displayName): base(name, displayName)
        {
            allowedValues = new EmptyValues();
        }


        public void SetAllowedValues(string values)
        {
            // The list overloads, unlike the range overloads, do not reapply the formatter.
            allowedValues = new ArrayValuesProperty(values);
        }

        public void SetAllowedValues(params string[] values)
        {
            // An empty array leaves the previously allowed values untouched.
            if(values.Length == 0) { return; }
                

            allowedValues = new ArrayValuesProperty(values);
        }


        public void SetAllowedValues(int increment, int min, int max)
        {
            allowedValues = new IncrementalIntProperty(increment, min, max);
            RefreshFormatter();
        }

        public void SetAllowedValues(float increment, float min, float max)
        {
            allowedValues = new IncrementalFloatProperty(increment, min, max);
            RefreshFormatter();
        }

        public string[] GetAllowedValues()
        {
            return allowedValues.GetAllowedValues();
        }


        internal override void MergeSettingFrom(IModSetting other)
        {
            // Only another SelectorWorldSetting is merged from; for any other type nothing
            // changes, not even the tooltip.
            if(other is SelectorWorldSetting selectorSetting)
            {
                base.MergeSettingFrom(other);
                

                // Values already set here win; otherwise the other selector's property object is
                // taken over and this selector's formatter, if any, is copied into it.
                if (allowedValues is EmptyValues)
                {
                    allowedValues = selectorSetting.allowedValues;
                    RefreshFormatter();
                }
                if(formatter == null)
                {
                    formatter = selectorSetting.formatter;
                }

                // Wrapping is on if either side wraps.
                wrap |= selectorSetting.wrap;
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            // When handed a Category element, a new Selector element is nested under it; any other
            // element is written to directly.
            if(element.Name == "Category")
            {
                var tmp = element;
                element = new XElement("Selector");
                tmp.Add(element);
            }


            base.SaveToXml(element);

            if (!(allowedValues is EmptyValues))
            {
                var propertyElement = new XElement("Property");
                element.Add(propertyElement);
                allowedValues.SaveToXml(propertyElement);
            }
            
            // The formatter is saved only when the values property can be formatted, so a
            // formatter set beside a plain list is not written.
            if(formatter != null && allowedValues is IFormattableProperty)
            {
                var propertyElement = new XElement("Property");
                element.Add(propertyElement);
                formatter.SaveToXml(propertyElement);
            }
           

            return element;
        }

        /// <summary>
        /// Copies this selector's formatter string into the values property; does nothing without a
        /// formatter or with a property that cannot be formatted.
        /// </summary>
        private void RefreshFormatter()
        {
            if(formatter != null && allowedValues is IFormattableProperty prop)
            {
                prop.FormatterString = formatter.FormatterString;
            }
        }
    }
}
