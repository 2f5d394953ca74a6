/*
 * Base for every mod setting, holding its name, display and tooltip localization keys, and an
 * enabled flag that raises OnEnabledChanged. Display text is looked up through Localization, and
 * subclasses extend the merge and XML writing defined here.
 */
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;
using GearsAPI.Settings;

namespace Gears.SettingsManager.Settings
{
    public abstract class ModSetting : IModSetting
    {
        protected string name;
        protected string displayKey;
        protected string tooltipKey;
        protected bool enabled;

        public event OnEnabledChangedEvent OnEnabledChanged;

        public string Name => name;
        public string DisplayKey => displayKey;

        public string TooltipKey
        {
            get => tooltipKey;

            set => tooltipKey = value;
        }


        public bool Enabled
        {
            get => enabled;

            set {
                // The event fires only on an actual change, so assigning the current value again
                // raises nothing.
                if (enabled != value) {
                    enabled = value;
                    OnEnabledChanged?.Invoke(enabled);
                }
            }
        }
 

        protected internal ModSetting(string name, string displayKey)
        {
            this.name = name;
            this.displayKey = displayKey;

            // Settings start out enabled.
            this.enabled = true;
        }

        public bool HasToolTip()
        {
            return !string.IsNullOrEmpty(tooltipKey);
        }

        public string GetToolTipText()
        {
            return Localization.Get(tooltipKey, false);
        }

        public string GetDisplayName()
        {
            // Falls back to the raw name when no display key is set.
            return !string.IsNullOrEmpty(displayKey) ? Localization.Get(displayKey, false) : name;
        }

        internal virtual void MergeSettingFrom(IModSetting other)
        {
            // Merging only fills a missing tooltip key; a tooltip key already set here is kept.
            if(string.IsNullOrEmpty(tooltipKey))
            {
                tooltipKey = other.TooltipKey;
            }
        }


        /// <summary>
        /// Subclasses call this first and then add their own attributes to the same element.
        /// </summary>
        protected internal virtual XElement SaveToXml(XElement element)
        {
                   
            element.AddAttribute("name", name);
            element.AddAttribute("displayKey", displayKey);
            element.AddAttribute("tooltipKey", tooltipKey);

            return element;
        }

        public abstract void SetToDefault();
    }
}
