/*
 * Shows one mod's global settings as a strip of tab buttons plus a fixed pool of
 * XUiC_SettingsOption controllers. Tabs are paged: startingTabIndex is the setting tab shown on
 * button 0, selectedTabIndex is a button position, and the visible tab is their sum. Edits from
 * the options wait in updatedValues until Apply writes them into the setting objects and saves.
 * Clearing or switching mods discards them instead and resets control bindings to their saved
 * state. Most changes only set IsDirty; Update then repopulates tabs and settings, and each tab
 * change repositions the tables and resets the scroll view.
 */
using System;
using System.Collections.Generic;
using Gears.SettingsManager;
using Gears.SettingsManager.Settings;
using GearsAPI.Settings.Global;
using UnityEngine;
using static Gears.SettingsManager.GearsSettingsManagerImpl;

namespace Gears.UI
{
    public class XUiC_ModSettings : XUiController
    {
        private const string TAG = nameof(XUiC_ModSettings);
        private GlobalModSettings modSettings;
        private List<IGlobalModSettingsTab> settingTabs;
        /// <summary>
        /// Pending edits keyed by setting, filled by the options' OnValueChanged; a non-zero count
        /// is what enables Apply.
        /// </summary>
        private Dictionary<ModSetting, string> updatedValues;

        [XuiBindParent(true)]
        private XUiC_ModPanel modPanel;

        [XuiBindComponent(false)]
        private XUiV_Grid settingsListGrid;
        [XuiBindComponent(false)]
        private XUiV_Table settingsListTable;

        /// <summary>
        /// Fixed controller pool; a tab with more settings than controllers is not displayed.
        /// </summary>
        [XuiBindComponent(true)]
        XUiC_SettingsOption[] settingsControllers;
        [XuiBindComponent("scrollviewSettings", true)]
        XUiV_ScrollView scrollView;

        private XUiV_Table tabButtonTable;
        private XUiC_Button backSelector;
        private XUiC_Button forwardSelector;
        private List<XUiC_ButtonSelectableAdvance> tabButtons;
        private XUiC_Button btnApply;
        private XUiC_Button btnDefault;

        /// <summary>
        /// Example: with 8 tabs and 5 buttons, startingTabIndex 3 and selectedTabIndex 1 show
        /// settingTabs[4].
        /// </summary>
        int selectedTabIndex = 0;
        int startingTabIndex = 0;
        private bool tabHasChanged;
        /// <summary>
        /// Set when Update repositions the settings table; the table's onReposition callback then
        /// resets the scroll view once more and clears the flag.
        /// </summary>
        private bool secondReposition = false;

        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                // Clamped to the button range: with 5 buttons, 7 becomes 4 and -1 becomes 0. Only
                // a real change sets tabHasChanged and IsDirty. Requires Init to have created
                // tabButtons.
                if (value < 0)
                    value = 0;
                else if (value >= tabButtons.Count)
                    value = tabButtons.Count - 1;

                if (selectedTabIndex != value)
                {
                    selectedTabIndex = value;
                    tabHasChanged = true;
                    IsDirty = true;
                }
            }
        }

        public virtual IModGlobalSettings GlobalSettings
        {
            get => modSettings;
            // A value that is not a GlobalModSettings is stored as null, so the getter then
            // returns null. Both indices go back to the first tab, and ClearSettings discards the
            // previous mod's pending edits before the new tabs are read.
            set
            {
                if (this.modSettings != value)
                {
                    this.modSettings = value as GlobalModSettings;

                    startingTabIndex = 0;
                    selectedTabIndex = 0;

                    ClearSettings();

                    if (modSettings != null)
                    {
                        settingTabs = modSettings.GetTabs();
                        tabHasChanged = true;
                    }
                    else
                    {
                        settingTabs = null;
                        tabHasChanged = true;
                    }

                    IsDirty = true;
                }
            }
        }

        public override void Init()
        {
            base.Init();
            updatedValues = new Dictionary<ModSetting, string>();

            // The same child view is tried as a grid and as a table; only the matching cast is
            // non-null, and only a table gets the reposition hook.
            settingsListGrid = this.GetChildById("settingsList").ViewComponent as XUiV_Grid;
            settingsListTable = this.GetChildById("settingsList").ViewComponent as XUiV_Table;
            if (settingsListTable != null)
            {
                this.settingsListTable.table.onReposition += OnReposition;
            }

            foreach (XUiC_SettingsOption settingsOption in settingsControllers)
            {
                settingsOption.OnValueChanged += SettingOnValueChanged;
            }

            // Arrow and tab buttons are looked up on the parent controller, while Apply and
            // Defaults are looked up on the parent window.
            backSelector = parent.GetChildById("backButton") as XUiC_Button;
            if (backSelector != null)
            {
                backSelector.OnPress += this.BackSelectorOnPress;
            }
            
            forwardSelector = parent.GetChildById("forwardButton") as XUiC_Button;
            if (forwardSelector != null)
            {
                forwardSelector.OnPress += this.ForwardSelectorOnPress;
            }

            btnApply = GetParentWindow().Controller.GetChildById("btnApply") as XUiC_Button;
            if (btnApply != null)
            {
                btnApply.OnPress += this.ApplyOnPress;
            }

            btnDefault = GetParentWindow().Controller.GetChildById("btnDefaults") as XUiC_Button;
            if (btnDefault != null)
            {
                btnDefault.OnPress += this.DefaultOnPress;
            }

            tabButtons = new List<XUiC_ButtonSelectableAdvance>();
            // The parent must provide a tabButtons child; the order of buttons inside it sets the
            // index used by TabButtonOnPress.
            var tabButtonsGroup = parent.GetChildById("tabButtons");
            tabButtonTable = tabButtonsGroup.ViewComponent as XUiV_Table;
            var controllers = tabButtonsGroup.GetChildrenByType<XUiC_ButtonSelectableAdvance>();
            foreach (var button in controllers)
            {
                tabButtons.Add(button);
                button.OnPress += TabButtonOnPress;
            }

            selectedTabIndex = 0;
            startingTabIndex = 0;
        }

        private void OnReposition()
        {
            if (scrollView != null)
            {
                if (secondReposition)
                {
                    scrollView.ResetPosition();
                    secondReposition = false;
                }
            }
        }

        public override void Update(float _dt)
        {
            // IsDirty is cleared only when settings exist, so with no mod the controls are hidden
            // again every frame until a mod is assigned.
            if (IsDirty)
            {
                UpdateApplyButton();

                if (modSettings != null)
                {
                    UpdateTabVisibility();
                    PopulateTabs(startingTabIndex);
                    PopulateSettings(startingTabIndex + selectedTabIndex);
                    IsDirty = false;
                    // tabHasChanged is forced after each repopulation so the layout pass below
                    // runs in the same frame.
                    tabHasChanged = true;
                }
                else
                {
                    HideSettings();
                    HideTabs();
                }
            }

            base.Update(_dt);

            if (tabHasChanged)
            {
                if (settingsListTable != null)
                {
                    settingsListTable.Reposition();
                    secondReposition = true;
                }
                if (tabButtonTable != null)
                {
                    tabButtonTable.Reposition();
                }
                if (scrollView != null)
                {
                    scrollView.ResetPosition();
                }

                modPanel.HoveredSettingsController = null;

                tabHasChanged = false;
            }
        }

        public override void OnOpen()
        {
            base.OnOpen();
            // Each opening starts at the first tab.
            startingTabIndex = 0;
            selectedTabIndex = 0;
            this.IsDirty = true;
        }

        public override void OnClose()
        {
            base.OnClose();
            // Pending edits are discarded and every option is unbound; the next OnOpen rebuilds
            // everything through IsDirty.
            ClearSettings();
        }

        [XuiXmlBinding("settingsCount")]
        private int BindingSettingsCount()
        {
            int max = GetMaxGlobalSettingsCount();
            Logging.Out(TAG, $"MaxSettingsCount = {max}");
            return max;
        }

        /// <summary>
        /// Returns defaultValue both when there is no pending edit and when the pending value is
        /// empty.
        /// </summary>
        public string GetCachedValue(ModSetting setting, string defaultValue)
        {
            updatedValues.TryGetValue(setting, out string newValue);

            if (!string.IsNullOrEmpty(newValue))
                return newValue;

            return defaultValue;
        }

        private void SettingOnValueChanged(ModSetting setting, string newValue)
        {
            // Null removes the pending entry, which can disable Apply if it was the last one; the
            // Apply state is refreshed after every change.
            if (newValue == null)
            {
                Logging.Out(TAG, $"Setting {setting.Name} being removed from cached Updated Values");
                updatedValues.Remove(setting);
            }
            else
            {
                if (updatedValues.ContainsKey(setting))
                    updatedValues[setting] = newValue;
                else
                    updatedValues.Add(setting, newValue);
            }

            UpdateApplyButton();
        }

        /// <summary>
        /// Acts only on the controllers of the currently shown tab and saves nothing by itself.
        /// </summary>
        private void DefaultOnPress(XUiController sender, int mouseButton)
        {
            foreach (var controller in settingsControllers)
            {
                controller.SetToDefault();
            }
        }

        /// <summary>
        /// Each pending value is routed by the setting's concrete type: value settings get
        /// CurrentValue, control bindings get SettingsChanged, and colour selectors parse the
        /// string as a Color32. A setting matching more than one check receives each update. After
        /// the list is cleared, the whole mod is saved and IsDirty redraws the controls.
        /// </summary>
        private void ApplyOnPress(XUiController sender, int mouseButton)
        {
            foreach (var entry in updatedValues)
            {
                var setting = entry.Key;
                var value = entry.Value;

                if (setting is GlobalModValueSetting globalModSetting)
                    globalModSetting.CurrentValue = value;
                if (setting is ControlBindingSetting controlBindingSetting)
                    controlBindingSetting.SettingsChanged(value);
                if (setting is ColorSelectorSetting colorSelectorSetting)
                    colorSelectorSetting.CurrentColor = StringParsers.ParseColor32(value);
            }

            updatedValues.Clear();
            modSettings.SaveSettings();
            IsDirty = true;
        }

        private void TabButtonOnPress(XUiController sender, int mouseButton)
        {
            // IndexOf gives -1 for a sender not in the list, which the setter clamps to 0.
            SelectedTabIndex = tabButtons.IndexOf(sender as XUiC_ButtonSelectableAdvance);
        }

        /// <summary>
        /// Moves the tab window one step left and the selection one button right, so the same tab
        /// stays selected: start 2, button 1 becomes start 1, button 2, still showing tab 3. At the
        /// left edge, startingTabIndex returns to 0 without IsDirty here, though the setter still
        /// marks the controller dirty if the clamped index changed.
        /// </summary>
        private void BackSelectorOnPress(XUiController sender, int mouseButton)
        {
            startingTabIndex--;
            SelectedTabIndex = selectedTabIndex + 1;
            if (startingTabIndex < 0)
            {
                startingTabIndex = 0;
                return;
            }
            IsDirty = true;
        }

        /// <summary>
        /// Mirror of BackSelectorOnPress. The upper bound is tab count minus button count, e.g. 8
        /// tabs and 5 buttons allow a start of at most 3.
        /// </summary>
        private void ForwardSelectorOnPress(XUiController sender, int mouseButton)
        {
            startingTabIndex++;
            SelectedTabIndex = selectedTabIndex - 1;
            if (startingTabIndex > (settingTabs.Count - tabButtons.Count))
            {
                startingTabIndex = (settingTabs.Count - tabButtons.Count);
                return;
            }
            this.IsDirty = true;
        }

        /// <summary>
        /// selectedTabIndex is a position in the button strip, not an index into settingTabs.
        /// </summary>
        private void UpdateTabVisibility()
        {
            for (int i = 0; i < tabButtons.Count; ++i)
            {
                tabButtons[i].IsSelected = i == selectedTabIndex;
            }
        }

        /// <summary>
        /// Arrows appear only when there are more tabs than buttons, and each is enabled only while
        /// the window can still move that way. Buttons past the last tab are blanked and hidden.
        /// Example: 7 tabs, 5 buttons and startingIndex 2 show tabs 2 to 6 and disable forward,
        /// since 2 is not below 7 - 5.
        /// </summary>
        private void PopulateTabs(int startingIndex)
        {
            if (settingTabs == null || settingTabs.Count == 0)
            {
                HideTabs();
                return;
            }

            if (backSelector != null)
            {
                backSelector.ViewComponent.IsVisible = this.tabButtons.Count < settingTabs.Count;
            }
            if (forwardSelector != null)
            {
                forwardSelector.ViewComponent.IsVisible = this.tabButtons.Count < settingTabs.Count;
            }

            if (backSelector != null)
            {
                backSelector.ViewComponent.Enabled = startingIndex > 0;
            }
            if (forwardSelector != null)
            {
                forwardSelector.ViewComponent.Enabled = startingIndex < (settingTabs.Count - tabButtons.Count);
            }

            for (int i = 0; i < tabButtons.Count; i++)
            {
                if ((startingIndex + i) < settingTabs.Count)
                {
                    IGlobalModSettingsTab tab = settingTabs[startingIndex + i];
                    tabButtons[i].Text = tab.GetDisplayName();
                    tabButtons[i].Tooltip = tab.GetToolTipText();
                    tabButtons[i].ViewComponent.IsVisible = true;
                }
                else
                {
                    tabButtons[i].Text = "";
                    tabButtons[i].Tooltip = "";
                    tabButtons[i].ViewComponent.IsVisible = false;
                }
            }
        }

        private void PopulateSettings(int index)
        {
            if (settingTabs == null || settingTabs.Count == 0)
            {
                ClearSettings();
                return;
            }

            if (index > settingTabs.Count)
            {
                Logging.Out(TAG, "Index is larger than the amount of tabs");
                return;
            }

            IList<IGlobalModSetting> settings = settingTabs[index].GetAllModSettings();
            // When the tab has more settings than controllers, the method returns and leaves the
            // controllers as they were.
            if (settings.Count > this.settingsControllers.Length)
            {
                Logging.Warning(TAG, "Amount of Settings in the tab is larger than the amount of XUiC_SettingsOption Controllers");
                return;
            }

            for (int i = 0; i < this.settingsControllers.Length; i++)
            {
                if (i < settings.Count)
                {
                    this.settingsControllers[i].Setting = settings[i];
                    this.settingsControllers[i].ViewComponent.IsVisible = true;
                }
                else
                {
                    this.settingsControllers[i].Setting = null;
                    this.settingsControllers[i].ViewComponent.IsVisible = false;
                }
            }

            if (settingsListGrid != null)
            {
                settingsListGrid.Rows = settings.Count;
            }
        }

        /// <summary>
        /// Control-binding settings with pending edits are put back through ResetToSavedState
        /// before the edits are dropped; other setting types just lose their pending value.
        /// Controllers are unbound but stay visible, unlike with HideSettings.
        /// </summary>
        private void ClearSettings()
        {
            foreach (var entry in updatedValues)
            {
                if (entry.Key is ControlBindingSetting controlActionSetting)
                    controlActionSetting.ResetToSavedState();
            }
            updatedValues.Clear();
            
            for (int i = 0; i < this.settingsControllers.Length; i++)
            {
                this.settingsControllers[i].Setting = null;
            }
        }

        private void HideSettings()
        {
            for (int i = 0; i < this.settingsControllers.Length; i++)
            {
                this.settingsControllers[i].Setting = null;
                this.settingsControllers[i].ViewComponent.IsVisible = false;
            }
        }

        private void HideTabs()
        {
            for (int i = 0; i < tabButtons.Count; i++)
            {
                tabButtons[i].Text = "";
                tabButtons[i].ViewComponent.IsVisible = false;
            }

            if (backSelector != null)
            {
                backSelector.ViewComponent.IsVisible = false;
            }
            if (forwardSelector != null)
            {
                forwardSelector.ViewComponent.IsVisible = false;
            }
        }

        private void UpdateApplyButton()
        {
            if (btnApply != null)
            {
                btnApply.ViewComponent.Enabled = (updatedValues.Count != 0);
            }
        }
    }
}
