/*
 * Base for world settings, keeping the current and default values as strings and a link to the
 * category that owns the setting. Changing that link removes the setting from its old category's
 * dictionary. Setting a default also fills an empty current value, merging copies the other
 * setting's current value, and saving adds the default to the attributes written by ModSetting.
 */
using Gears.SettingsManager.Settings;
using GearsAPI.Settings.World;
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;
using GearsAPI.Settings;

namespace Gears.SettingsManager.Settings
{
    public abstract class WorldModSetting : ModSetting, IWorldModSetting
    {

        protected string currentValue;
        protected string defaultValue;

        protected IWorldModSettingsCategory category;


        public virtual IWorldModSettingsCategory Category
        {
            get => category;
            // Reassigning the category removes this setting by name from the old
            // WorldModSettingsCategory; the new category is expected to have stored it already.
            internal set {
                if(category != value)
                {
                    if (category is WorldModSettingsCategory modCategory)
                    {
                        modCategory.RemoveSettingInternal(name);
                    }

                    category = value;
                }
            }
        }

        public virtual string CurrentValue
        {
            get => currentValue;
            set
            {
                if(value != currentValue)
                {
                    currentValue = value;
                }
            }
        }


        public virtual string DefaultValue
        {
            get => defaultValue;
            set
            {
                defaultValue = value;
                // A default also becomes the current value while that value is null or empty:
                // setting DefaultValue to "5" on a new setting makes CurrentValue "5", and a later
                // DefaultValue of "7" leaves it at "5".
                if (string.IsNullOrEmpty(currentValue))
                {
                    currentValue = defaultValue;
                }
            }
        }

        protected internal WorldModSetting(string name, string displayKey): base(name, displayKey)
        {

        }

        public override void SetToDefault()
        {
            // Goes through the CurrentValue setter so overrides of it take part.
            CurrentValue = defaultValue;
        }


        internal override void MergeSettingFrom(IModSetting other)
        {
            if(other is WorldModSetting setting)
            {
                base.MergeSettingFrom(other);

                // The other setting's current value always replaces this one, null included, while
                // the default is only filled when missing.
                currentValue = setting.CurrentValue;
                if(string.IsNullOrEmpty(defaultValue))
                {
                    defaultValue = setting.DefaultValue;
                }
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            base.SaveToXml(element);

            // Only the default belongs to the definition; current values are written separately by
            // WorldModSettings.SaveWorldSettings.
            element.AddAttribute("defaultValue", defaultValue);

            return element;
        }
    }
}
