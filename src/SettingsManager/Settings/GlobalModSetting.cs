/*
 * The base for global settings. It records the category and tab a setting sits in and carries the
 * OnSettingChanged event, which subclasses raise through OnSettingsChange.
 * SaveCurrentSettingValueToXml writes nothing by default, so only subclasses that override it save
 * a current value.
 */
using GearsAPI.Settings.Global;
using System.Xml.Linq;

namespace Gears.SettingsManager.Settings
{

    public abstract class GlobalModSetting : ModSetting, IGlobalModSetting
    {
        protected IGlobalModSettingsCategory category;
        protected IGlobalModSettingsTab tab;

        public event OnSettingChangedEvent OnSettingChanged;

        public virtual IGlobalModSettingsCategory Category
        { 
            get => category;
            // Moving to a different category removes the setting, by name, from the old one when
            // that is a GlobalModSettingsCategory. It does not add the setting to the new
            // category.
            internal set
            {
                if (category != value)
                {
                    if (category is GlobalModSettingsCategory categoryI)
                    {
                        categoryI.RemoveSettingInternal(name);
                    }
                }
                category = value;
            }
        }

        public virtual IGlobalModSettingsTab Tab
        {
            get => tab;
            internal set
            {
                tab = value;
            }
        }

        protected internal GlobalModSetting(string name, string displayKey) : base(name, displayKey)
        {
        }

        protected virtual void OnSettingsChange(string newValue)
        {
            OnSettingChanged?.Invoke(this, newValue);
        }

        /// <summary>
        /// Lets internal code raise the change event; the value defaults to an empty string.
        /// </summary>
        protected internal void SettingsChanged(string newValue = "")
        {
            OnSettingsChange(newValue);
        }

        protected internal virtual XElement SaveCurrentSettingValueToXml(XElement parent)
        {
            return parent;
        }
    }
}
