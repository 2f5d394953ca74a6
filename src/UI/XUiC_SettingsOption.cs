/*
 * Abstract base for one settings row. Init finds the shared combo boxes and toggle, routes their
 * change events to abstract handlers, and turns on hover tracking for every descendant that has
 * events, so the parent panel learns which row is hovered. Update redraws only when IsDirty is
 * set, refreshing XML bindings before UpdateSettingUI. Subclasses track the pending value in
 * displayValue and publish edits through ValueChanged, which raises OnValueChanged.
 */
using Gears.SettingsManager.Settings;
using GearsAPI.Settings;
using UnityEngine;

namespace Gears.UI
{
    public abstract class XUiC_SettingsOption : XUiController
    {
        private const string TAG = "XUiC_SettingsOption";

        [XuiBindParent(true)]
        private XUiC_ModPanelBase modPanelController;

        /// <summary>
        /// Held as ModSetting. An IModSetting of another kind assigned through Setting becomes
        /// null.
        /// </summary>
        protected ModSetting setting;

        // Settings UI elements
        protected XUiC_ComboBoxList<string> comboBoxList;
        protected XUiC_ComboBoxFloat comboBoxFloat;
        protected XUiC_ComboBoxInt comboBoxInt;
        protected XUiC_ToggleButton toggleButton;

        // Used to store the state of the value field
        protected string displayValue;

        protected bool settingHovered;

        #region Abstract methods acting like Event handlers
        protected abstract void ComboBoxList_OnValueChanged(XUiController sender, string oldValue, string newValue);
        protected abstract void ComboBoxInt_OnValueChanged(XUiController sender, long oldValue, long newValue);
        protected abstract void ComboBoxFloat_OnValueChanged(XUiController sender, double oldValue, double newValue);
        protected abstract void ToggleButton_OnToggleSelectionChanged(XUiController sender, string selectedToggle);
        #endregion

        #region Events
        public event SettingsValueChanged OnValueChanged;
        #endregion

        public virtual IModSetting Setting
        {
            get => setting;
            set
            {
                if (setting != value)
                {
                    setting = value as ModSetting;
                    IsDirty = true;
                }
            }
        }

        [XuiXmlBinding("settingHovered")]
        public bool SettingHovered { get => settingHovered; set { if (settingHovered == value) return; settingHovered = value; IsDirty = true; } }

        #region XUiC

        public override void Init()
        {
            base.Init();
            // Walks the whole child tree, so hovering any interactive part marks this row as
            // hovered.
            ApplyEventToChildren(this);

            comboBoxList = GetChildById("comboBoxList") as XUiC_ComboBoxList<string>;
            if (comboBoxList != null)
                comboBoxList.OnValueChanged += ComboBoxList_OnValueChanged;

            comboBoxFloat = GetChildById("comboBoxFloat") as XUiC_ComboBoxFloat;
            if (comboBoxFloat != null)
                comboBoxFloat.OnValueChanged += ComboBoxFloat_OnValueChanged;

            comboBoxInt = GetChildById("comboBoxInt") as XUiC_ComboBoxInt;
            if (comboBoxInt != null)
                comboBoxInt.OnValueChanged += ComboBoxInt_OnValueChanged;

            toggleButton = GetChildById("toggleButton") as XUiC_ToggleButton;
            if (toggleButton != null)
                toggleButton.OnToggleSelectionChanged += ToggleButton_OnToggleSelectionChanged;
        }

        /// <summary>
        /// IsDirty is cleared after the redraw, so dirtiness set during UpdateSettingUI does not
        /// trigger another pass.
        /// </summary>
        public override void Update(float _dt)
        {
            base.Update(_dt);

            if (IsDirty)
            {
                RefreshBindings();
                UpdateSettingUI();

                IsDirty = false;
            }
        }

        public override void OnOpen()
        {
            base.OnOpen();
            IsDirty = true;
        }

        public virtual void OnHoveredElementChanged(XUiController sender, bool state)
        {
            // Only entering hover updates the panel; leaving does not clear it, so the last
            // hovered row stays selected.
            if (state)
                modPanelController.HoveredSettingsController = this;
        }

        public void ApplyEventToChildren(XUiController controller)
        {
            // Hover events are enabled only on elements that have some event, but the recursion
            // still visits every child.
            if (controller.ViewComponent.HasAnyEvent)
            {
                controller.ViewComponent.EventOnHover = true;
                controller.OnHover += OnHoveredElementChanged;
            }

            foreach (XUiController child in controller.Children)
            {
                ApplyEventToChildren(child);
            }
        }
        #endregion

        #region Xml Bindings
        [XuiXmlBinding("displayName")]
        public string BindingDisplayName()
        {
            // An empty string keeps the label blank for rows without a setting.
            if (setting == null)
                return "";

            return setting.GetDisplayName();
        }

        [XuiXmlBinding("tooltipKey")]
        public string BindingTooltipKey()
        {
            if (setting == null || !setting.HasToolTip())
                return "";

            return setting.TooltipKey;
        }

        [XuiXmlBinding("isSwitch")]
        public bool BindingIsSwitch() { return IsSwitch(); }

        [XuiXmlBinding("isSelector")]
        public bool BindingIsSelector() { return IsSelector(); }

        [XuiXmlBinding("isSliderInt")]
        public bool BindingIsSliderInt() { return IsSliderInt(); }

        [XuiXmlBinding("isSliderFloat")]
        public bool BindingIsSliderFloat() { return IsSliderFloat(); }

        [XuiXmlBinding("isCategory")]
        public bool BindingIsCategory() { return IsCategory(); }

        [XuiXmlBinding("isWrap")]
        public bool BindingIsWrap() { return IsWrap(); }

        [XuiXmlBinding("isBinding")]
        public bool BindingIsControlBinding() { return IsControlBinding(); }

        [XuiXmlBinding("isColorPicker")]
        public bool BindingIsColorPicker() { return IsColorPicker(); }
        #endregion

        protected void ValueChanged(ModSetting setting, string newValue)
        {
            // Passes whatever the subclass supplies, including null. It does nothing when there
            // are no subscribers.
            OnValueChanged?.Invoke(setting, newValue);
        }

        public abstract void SetToDefault();

        #region Setting UI updates
        /// <summary>
        /// Each update method checks the setting type itself, so calling all three is harmless.
        /// </summary>
        protected virtual void UpdateSettingUI()
        {
            UpdateSelectorComboBox();
            UpdateSliderComboBoxes();
            UpdateSwitchToggle();
        }

        protected abstract void UpdateSliderComboBoxes();

        protected abstract void UpdateSelectorComboBox();

        protected abstract void UpdateSwitchToggle();
        #endregion

        #region Getters for Xml Bindings
        /// <summary>
        /// Every getter defaults to false, so the base row shows none of the typed controls.
        /// </summary>
        protected virtual bool IsSwitch() => false;

        protected virtual bool IsSelector() => false;

        protected virtual bool IsSliderInt() => false;

        protected virtual bool IsSliderFloat() => false;

        protected virtual bool IsCategory() => false;

        protected virtual bool IsWrap() => false;

        protected virtual bool IsControlBinding() => false;

        protected virtual bool IsColorPicker() => false;
        #endregion
    }
}
