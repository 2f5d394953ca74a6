/*
 * Binds one world-scope mod setting to the option row's widgets. The base class asks the Is*
 * predicates which widget fits, the Update* methods load the setting's bounds, choices and current
 * value into that widget, and the widget change handlers write the new value back as a string.
 * Before each write, CheckIfValueChanged reports the pending value to ValueChanged, or null when
 * it equals the stored value, and IsDirty records whether the value changed. SetToDefault follows
 * the same path for the default value and then redraws the row.
 */
using System.Collections.Generic;

namespace Gears.UI
{
    public class XUiC_WorldSettingsOption : XUiC_SettingsOption
    {
        private const string TAG = "XUiC_SettingsOption";

        public override void Init()
        {
            base.Init();
        }

        public override void SetToDefault()
        {
            Gears.SettingsManager.Settings.ModSetting modSetting = this.setting;
            if (modSetting == null)
                return;

            // A setting that is not a WorldModSetting skips the reset and is only redrawn.
            Gears.SettingsManager.Settings.WorldModSetting worldModSetting = modSetting as Gears.SettingsManager.Settings.WorldModSetting;
            if (worldModSetting != null)
            {
                // ValueChanged hears of the default only when it differs, so resetting an
                // unchanged setting reports nothing; the report comes before SetToDefault, while
                // CurrentValue still holds the old value.
                if (worldModSetting.CurrentValue != worldModSetting.DefaultValue)
                    this.ValueChanged(this.setting, worldModSetting.DefaultValue);

                worldModSetting.SetToDefault();
            }

            // Redraw after the reset so the widgets show the default value.
            this.UpdateSettingUI();
        }

        protected override void UpdateSliderComboBoxes()
        {
            // Int and float sliders share SliderWorldSetting; the property type picks which combo
            // box is configured, and a property of neither type leaves both untouched.
            Gears.SettingsManager.Settings.SliderWorldSetting sliderWorldSetting = this.setting as Gears.SettingsManager.Settings.SliderWorldSetting;
            if (sliderWorldSetting != null)
            {
                SettingsManager.Settings.IValuesSettingProperty property = sliderWorldSetting.GetProperty();

                Gears.SettingsManager.Settings.IncrementalFloatProperty floatProperty = property as Gears.SettingsManager.Settings.IncrementalFloatProperty;
                if (floatProperty != null)
                {
                    this.comboBoxFloat.Max = floatProperty.MaxBounds;
                    this.comboBoxFloat.Min = floatProperty.MinBounds;
                    this.comboBoxFloat.incrementSize = floatProperty.Increment;
                    this.comboBoxFloat.FormatString = floatProperty.FormatterString;

                    // CurrentValue is a string; double.Parse throws if it is not a number in the
                    // standard culture's format.
                    this.comboBoxFloat.Value = double.Parse(sliderWorldSetting.CurrentValue, Utils.StandardCulture);
                    this.comboBoxFloat.Enabled = setting.Enabled;
                    this.comboBoxFloat.IsDirty = true;
                }

                Gears.SettingsManager.Settings.IncrementalIntProperty intProperty = property as Gears.SettingsManager.Settings.IncrementalIntProperty;
                if (intProperty != null)
                {
                    this.comboBoxInt.Max = intProperty.MaxBounds;
                    this.comboBoxInt.Min = intProperty.MinBounds;
                    this.comboBoxInt.incrementSize = intProperty.Increment;
                    this.comboBoxInt.FormatString = intProperty.FormatterString;

                    // Unlike the float path, this parses with the current culture; the stored
                    // string comes from newValue.ToString() in ComboBoxInt_OnValueChanged, which
                    // also uses the current culture, so "42" round-trips to 42.
                    this.comboBoxInt.Value = long.Parse(sliderWorldSetting.CurrentValue);
                    this.comboBoxInt.Enabled = setting.Enabled;
                    this.comboBoxInt.IsDirty = true;
                }
            }
        }

        protected override void UpdateSelectorComboBox()
        {
            Gears.SettingsManager.Settings.SelectorWorldSetting selectorWorldSetting = this.setting as Gears.SettingsManager.Settings.SelectorWorldSetting;

            if (selectorWorldSetting != null)
            {
                // Clearing first means repeated calls do not append the allowed values a second
                // time.
                this.comboBoxList.Elements.Clear();
                this.comboBoxList.Elements.AddRange(selectorWorldSetting.GetAllowedValues());
                this.comboBoxList.Value = selectorWorldSetting.CurrentValue;
                this.comboBoxList.Enabled = setting.Enabled;
                this.comboBoxList.IsDirty = true;
            }
        }

        protected override void UpdateSwitchToggle()
        {
            Gears.SettingsManager.Settings.SwitchWorldSetting switchWorldSetting = this.setting as Gears.SettingsManager.Settings.SwitchWorldSetting;
            if (switchWorldSetting != null)
            {
                // Only a CurrentValue equal to RightValue selects the right side; any other
                // string, including one that matches neither label, shows the left.
                this.toggleButton.SetButtonLabels(switchWorldSetting.RightValue, switchWorldSetting.LeftValue);
                this.toggleButton.CurrentlySelected = switchWorldSetting.CurrentValue == switchWorldSetting.RightValue ? XUiC_ToggleButton.SelectedToggle.Right : XUiC_ToggleButton.SelectedToggle.Left;
                this.toggleButton.Enabled = setting.Enabled;
            }
        }

        protected override void ComboBoxList_OnValueChanged(XUiController sender, string oldValue, string newValue)
        {
            Gears.SettingsManager.Settings.WorldModSetting clientModSetting = this.setting as Gears.SettingsManager.Settings.WorldModSetting;
            if (clientModSetting != null)
            {
                // CheckIfValueChanged and the IsDirty test both compare against the old
                // CurrentValue, so they must run before the assignment below; after the write both
                // comparisons would see equal values.
                CheckIfValueChanged(newValue);
                this.IsDirty = clientModSetting.CurrentValue != newValue;
                clientModSetting.CurrentValue = newValue;
            }
        }

        protected override void ComboBoxInt_OnValueChanged(XUiController sender, long oldValue, long newValue)
        {
            Gears.SettingsManager.Settings.SliderWorldSetting clientModSetting = this.setting as Gears.SettingsManager.Settings.SliderWorldSetting;
            if (clientModSetting != null)
            {
                // Int values are stored as decimal text, so 5 becomes "5", which
                // UpdateSliderComboBoxes reads back with long.Parse.
                string intString = newValue.ToString();
                CheckIfValueChanged(intString);
                this.IsDirty = clientModSetting.CurrentValue != intString;
                clientModSetting.CurrentValue = intString;
            }
        }

        protected override void ComboBoxFloat_OnValueChanged(XUiController sender, double oldValue, double newValue)
        {
            Gears.SettingsManager.Settings.SliderWorldSetting clientModSetting = this.setting as Gears.SettingsManager.Settings.SliderWorldSetting;
            if (clientModSetting != null)
            {
                // Written in the standard culture, which double.Parse reads back for the slider to
                // refresh.
                string floatString = newValue.ToString(Utils.StandardCulture);
                CheckIfValueChanged(floatString);
                this.IsDirty = clientModSetting.CurrentValue != floatString;
                clientModSetting.CurrentValue = floatString;
            }
        }

        protected override void ToggleButton_OnToggleSelectionChanged(XUiController sender, string selectedToggle)
        {
            Gears.SettingsManager.Settings.WorldModSetting clientModSetting = this.setting as Gears.SettingsManager.Settings.WorldModSetting;
            if (clientModSetting != null)
            {
                // The toggle reports the selected label's text, which is stored directly as the
                // value and matches the RightValue comparison in UpdateSwitchToggle.
                CheckIfValueChanged(selectedToggle);
                this.IsDirty = clientModSetting.CurrentValue != selectedToggle;
                clientModSetting.CurrentValue = selectedToggle;
            }
        }

        /// <summary>
        /// Reports a pending change to ValueChanged: the new value when it differs from the stored
        /// one, otherwise null. With "3" stored, a new "5" reports "5", while a new "3" reports
        /// null. Settings that are not WorldModSetting report nothing.
        /// </summary>
        protected void CheckIfValueChanged(string newValue)
        {
            if (this.setting == null)
                return;

            Gears.SettingsManager.Settings.WorldModSetting clientModSetting = this.setting as Gears.SettingsManager.Settings.WorldModSetting;
            if (clientModSetting != null)
            {
                if (clientModSetting.CurrentValue != newValue)
                {
                    this.ValueChanged(this.setting, newValue);
                }
                else
                {
                    this.ValueChanged(this.setting, null);
                }
            }
        }

        protected override bool IsSwitch()
        {
            return this.setting is Gears.SettingsManager.Settings.SwitchWorldSetting;
        }

        protected override bool IsSelector()
        {
            return this.setting is Gears.SettingsManager.Settings.SelectorWorldSetting;
        }

        protected override bool IsSliderInt()
        {
            // The slider kind is decided by the property type, so a SliderWorldSetting with any
            // other property is neither int nor float.
            Gears.SettingsManager.Settings.SliderWorldSetting sliderSetting = this.setting as Gears.SettingsManager.Settings.SliderWorldSetting;
            return sliderSetting != null && sliderSetting.GetProperty() is Gears.SettingsManager.Settings.IncrementalIntProperty;
        }

        protected override bool IsSliderFloat()
        {
            Gears.SettingsManager.Settings.SliderWorldSetting sliderSetting = this.setting as Gears.SettingsManager.Settings.SliderWorldSetting;
            return sliderSetting != null && sliderSetting.GetProperty() is Gears.SettingsManager.Settings.IncrementalFloatProperty;
        }

        protected override bool IsCategory()
        {
            return this.setting is Gears.SettingsManager.Settings.WorldModSettingsCategory;
        }

        protected override bool IsWrap()
        {
            // Wrapping applies only to selector settings; every other kind returns false.
            Gears.SettingsManager.Settings.SelectorWorldSetting selectorWorldSetting = this.setting as Gears.SettingsManager.Settings.SelectorWorldSetting;
            return selectorWorldSetting != null && selectorWorldSetting.Wrap;
        }
    }
}
