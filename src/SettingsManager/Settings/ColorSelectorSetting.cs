/*
 * A global setting that holds a Unity Color, with a default that fills the current value while the
 * current value is still unset. Changing the current color raises the change event with ToSDString
 * text. XML output writes the definition with a defaultColor attribute, and writes the current
 * value as a name/value Setting element.
 */
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using Gears.SettingsManager.Extensions;
using System.Xml.Linq;
using UnityEngine;

namespace Gears.SettingsManager.Settings
{
    public class ColorSelectorSetting : GlobalModSetting, IColorSelectorGlobalSetting
    {
        /// <summary>
        /// Color.clear doubles as the "unset" marker, so a genuinely clear color counts as unset in
        /// DefaultColor and MergeSettingFrom.
        /// </summary>
        private Color defaultColor = Color.clear;
        private Color currentColor = Color.clear;

        public ColorSelectorSetting(string name, string displayName) : base(name, displayName)
        {
        }

        public Color CurrentColor
        {
            get
            {
                return currentColor;
            }
            set
            {
                // Assigning the color it already has raises no event.
                if (value != currentColor)
                {
                    currentColor = value;
                    OnSettingsChange(currentColor.ToSDString());
                }
            }
        }

        public Color DefaultColor
        {
            get
            {
                return defaultColor;
            }
            set
            {
                if (value == defaultColor)
                {
                    return;
                }
                defaultColor = value;
                // Copies the default into the current color only while that is still clear, so a
                // chosen or merged color is kept. No change event is raised here.
                if (currentColor == Color.clear)
                {
                    currentColor = defaultColor;
                }
            }
        }

        public override void SetToDefault()
        {
            CurrentColor = defaultColor;
        }

        /// <summary>
        /// Anything that is not a ColorSelectorSetting is ignored. Otherwise the other setting's
        /// current color is taken without raising an event, and its default is taken only if this
        /// one has none.
        /// </summary>
        internal override void MergeSettingFrom(IModSetting other)
        {
            if (other is ColorSelectorSetting colorSelectorSetting)
            {
                base.MergeSettingFrom(colorSelectorSetting);
                currentColor = colorSelectorSetting.CurrentColor;
                if (defaultColor == Color.clear)
                {
                    defaultColor = colorSelectorSetting.DefaultColor;
                }
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            // Given a Category or Tab container, writes into a new Color child. Any other element
            // is written to directly.
            if (element.Name == "Category" || element.Name == "Tab")
            {
                var parentElement = element;
                element = new XElement("Color");
                parentElement.Add(element);
            }

            base.SaveToXml(element);
            element.AddAttribute("defaultColor", defaultColor.ToSDString());
            return element;
        }

        protected internal override XElement SaveCurrentSettingValueToXml(XElement parent)
        {
            parent.Add(new XElement("Setting",
                new XAttribute("name", name),
                new XAttribute("value", currentColor.ToSDString())));

            return parent;
        }
    }
}
