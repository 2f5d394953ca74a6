/*
 * Drives one row of the global mod settings screen, showing a slider, selector, switch, key
 * binding or colour picker depending on the setting's type. Assigning Setting moves its event
 * subscriptions to the new setting and seeds displayValue, and for colours displayColor. Widget
 * callbacks update those fields, report the change through CheckIfValueChanged or
 * CheckIfColorChanged, and set IsDirty. The base Update then calls UpdateSettingUI to redraw. The
 * report carries the new string when it differs from what is stored, or null when it does not, so
 * the listener can track pending edits.
 */
using Gears.SettingsManager.Settings;
using GearsAPI.Settings;
using GearsAPI.Settings.Global;
using InControl;
using Platform;
using System;
using System.Globalization;
using UnityEngine;

namespace Gears.UI
{
    public class XUiC_GlobalSettingsOption : XUiC_SettingsOption
    {
        private const string TAG = "XUiC_SettingsOption";

        /// <summary>
        /// Parent settings controller, bound by the framework; the Setting setter reads cached
        /// values from it.
        /// </summary>
        [XuiBindParent(true)]
        private XUiC_ModSettings modSettingsController;

        // Control bindings
        private XUiV_Label bindingLabel;
        private XUiV_Button unbindButton;

        // Color Selector
        private XUiC_ColorPicker colorPicker;
        private XUiC_TextInput txtColorR, txtColorG, txtColorB, txtHex;

        /// <summary>
        /// Colour shown by the picker and the RGB and hex fields; it can differ from the setting's
        /// stored CurrentColor until the pending edit is applied.
        /// </summary>
        private Color displayColor;

        public override IModSetting Setting
        {
            set
            {
                // Assigning the same setting again does nothing, so subscriptions are never
                // doubled.
                if (setting != value)
                {
                    // Removing subscription to previous setting event
                    if (setting is IControlBindingSetting previousBindingSetting && previousBindingSetting.PlayerAction != null)
                        previousBindingSetting.PlayerAction.OnBindingsChanged -= PlayerAction_OnBindingsChanged;

                    if (value is IControlBindingSetting bindingSetting)
                    {
                        if (bindingSetting.PlayerAction != null)
                        {
                            bindingSetting.PlayerAction.OnBindingsChanged += PlayerAction_OnBindingsChanged;

                            // The binding text is read before the setting is assigned, so a
                            // binding setting shows its live PlayerAction state rather than a
                            // cached value.
                            displayValue = bindingSetting.PlayerAction.GetBindingString(
                                false,
                                PlayerInputManager.InputStyle.Undefined,
                                XUiUtils.EmptyBindingStyle.LocalizedNone,
                                XUiUtils.DisplayStyle.Plain,
                                false
                            );
                        }
                        else
                            displayValue = "- Missing PlayerAction -";
                    }

                    // Removing subscription to previous setting event
                    if (setting is GlobalModSetting previousModSetting)
                    {
                        previousModSetting.OnSettingChanged -= OnSettingChanged;
                        previousModSetting.OnEnabledChanged -= OnEnabledChangedEvent;
                    }

                    // A value that is not a ModSetting leaves setting null, and the type branches
                    // below then all skip.
                    setting = value as ModSetting;

                    // Value and colour settings take their display value from the parent
                    // controller's cache, which is given the stored value as well. The colour
                    // string is parsed back into displayColor so the text and colour fields agree.
                    if (setting is GlobalModValueSetting currentModSetting)
                        displayValue = modSettingsController.GetCachedValue(setting, currentModSetting.CurrentValue);
                    if (setting is ColorSelectorSetting modColorSetting)
                    {
                        displayValue = modSettingsController.GetCachedValue(setting, modColorSetting.CurrentColor.ToSDString());
                        displayColor = StringParsers.ParseColor32(displayValue);
                    }

                    // Adding subscription to the new setting event
                    if (setting is GlobalModSetting)
                    {
                        GlobalModSetting newModSetting = setting as GlobalModSetting;
                        newModSetting.OnSettingChanged += OnSettingChanged;
                        newModSetting.OnEnabledChanged += OnEnabledChangedEvent;
                    }

                    IsDirty = true;
                }
            }
        }
        /// <summary>
        /// Enabled state is read during the redraw, so marking the row dirty is enough.
        /// </summary>
        private void OnEnabledChangedEvent(bool isEnabled)
        {
            IsDirty = true;
        }

        // Called when some is changing setting value somewhere
        private void OnSettingChanged(IGlobalModSetting setting, string newValue)
        {
            IsDirty = true;
            displayValue = newValue;

            if (setting is IColorSelectorGlobalSetting switchSetting)
                displayColor = switchSetting.CurrentColor;
        }

        #region XUiC
        public override void Init()
        {
            // The base Init wires the shared combo boxes and toggle; the lookups below cover the
            // controls that only this row type has.
            base.Init();

            bindingLabel = GetChildById("bindingValue").ViewComponent as XUiV_Label;
            unbindButton = GetChildById("bindingUnbind").ViewComponent as XUiV_Button;

            if (unbindButton != null)
                UIEventListener.Get(unbindButton.UiTransform.gameObject).onClick = (_go) => UnbindClicked();

            // Clicking the binding's background starts capture of a new binding. Clicking the
            // unbind button clears the binding.
            Transform bindingBackgroundTransform = GetChildById("bindingBackground").ViewComponent.UiTransform;
            if (bindingBackgroundTransform != null)
                UIEventListener.Get(bindingBackgroundTransform.gameObject).onClick = (_go) => NewBindingClicked();

            colorPicker = GetChildByType<XUiC_ColorPicker>();
            if (colorPicker != null)
                colorPicker.OnSelectedColorChanged += ColorPicker_OnSelectedColorChanged;

            txtColorR = GetChildById("txtColorR") as XUiC_TextInput;
            if(txtColorR != null)
                txtColorR.OnChangeHandler += TxtColorR_OnChangeHandler;

            txtColorG = GetChildById("txtColorG") as XUiC_TextInput;
            if (txtColorG != null)
                txtColorG.OnChangeHandler += TxtColorG_OnChangeHandler;

            txtColorB = GetChildById("txtColorB") as XUiC_TextInput;
            if (txtColorB != null)
                txtColorB.OnChangeHandler += TxtColorB_OnChangeHandler;

            txtHex = GetChildById("txtHex") as XUiC_TextInput;
            if (txtHex != null)
            {
                // The hex field gets a validator on top of its change handler, so typed characters
                // are filtered before TxtHex_OnChangeHandler parses them.
                txtHex.UIInput.onValidate += GameUtils.ValidateHexInput;
                txtHex.OnChangeHandler += TxtHex_OnChangeHandler;
            }
        }

        public override void SetToDefault()
        {
            if (setting == null) return;

            // The binding is reset on the setting itself, and the resulting string is then read
            // back from its PlayerAction. The comparison runs before displayValue is replaced
            // because bindings are compared against the displayed text.
            if (setting is ControlBindingSetting bindingSetting)
            {
                // Set to the default binding
                bindingSetting.SetToDefault();

                string currentBinding = bindingSetting.PlayerAction.GetBindingString(
                     false,
                     PlayerInputManager.InputStyle.Undefined,
                     XUiUtils.EmptyBindingStyle.LocalizedNone,
                     XUiUtils.DisplayStyle.Plain,
                     false
                 );

                CheckIfValueChanged(currentBinding);
                displayValue = currentBinding;
            }

            if (setting is GlobalModValueSetting modValueSetting)
            {
                // Reports a real difference from the stored value, and otherwise null, so a
                // pending edit is dropped with the display.
                CheckIfValueChanged(modValueSetting.DefaultValue);

                displayValue = modValueSetting.DefaultValue;
            }

            // Colours are compared with the stored CurrentColor. The default is kept both as text
            // in displayValue and as a value in displayColor.
            if (setting is ColorSelectorSetting colorSetting)
            {
                CheckIfColorChanged(colorSetting.DefaultColor);

                displayValue = colorSetting.DefaultColor.ToSDString();
                displayColor = colorSetting.DefaultColor;
            }

            // Redraws immediately rather than waiting for the next dirty Update.
            UpdateSettingUI();
        }

        /// <summary>
        /// The base refreshes the selector, sliders and switch. The binding label and colour
        /// controls are added afterwards, and each method returns early for other setting types.
        /// </summary>
        protected override void UpdateSettingUI()
        {
            base.UpdateSettingUI();
            UpdateActionBinding();
            UpdateColorPicker();
        }

        protected override void UpdateSliderComboBoxes()
        {
            // Bounds, step and format are applied on every refresh, before the value. For example,
            // a float property with Min 0, Max 1, step 0.1 and displayValue "0.5" gives Value 0.5.
            if (setting is SliderSetting modComboBox)
            {
                // Retrieving type
                IValuesSettingProperty property = modComboBox.GetProperty();

                // Checking if a float slider
                if (property is IncrementalFloatProperty floatProperty)
                {
                    comboBoxFloat.Max = floatProperty.MaxBounds;
                    comboBoxFloat.Min = floatProperty.MinBounds;
                    comboBoxFloat.incrementSize = floatProperty.Increment;
                    comboBoxFloat.FormatString = floatProperty.FormatterString;

                    // displayValue must be parseable under the standard culture. double.Parse and
                    // long.Parse throw on malformed text.
                    comboBoxFloat.Value = double.Parse(displayValue, Utils.StandardCulture);
                    comboBoxFloat.Enabled = setting.Enabled;
                    comboBoxFloat.IsDirty = true;
                }

                // Checking if an int slider
                if (property is IncrementalIntProperty intProperty)
                {
                    comboBoxInt.Max = intProperty.MaxBounds;
                    comboBoxInt.Min = intProperty.MinBounds;
                    comboBoxInt.incrementSize = intProperty.Increment;
                    comboBoxInt.FormatString = intProperty.FormatterString;

                    // Parsed with the current culture, matching newValue.ToString() in
                    // ComboBoxInt_OnValueChanged, which writes it.
                    comboBoxInt.Value = long.Parse(displayValue);
                    comboBoxInt.Enabled = setting.Enabled;
                    comboBoxInt.IsDirty = true;
                }
            }
        }

        protected override void UpdateSelectorComboBox()
        {
            if (setting is SelectorSetting modSettings)
            {
                // The options are rebuilt from GetAllowedValues on every refresh before the
                // current value is selected.
                comboBoxList.Elements.Clear();
                comboBoxList.Elements.AddRange(modSettings.GetAllowedValues());

                comboBoxList.Value = displayValue;
                comboBoxList.Enabled = setting.Enabled;
                comboBoxList.IsDirty = true;
            }
        }

        protected override void UpdateSwitchToggle()
        {
            if (setting is SwitchSetting modSettings)
            {
                toggleButton.SetButtonLabels(modSettings.RightValue, modSettings.LeftValue);
                // Only an exact match with RightValue selects Right; any other text, including
                // null, selects Left. A changed selection raises the toggle's event, which
                // re-enters ToggleButton_OnToggleSelectionChanged with the matching label, so
                // IsDirty ends false there.
                toggleButton.CurrentlySelected = displayValue == modSettings.RightValue ? XUiC_ToggleButton.SelectedToggle.Right : XUiC_ToggleButton.SelectedToggle.Left;
                toggleButton.Enabled = setting.Enabled;
            }
        }

        protected void UpdateActionBinding()
        {
            if (setting is ControlBindingSetting)
                bindingLabel.Text = displayValue;
        }

        protected void UpdateColorPicker()
        {
            if(setting is ColorSelectorSetting)
            {
                // displayColor converts to Color32 here, so each channel becomes a byte, for
                // example 0.2 becomes 51.
                SetRGB(displayColor);
                SetHex(displayColor);

                if (colorPicker != null)
                    colorPicker.SelectedColor = displayColor;
            }
        }

        protected void SetRGB(Color32 color)
        {
            if (txtColorR == null || txtColorG == null || txtColorB == null) return;

            // Channels are written as decimal text from 0 to 255.
            txtColorR.Text = color.r.ToString();
            txtColorG.Text = color.g.ToString();
            txtColorB.Text = color.b.ToString();
        }

        protected void SetHex(Color32 color)
        {
            if (txtHex == null) return;

            // Single hex digits are left-padded so the field is always six characters. For
            // example, (10, 255, 0) becomes "0A", "FF" and "00", giving "0AFF00".
            string rHex = color.r < 16 ? '0' + color.r.ToString("X") : color.r.ToString("X");
            string gHex = color.g < 16 ? '0' + color.g.ToString("X") : color.g.ToString("X");
            string bHex = color.b < 16 ? '0' + color.b.ToString("X") : color.b.ToString("X");
            txtHex.Text = rHex + gHex + bHex;
        }
        #endregion

        #region Callbacks for value selection

        /// <summary>
        /// Raised by the PlayerAction when its bindings change, including after the capture started
        /// by NewBindingClicked.
        /// </summary>
        protected void PlayerAction_OnBindingsChanged()
        {
            if (setting is ControlBindingSetting bindingSetting && bindingSetting.PlayerAction != null)
            {
                string currentBinding = bindingSetting.PlayerAction.GetBindingString(
                    false,
                    PlayerInputManager.InputStyle.Undefined,
                    XUiUtils.EmptyBindingStyle.LocalizedNone,
                    XUiUtils.DisplayStyle.Plain,
                    false
                );

                // Must run before displayValue is overwritten, because bindings are compared
                // against the displayed text.
                CheckIfValueChanged(currentBinding);

                // Redraws only if the shown text actually changed.
                IsDirty = displayValue != currentBinding;
                displayValue = currentBinding;
            }
        }

        protected void ColorPicker_OnSelectedColorChanged(Color color)
        {
            CheckIfColorChanged(color);

            IsDirty = displayColor != color;
            displayColor = color;
        }

        public void TxtHex_OnChangeHandler(XUiController _sender, string _text, bool _changeFromCode)
        {
            // Only user edits are acted on; changes flagged as made from code are ignored, so the
            // refresh writes in SetHex do not loop back.
            if (_changeFromCode) return;

            // Partial input is ignored until six characters are present. Only the first six are
            // read as RRGGBB; for example, "0AFF00" gives (10, 255, 0) with full alpha.
            if (_text.Length < 6) return;

            NumberStyles hex = NumberStyles.HexNumber;
            byte r = (byte)int.Parse(_text.Substring(0, 2), hex);
            byte g = (byte)int.Parse(_text.Substring(2, 2), hex);
            byte b = (byte)int.Parse(_text.Substring(4, 2), hex);
            Color color = new Color32(r, g, b, 255);

            CheckIfColorChanged(color);

            IsDirty = displayColor != color;
            displayColor = color;
        }

        public void TxtColorB_OnChangeHandler(XUiController _sender, string _text, bool _changeFromCode)
        {
            if (_changeFromCode) return;

            // Text that is not an integer is ignored. Out-of-range numbers are clamped, and the
            // field is rewritten; for example, "300" becomes 255 and "-5" becomes 0.
            if (int.TryParse(_text, out var outValue))
            {
                outValue = Mathf.Clamp(outValue, 0, 255);
                if (!_text.Equals(outValue.ToString())) txtColorB.Text = outValue.ToString();

                // Red and green are kept from displayColor and only blue is replaced. The
                // three-argument Color constructor gives alpha 1.
                Color color = new Color(displayColor.r, displayColor.g, outValue / 255f);

                CheckIfColorChanged(color);

                IsDirty = displayColor != color;
                displayColor = color;
            }
        }

        public void TxtColorG_OnChangeHandler(XUiController _sender, string _text, bool _changeFromCode)
        {
            if (_changeFromCode) return;

            if (int.TryParse(_text, out var outValue))
            {
                outValue = Mathf.Clamp(outValue, 0, 255);
                if (!_text.Equals(outValue.ToString())) txtColorG.Text = outValue.ToString();

                // Only green is replaced; red and blue come from displayColor.
                Color color = new Color(displayColor.r, outValue / 255f, displayColor.b);

                CheckIfColorChanged(color);

                IsDirty = displayColor != color;
                displayColor = color;
            }
        }

        public void TxtColorR_OnChangeHandler(XUiController _sender, string _text, bool _changeFromCode)
        {
            if (_changeFromCode) return;

            if (int.TryParse(_text, out var outValue))
            {
                outValue = Mathf.Clamp(outValue, 0, 255);
                if (!_text.Equals(outValue.ToString())) txtColorR.Text = outValue.ToString();

                // Only red is replaced; green and blue come from displayColor.
                Color color = new Color(outValue / 255f, displayColor.g, displayColor.b);

                CheckIfColorChanged(color);

                IsDirty = displayColor != color;
                displayColor = color;
            }
        }

        protected override void ComboBoxList_OnValueChanged(XUiController sender, string oldValue, string newValue)
        {
            // Compares, reports, then updates the display, the same sequence used by the other
            // value callbacks below.
            if (setting is GlobalModValueSetting)
            {
                CheckIfValueChanged(newValue);

                IsDirty = displayValue != newValue;
                displayValue = newValue;
            }
        }

        protected override void ComboBoxInt_OnValueChanged(XUiController sender, long oldValue, long newValue)
        {
            if (setting is SliderSetting)
            {
                // Uses the current culture, the same one long.Parse uses when
                // UpdateSliderComboBoxes reads it back.
                string s = newValue.ToString();
                CheckIfValueChanged(s);

                IsDirty = displayValue != s;
                displayValue = s;
            }
        }

        protected override void ComboBoxFloat_OnValueChanged(XUiController sender, double oldValue, double newValue)
        {
            if (setting is SliderSetting)
            {
                // Uses the standard culture's number format, the same one double.Parse uses when
                // reading the value back.
                string s = newValue.ToString(Utils.StandardCulture);
                CheckIfValueChanged(s);

                IsDirty = displayValue != s;
                displayValue = s;
            }
        }

        protected override void ToggleButton_OnToggleSelectionChanged(XUiController sender, string selectedToggle)
        {
            if (setting is GlobalModValueSetting)
            {
                // selectedToggle is the label text of the chosen button, so it is compared
                // directly with the stored value string.
                CheckIfValueChanged(selectedToggle);

                IsDirty = displayValue != selectedToggle;
                displayValue = selectedToggle;
            }
        }

        protected void NewBindingClicked()
        {
            if (setting is ControlBindingSetting bindingSetting)
            {
                // Only opens the game's binding capture. The result arrives later through
                // PlayerAction_OnBindingsChanged.
                if (bindingSetting.PlayerAction != null)
                    XUiC_OptionsControlsNewBinding.GetNewBinding(xui, bindingSetting.PlayerAction, false);
            }
        }

        protected void UnbindClicked()
        {
            if (setting is ControlBindingSetting bindingSetting && bindingSetting.PlayerAction != null)
            {
                // The setting is cleared first, and the new binding string is then read back from
                // the PlayerAction.
                bindingSetting.ClearBinding();

                string currentBinding = bindingSetting.PlayerAction.GetBindingString(
                  false,
                  PlayerInputManager.InputStyle.Undefined,
                  XUiUtils.EmptyBindingStyle.LocalizedNone,
                  XUiUtils.DisplayStyle.Plain,
                  false
              );

                CheckIfValueChanged(currentBinding);


                IsDirty = displayValue != currentBinding;
                displayValue = currentBinding;
            }
        }
        #endregion

        /// <summary>
        /// Reports the new value, or null when it matches the reference. For example, if the stored
        /// value is "On" and the user picks "Off", "Off" is reported; picking "On" again reports
        /// null.
        /// </summary>
        protected void CheckIfValueChanged(string newValue)
        {
            if (setting == null) return;

            // Bindings are compared with displayValue because the PlayerAction itself already
            // holds the change.
            if (setting is ControlBindingSetting bindingSetting && bindingSetting.PlayerAction != null)
            {
                if (displayValue != newValue)
                    ValueChanged(setting, newValue);
                else
                    ValueChanged(setting, null);
            }

            // Value settings are compared with the stored CurrentValue, so returning to it cancels
            // the pending edit.
            if (setting is GlobalModValueSetting modValueSetting)
            {
                if (modValueSetting.CurrentValue != newValue)
                    ValueChanged(setting, newValue);
                else
                    ValueChanged(setting, null);
            }
        }

        protected void CheckIfColorChanged(Color newColor)
        {
            if (setting == null) return;

            if (setting is ColorSelectorSetting colorSetting)
            {
                // A differing colour is reported in its ToSDString text form, which is the form
                // the Setting setter parses back with ParseColor32.
                if (colorSetting.CurrentColor != newColor)
                    ValueChanged(setting, newColor.ToSDString());
                else
                    ValueChanged(setting, null);
            }
        }

        #region Getter for Xml Bindings
        protected override bool IsSwitch() => setting is SwitchSetting;

        protected override bool IsSelector() => setting is SelectorSetting;

        /// <summary>
        /// The slider kind follows the property type. A SliderSetting whose property is neither
        /// type shows no slider.
        /// </summary>
        protected override bool IsSliderInt() => setting is SliderSetting modComboBox && modComboBox.GetProperty() is IncrementalIntProperty;

        protected override bool IsSliderFloat() => setting is SliderSetting modSlider && modSlider.GetProperty() is IncrementalFloatProperty;

        protected override bool IsCategory() => setting is GlobalModSettingsCategory;

        /// <summary>
        /// Wrapping applies only to selectors, and only when their Wrap flag is set.
        /// </summary>
        protected override bool IsWrap() => setting is SelectorSetting modButton && modButton.Wrap;

        protected override bool IsControlBinding() => setting is ControlBindingSetting;

        protected override bool IsColorPicker() => setting is ColorSelectorSetting;
        #endregion
    }
}
