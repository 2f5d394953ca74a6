/*
 * A global value setting whose values come from an explicit string list or from int or float
 * increments between a minimum and a maximum. It starts as EmptyValues, meaning none are set. The
 * formatter is kept on its own and pushed into the allowed values when they implement
 * IFormattableProperty, both when it is set and when increment values replace the list. Merging
 * fills only what this setting lacks.
 */
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using System.Xml.Linq;

namespace Gears.SettingsManager.Settings
{
    public class SelectorSetting : GlobalModValueSetting, ISelectorGlobalSetting
    {
        private bool wrap = false;
        private IValuesSettingProperty allowedValues;
        /// <summary>
        /// Kept even when the allowed values cannot format, so RefreshFormatter can apply it once
        /// formattable values arrive.
        /// </summary>
        FormatterProperty formatter;

        public bool Wrap
        {
            get => wrap;
            set
            {
                wrap = value;
            }
        }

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

        protected internal SelectorSetting(string name, string displayName) : base(name, displayName)
        {
            allowedValues = new EmptyValues();
        }

        /// <summary>
        /// Unlike the increment overloads, the string-list overloads do not call RefreshFormatter.
        /// </summary>
        public void SetAllowedValues(string values)
        {
            allowedValues = new ArrayValuesProperty(values);
        }

        public void SetAllowedValues(params string[] values)
        {
            // An empty array leaves the current allowed values in place rather than clearing them.
            if (values.Length == 0)
            { 
                return; 
            }
            allowedValues = new ArrayValuesProperty(values);
        }

        public void SetAllowedValues(int increment, int min, int max)
        {
            allowedValues = new IncrementalIntProperty(increment, min, max);
            // Pushes an existing formatter into the newly created values.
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

        /// <summary>
        /// Adopts the other setting's allowed values, as the same object, only while this one has
        /// EmptyValues, and its formatter only if this one has none. Wrap ends up true if either
        /// side had it.
        /// </summary>
        internal override void MergeSettingFrom(IModSetting other)
        {
            if (other is SelectorSetting selectorSetting && other != null)
            {
                base.MergeSettingFrom(other);
                if (this.allowedValues is EmptyValues)
                {
                    this.allowedValues = selectorSetting.allowedValues;
                    RefreshFormatter();
                }
                if (this.formatter == null)
                {
                    this.formatter = selectorSetting.formatter;
                }
                this.wrap |= selectorSetting.wrap;
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            if (element.Name == "Category" || element.Name == "Tab")
            {
                var parentElement = element;
                element = new XElement("Selector");
                parentElement.Add(element);
            }

            // Writes a Property child for the allowed values unless they are empty. A formatter
            // Property follows only when the values can take a formatter. Wrap is not written.
            base.SaveToXml(element);

            if (!(allowedValues is EmptyValues))
            {
                var propertyElement = new XElement("Property");
                element.Add(propertyElement);
                allowedValues.SaveToXml(propertyElement);
            }

            if (this.formatter != null && this.allowedValues is IFormattableProperty)
            {
                var formatterElement = new XElement("Property");
                element.Add(formatterElement);
                formatter.SaveToXml(formatterElement);
            }

            return element;
        }

        /// <summary>
        /// Does nothing without a formatter or when the allowed values cannot format.
        /// </summary>
        private void RefreshFormatter()
        {
            if (formatter != null)
            {
                if (allowedValues is IFormattableProperty f)
                {
                    f.FormatterString = formatter.FormatterString;
                }
            }
        }
    }
}
