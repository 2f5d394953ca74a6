/*
 * Defines a two-way world setting with a label for the left and the right position. Merging fills
 * in an empty label from another switch, and saving writes both labels as attributes of a Switch
 * element.
 */
using GearsAPI.Settings;
using GearsAPI.Settings.World;
using System.Xml.Linq;
using Gears.SettingsManager.Extensions;


namespace Gears.SettingsManager.Settings
{
    public class SwitchWorldSetting : WorldModSetting, ISwitchWorldSetting
    {
        protected string leftValue;
        protected string rightValue;

        public string LeftValue
        {
            get => leftValue;
            set => leftValue = value;
        } 

        public string RightValue
        {
            get => rightValue;
            set => rightValue = value;
        }

        protected internal SwitchWorldSetting(string name, string displayName): base(name, displayName)
        {

        }

        /// <summary>
        /// Sets both labels at once; either may be null.
        /// </summary>
        public void SetSwitchValues(string leftValue, string rightValue)
        {
            this.leftValue = leftValue;
            this.rightValue = rightValue;
        }

        internal override void MergeSettingFrom(IModSetting other)
        {
            // Only another SwitchWorldSetting is merged from; for any other type nothing changes,
            // not even the tooltip.
            if (other is SwitchWorldSetting switchSetting)
            {
                base.MergeSettingFrom(other);

                // Each label is taken from the other switch only when empty here, so labels
                // already set are kept.
                if (string.IsNullOrEmpty(leftValue))
                {
                    leftValue = switchSetting.leftValue;
                }
                if (string.IsNullOrEmpty(rightValue))
                {
                    rightValue = switchSetting.rightValue;
                }
            }
        }


        protected internal override XElement SaveToXml(XElement element)
        {
            // When handed a Category element, a new Switch element is nested under it; any other
            // element is written to directly.
            if(element.Name == "Category")
            {
                var tmp = element;
                element = new XElement("Switch");
                tmp.Add(element);
            }


            base.SaveToXml(element);

            element.AddAttribute("leftValue", leftValue);
            element.AddAttribute("rightValue", rightValue);

            return element;
        }
    }
}
