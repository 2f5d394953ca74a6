/*
 * Gives a global setting a current and a default string value, with change notification, merging
 * and XML output layered over GlobalModSetting.
 */
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;

namespace Gears.SettingsManager.Settings
{
    public abstract class GlobalModValueSetting : GlobalModSetting, IGlobalValueSetting
    {
        protected string currentValue;

        public virtual string CurrentValue
        {
            get => currentValue;
            set
            {
                // Assigning the same value again raises no OnSettingsChange.
                if (value != currentValue)
                {
                    currentValue = value;
                    OnSettingsChange(currentValue);
                }
            }
        }

        protected string defaultValue;

        public virtual string DefaultValue
        {
            get => defaultValue;
            set
            {
                defaultValue = value;
                // Seeds currentValue with the default while it is null or empty. It writes the
                // field directly, so no change event fires; a current value that is already set is
                // kept.
                if (string.IsNullOrEmpty(currentValue))
                {
                    currentValue = defaultValue;
                }
            }
        }

        protected internal GlobalModValueSetting(string name, string displayName) : base(name, displayName)
        {
        }

        public override void SetToDefault()
        {
            // Goes through CurrentValue, so a change event fires only when the default differs
            // from the current value.
            CurrentValue = defaultValue;
        }

        internal override void MergeSettingFrom(IModSetting other)
        {
            if (other is GlobalModValueSetting osetting)
            {
                base.MergeSettingFrom(osetting);
                // The other setting's current value always replaces this one, through the field
                // and so without notification. Its default is taken only when this setting has
                // none. Settings of any other kind are ignored entirely, base fields included.
                currentValue = osetting.CurrentValue;
                if (string.IsNullOrEmpty(defaultValue))
                {
                    defaultValue = osetting.DefaultValue;
                }
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            base.SaveToXml(element);
            element.AddAttribute("defaultValue", defaultValue);
            return element;
        }

        protected internal override XElement SaveCurrentSettingValueToXml(XElement parent)
        {
            // A setting with no current or default value is saved with an empty value.
            parent.Add(new XElement("Setting", new XAttribute("name", name), new XAttribute("value", currentValue ?? "")));
            return parent;
        }
    }
}
