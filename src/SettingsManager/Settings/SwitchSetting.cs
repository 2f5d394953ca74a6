/*
 * A global value setting with two labelled values, left and right, stored as plain strings.
 * Merging fills any side that is null or empty from the other switch. XML output writes both sides
 * as attributes on a Switch element.
 */
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using Gears.SettingsManager.Extensions;
using System.Xml.Linq;

namespace Gears.SettingsManager.Settings
{
    public class SwitchSetting : GlobalModValueSetting, ISwitchGlobalSetting
    {
        protected string leftValue;
        protected string rightValue;

        public string LeftValue
        {
            get => leftValue;
            set
            {
                leftValue = value;
            }
        }

        public string RightValue
        {
            get => rightValue;
            set
            {
                rightValue = value;
            }
        }

        protected internal SwitchSetting(string name, string displayName) : base(name, displayName)
        {
        }

        /// <summary>
        /// Sets both sides at once, with no check and no change event.
        /// </summary>
        public void SetSwitchValues(string leftValue, string rightValue)
        {
            this.leftValue = leftValue;
            this.rightValue = rightValue;
        }

        internal override void MergeSettingFrom(IModSetting other)
        {
            // A non-empty side keeps its own value: this ("", "On") merged with ("Off", "Enabled")
            // gives ("Off", "On").
            if (other is SwitchSetting switchSetting && other != null)
            {
                base.MergeSettingFrom(other);
                if(string.IsNullOrEmpty(this.leftValue))
                {
                    this.leftValue = switchSetting.leftValue;
                }
                if (string.IsNullOrEmpty(this.rightValue))
                {
                    this.rightValue = switchSetting.rightValue;
                }
            }
        }

        protected internal override XElement SaveToXml(XElement element)
        {
            // Given a Category or Tab container, writes into a new Switch child.
            if (element.Name == "Category" || element.Name == "Tab")
            {
                var parentElement = element;
                element = new XElement("Switch");
                parentElement.Add(element);
            }

            base.SaveToXml(element);

            element.AddAttribute("leftValue", leftValue);
            element.AddAttribute("rightValue", rightValue);

            return element;
        }
    }
}
